/*
 * Binds one JSON record to properties. Nummer is a non-nullable int, Funktion is an int?, and the
 * others are strings.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Personal : BaseServerDataItem {
    [JsonProperty("vorname")]
    public string Vorname { get; set; }

    [JsonProperty("nachname")]
    public string Nachname { get; set; }

    [JsonProperty("nummer")]
    public int Nummer { get; set; }

    [JsonProperty("barmanid")]
    public string? Barmanid { get; set; }

    /// <summary>
    /// Being int?, this keeps null apart from 0, whereas RaicodeFunktion reads "funktion" as a
    /// non-nullable int.
    /// </summary>
    [JsonProperty("funktion")]
    public int? Funktion { get; set; }
    
    [JsonProperty("nickname")]
    public string? Nickname { get; set; }
    
    [JsonProperty("passwort")]
    public string? Passwort { get; set; }
}
