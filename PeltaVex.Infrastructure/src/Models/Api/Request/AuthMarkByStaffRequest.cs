using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api;

/// <summary>
/// Sign-in plus the staff id whose messages are marked as synced.
/// </summary>
public class AuthMarkByStaffRequest : AuthRequest
{
    [JsonProperty("sid")]
    public string StaffId { get; set; }
}
