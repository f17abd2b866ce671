/*
 * Defines the top-level JSON export payload, where each property is an array of records. Each
 * JsonProperty attribute fixes the key used on the wire, so the C# property names can change
 * without altering the payload. The class has no constructor and no initializers, so every array
 * stays null until it is assigned.
 */
using Newtonsoft.Json;

using PeltaVex.Core.Models.Api.Import;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Export;

public class RootObjectExport
    {           
        /// <summary>
        /// prest and prestrai both carry leistungsid, which is the field shared by LeistungExport
        /// and RaiLeistungExport.
        /// </summary>
        [JsonProperty("prest")]
        public LeistungExport[] AddedServiceList { get; set; }
        [JsonProperty("prestrai")]
        public RaiLeistungExport[] AddedRaiServiceCodeList { get; set; }
        [JsonProperty("vitalwerte")]
        public VitalValuesExport[] VitalValuesList { get; set; }
        [JsonProperty("verlauf")]
        public ProgressRest[] ProgressList { get; set; }
        [JsonProperty("sturzprotokoll")]
        public FallProtocollRest[] FallProtocolList { get; set; }
        [JsonProperty("schmerzprot")]
        public Schmerzprotokoll[] PainProtocolList { get; set; }
        [JsonProperty("ein_ausfuhr")]
        public ImportExportDataExport[] ImportExportList { get; set; }
        [JsonProperty("comburtest")]
        public UrinTest[] UrinetestList { get; set; }
        [JsonProperty("wunddoku")]
        public WoundDokuExport[] WoundDocuList { get; set; }
        [JsonProperty("biografie")]
        public Biography[] BiographyList { get; set; }
        [JsonProperty("pflegeplanung")]
        public Pflegeplanung[] CarePlanningList { get; set; }
        [JsonProperty("medikation")]
        public Medikation[] MedicationList { get; set; }

} 
