/*
 * Binds one JSON record to properties. PlanungId, RaiId, Anzahl and Zeit are non-nullable ints,
 * and the remaining fields are nullable strings.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class RaiServiceDetailCode : BaseServerDataIdItem {
    /// <summary>
    /// Two int keys with no navigation property. Any lookup by PlanungId or RaiId happens outside
    /// this class, and a missing key leaves 0.
    /// </summary>
    [JsonProperty("planung_id")]
    public int PlanungId { get; set; }

    [JsonProperty("rai_id")]
    public int RaiId { get; set; }

    [JsonProperty("wer")]
    public string? Wer { get; set; }

    [JsonProperty("training")]
    public string? Training { get; set; }

    /// <summary>
    /// Anzahl and Zeit are ints, so fractional JSON numbers do not fit and cause a read error.
    /// </summary>
    [JsonProperty("anzahl")]
    public int Anzahl { get; set; }

    [JsonProperty("einheit")]
    public string? Einheit { get; set; }

    [JsonProperty("zeit")]
    public int Zeit { get; set; }

    [JsonProperty("mqual")]
    public string? Mqual { get; set; }

    [JsonProperty("klv")]
    public string? Klv { get; set; }

    [JsonProperty("bezeichnung")]
    public string? Bezeichnung { get; set; }

    [JsonProperty("begruendung")]
    public string? Begruendung { get; set; }
}
