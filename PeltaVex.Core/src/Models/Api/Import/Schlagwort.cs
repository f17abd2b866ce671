/*
 * Binds one JSON record to an int Nr and a nullable string Bezeichnung.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Schlagwort : BaseServerDataItem {
    /// <summary>
    /// The initializer matches the int default, so a missing "nr" key leaves 0 either way.
    /// </summary>
    [JsonProperty("nr")]
    public int Nr { get; set; } = 0;

    [JsonProperty("bezeichnung")]
    public string? Bezeichnung { get; set; }
}
