/*
 * Describes a company backend: an id, a server URL and a planning-method flag read through
 * BooleanJsonConverter.
 */
using Newtonsoft.Json;
using PeltaVex.Infrastructure.Converters;
using System;

namespace PeltaVex.Infrastructure.Models.Api.Response
{
    public class BackendInfoData : TallevioBaseResponse
    {
        [JsonProperty("id")]
        public int CompanyId { get; set; }

        [JsonProperty("url")]
        public Uri Url { get; set; }

        [JsonProperty("planning_method")]
        [JsonConverter(typeof(BooleanJsonConverter))]
        public bool PlanningMethod { get; set; }

        /// <summary>
        /// Success depends only on Url being non-null. This getter ignores any value assigned
        /// through the inherited setter.
        /// </summary>
        public override bool IsSuccess
        {
            get
            {
                return Url != null;
            }
        }
    }
}
