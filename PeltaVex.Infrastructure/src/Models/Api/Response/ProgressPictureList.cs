using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api.Response;

/// <summary>
/// Reply of the progressPictures list. Pictures stays null when the key is missing.
/// </summary>
public class ProgressPictureList : TallevioBaseResponse
{
    [JsonProperty("pictures")]
    public List<ProgressPictureRest> Pictures { get; set; }
}
