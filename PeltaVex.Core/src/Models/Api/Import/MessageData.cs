/*
 * Binds one JSON record to properties: Empfaenger is an int, and the rest are strings. A missing
 * "empfaenger" key therefore reads as 0.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class MessageData : BaseServerDataIdItem {
    [JsonProperty("absender")]
    public string? Absender { get; set; }
    
    [JsonProperty("empfaenger")]
    public int Empfaenger { get; set; }
    
    [JsonProperty("betreff")]
    public string? Betreff { get; set; }
    
    [JsonProperty("text")]
    public string? Text { get; set; }
    
    [JsonProperty("datzeit")]
    public string? Datzeit { get; set; }
    
    /// <summary>
    /// Declared non-nullable, yet it stays null at runtime when the key is absent.
    /// </summary>
    [JsonProperty("gelesen")]
    public string Gelesen { get; set; }
}
