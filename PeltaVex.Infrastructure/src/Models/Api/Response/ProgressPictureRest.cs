using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api.Response;

/// <summary>
/// A progress attachment as the progressPictures list sends it: the document fields plus the
/// progress note it belongs to.
/// </summary>
public class ProgressPictureRest : DocumentRest
{
    /// <summary>
    /// The server id of the progress note.
    /// </summary>
    [JsonProperty("progress_id")]
    public int Progress_Id { get; set; }
}
