/*
 * Binds one JSON record to properties: an int Code plus three nullable strings, which include a
 * separate text form of the code.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class RaiLeistungsCode : BaseServerDataItem {
    [JsonProperty("code")]
    public int Code { get; set; }

    [JsonProperty("gruppe")]
    public string? Gruppe { get; set; }

    [JsonProperty("bezeichnung")]
    public string? Bezeichnung { get; set; }

    /// <summary>
    /// Stored independently of Code, so nothing here keeps the two consistent.
    /// </summary>
    [JsonProperty("code_txt")]
    public string? CodeTxt { get; set; }
}
