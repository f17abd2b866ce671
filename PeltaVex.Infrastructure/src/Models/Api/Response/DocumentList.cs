using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api.Response;

/// <summary>
/// Reply of the files list. Documents stays null when the key is missing.
/// </summary>
public class DocumentList : TallevioBaseResponse
{
    [JsonProperty("documents")]
    public List<DocumentRest> Documents { get; set; }
}
