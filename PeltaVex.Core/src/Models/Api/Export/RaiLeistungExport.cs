/*
 * Pairs a leistungsid with an rid for the prestrai array of RootObjectExport.
 */
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Export;

public class RaiLeistungExport : BaseServerDataIdItem
    {
        public int leistungsid { get; set; }
        public int rid { get; set; }
    }
