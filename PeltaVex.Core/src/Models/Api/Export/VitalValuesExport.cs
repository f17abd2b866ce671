/*
 * Holds one vitalwerte entry for RootObjectExport: a time, the readings, and a remark string
 * beside most of them.
 */
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Export;

    public class VitalValuesExport : BaseServerDataIdItem
    {
        public int patientnummer { get; set; }
        /// <summary>
        /// zeitpunkt is plain text, so its format is whatever the caller supplies, and nothing here
        /// parses it.
        /// </summary>
        public string zeitpunkt { get; set; }
        public int puls { get; set; }
        public string puls_bem { get; set; }
        /// <summary>
        /// Measurements use decimal and counts use int, so none can be null and an unset reading
        /// holds 0.
        /// </summary>
        public decimal temperatur { get; set; }
        public string temperatur_bem { get; set; }
        public int blutdruck_sys { get; set; }
        public int blutdruck_dia { get; set; }
        public string blutdruck_bem { get; set; }
        public decimal blutzucker { get; set; }
        public string blutzucker_bem { get; set; }
        public decimal gewicht { get; set; }
        public string gewicht_bem { get; set; }
        public decimal groesse { get; set; }
        public int stuhlgang { get; set; }
        public string reserveart1 { get; set; }
        public string reserveart2 { get; set; }
        public string reserveart3 { get; set; }
        public string reserve_bem { get; set; }
        public int aenid { get; set; }
    }
