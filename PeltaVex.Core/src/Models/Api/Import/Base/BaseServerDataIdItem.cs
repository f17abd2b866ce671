/*
 * Adds the JSON "id" key, read as ServerId, to BaseServerDataItem's fields.
 */
using Newtonsoft.Json;

namespace PeltaVex.Core.Models.Api.Import.Base;

public class BaseServerDataIdItem: BaseServerDataItem
{
    [JsonProperty ("id")]
    public virtual int ServerId { get; set; }
}
