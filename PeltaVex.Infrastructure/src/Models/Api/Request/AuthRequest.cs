using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api;

/// <summary>
/// Sign-in body. The server reads snake_case keys, so every request member names its key.
/// </summary>
public class AuthRequest
{
    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }
}
