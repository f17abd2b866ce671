using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

/// <summary>
/// Maps a "rai_id" to a "tallevio_id".
/// </summary>
public class RaiSpitexLeistungsCode : BaseServerDataIdItem {
    [JsonProperty("rai_id")]
    public int RaiId { get; set; }

    [JsonProperty("tallevio_id")]
    public int TallevioId { get; set; }
}
