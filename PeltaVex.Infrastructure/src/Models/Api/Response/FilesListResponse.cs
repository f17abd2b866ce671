using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api.Response;

/// <summary>
/// The file names the ?data call lists.
/// </summary>
public class FilesListResponse : TallevioBaseResponse
{
    [JsonProperty("files")]
    public List<string> Files { get; set; }
}
