/*
 * Describes one entry of the prest array in RootObjectExport, and shares the leistungsid field
 * with RaiLeistungExport.
 */
using System;

using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Export;

public class LeistungExport : BaseServerDataIdItem
    {
        public int leistungsid { get; set; }
        public int patientnummer { get; set; }
        /// <summary>
        /// Unlike the other export models, datum, von and bis are DateTime, so the serializer
        /// formats them rather than passing stored text through.
        /// </summary>
        public  DateTime datum { get; set; }
        public  DateTime von { get; set; }
        public DateTime bis { get; set; }
        public  string dummy1 { get; set; }
        public  string dummy2 { get; set; }
        public  string ext2 { get; set; }
        public  string ext3 { get; set; }
        public  float anzahl { get; set; }
        public int mflag { get; set; }
    }
