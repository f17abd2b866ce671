/*
 * Newtonsoft.Json model of an authentication reply. It carries backend error details, the access
 * token, the API version and revision, and the user's display name, initials, company and team.
 */
using Newtonsoft.Json;
using PeltaVex.Infrastructure.Converters;
using System.Collections.Generic;

namespace PeltaVex.Infrastructure.Models.Api.Response
{
    public class AuthResponse : TallevioBaseResponse
    {
        [JsonProperty("errorcode")]
        public string BackendErrorCode { get; set; }

        [JsonProperty("errormessage")]
        public string BackendErrorMessage { get; set; }

        [JsonProperty("errortrace")]
        public List<string> BackendErrorTrace { get; set; }

        [JsonProperty("accesstoken")]
        public string AccessToken { get; set; }

        [JsonProperty("api_version")]
        public int ApiVersion { get; set; }

        [JsonProperty("Api_revision")]
        public int ApiRevision { get; set; }

        [JsonProperty("displayname")]
        public string DisplayName { get; set; }

        [JsonProperty("initials")]
        public string Initials { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("team")]
        public string Team { get; set; }

        /// <summary>
        /// The value is read through BooleanJsonConverter. The true initializer stays in place when
        /// the key is absent from the JSON.
        /// </summary>
        [JsonProperty("instantsync")]
        [JsonConverter(typeof(BooleanJsonConverter))]
        public bool Instantsync { get; set; } = true;
    }
}
