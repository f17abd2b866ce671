/*
 * Holds the string fields every import item shares: "codtr" and four extension keys, each filled
 * by Newtonsoft from the matching JSON key and left null when that key is absent.
 */
using Newtonsoft.Json;

namespace PeltaVex.Core.Models.Api.Import.Base;

public class BaseServerDataItem
{
    [JsonProperty("codtr")]
    public string Codtr { get; set; }

    [JsonProperty("extension1")]
    public string Extension1 { get; set; }

    [JsonProperty("extension2")]
    public string Extension2 { get; set; }

    [JsonProperty("extension3")]
    public string Extension3 { get; set; }

    [JsonProperty("extension4")]
    public string Extension4 { get; set; }
}
