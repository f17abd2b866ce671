using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api;

/// <summary>
/// Sign-in plus a message to send, posted to auth&amp;set_push.
/// </summary>
public class AuthSetPushRequest : AuthRequest
{
    /// <summary>
    /// The receiving staff id.
    /// </summary>
    [JsonProperty("push_to")]
    public string PushTo { get; set; }

    [JsonProperty("visibility")]
    public string Visibility { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    [JsonProperty("command")]
    public string Command { get; set; }
}
