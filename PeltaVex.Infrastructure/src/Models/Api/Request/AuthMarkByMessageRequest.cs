using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api;

/// <summary>
/// Sign-in plus the message id that is marked as synced.
/// </summary>
public class AuthMarkByMessageRequest : AuthRequest
{
    [JsonProperty("mid")]
    public string MessageId { get; set; }
}
