/*
 * Binds one JSON record to two non-nullable int properties, "rai_code" and "funktion"; a missing
 * key leaves 0.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class RaicodeFunktion : BaseServerDataIdItem {
    [JsonProperty("rai_code")]
    public int RaiCode { get; set; }

    [JsonProperty("funktion")]
    public int Funktion { get; set; }
}
