using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api;

/// <summary>
/// Sign-in with the current password plus the new one, posted to auth&amp;set_new_password. There
/// is no older body to copy, so the new key is the snake_case of the member name.
/// </summary>
public class AuthSetPasswordRequest : AuthRequest
{
    [JsonProperty("new_password")]
    public string NewPassword { get; set; }
}
