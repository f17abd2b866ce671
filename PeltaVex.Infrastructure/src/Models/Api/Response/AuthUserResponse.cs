/*
 * Reply that says whether a user exists, read from the User_exists key.
 */
using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Models.Api.Response
{
    public class AuthUserResponse : TallevioBaseResponse
    {
        [JsonProperty("User_exists")]
        public bool IsUserExists { get; set; }
    }
}
