/*
 * Binds one JSON record to properties. PatId, Lcode, Durchgef and Idorig are non-nullable ints
 * that fall back to 0 when their key is missing. Datum is a non-nullable string.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Planung : BaseServerDataIdItem {
    /// <summary>
    /// Bound to "pat_id", whereas most import classes here use "patientnummer" for their int
    /// patient field.
    /// </summary>
    [JsonProperty("pat_id")]
    public int PatId { get; set; }

    [JsonProperty("datum")]
    public string Datum { get; set; }

    [JsonProperty("zeit")]
    public string? Zeit { get; set; }

    [JsonProperty("lcode")]
    public int Lcode { get; set; }

    [JsonProperty("durchgef")]
    public int Durchgef { get; set; }

    [JsonProperty("flag1")]
    public string? Flag1 { get; set; }

    [JsonProperty("flag2")]
    public string? Flag2 { get; set; }

    [JsonProperty("flag3")]
    public string? Flag3 { get; set; }

    [JsonProperty("extension")]
    public string? Extension { get; set; }

    /// <summary>
    /// An int whose relation to other records is not set in this class.
    /// </summary>
    [JsonProperty("idorig")]
    public int Idorig { get; set; }
}
