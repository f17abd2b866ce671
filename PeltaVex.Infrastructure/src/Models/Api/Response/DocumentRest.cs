using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api.Response;

/// <summary>
/// A client document as the files list sends it. Href is the server path the document is
/// downloaded from and the key it is stored under.
/// </summary>
public class DocumentRest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("size")]
    public long Size { get; set; }

    /// <summary>
    /// Unix time in seconds.
    /// </summary>
    [JsonProperty("last_modified")]
    public double Last_Modified { get; set; }

    [JsonProperty("href")]
    public string Href { get; set; }

    [JsonProperty("client_id")]
    public int Client_Id { get; set; }
}
