using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api;

/// <summary>
/// Sign-in plus the device's push token, sent to auth&amp;set_push_token.
/// </summary>
public class AuthSetTokenRequest : AuthRequest
{
    [JsonProperty("push_token")]
    public string PushToken { get; set; }

    [JsonProperty("company_id")]
    public string CompanyId { get; set; }
}
