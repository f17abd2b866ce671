/*
 * Carries a mode and a numeric id, serialized to JSON under the names mode and wounddocuId.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Enums;

namespace PeltaVex.Core.Navigation.Data {
    public class AddProgressInfo {
        [JsonProperty("mode")]
        public AddProgressMode Mode { get; set; } = default(AddProgressMode);

        [JsonProperty("wounddocuId")]
        public int WounddocuId { get; set; }
    }
}
