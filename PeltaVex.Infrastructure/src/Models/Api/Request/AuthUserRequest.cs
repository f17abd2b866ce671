using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api;

/// <summary>
/// Asks whether a staff id exists; no password is sent.
/// </summary>
public class AuthUserRequest
{
    [JsonProperty("user_id")]
    public string UserId { get; set; }
}
