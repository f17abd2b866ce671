/*
 * Maps one JSON record to properties: Nr and Patientnummer are ints, and every other field is a
 * nullable string. A missing int key therefore leaves 0, while a missing string key leaves null.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class ImportExportData : BaseServerDataItem {
    [JsonProperty("nr")]
    public int Nr { get; set; }
    
    [JsonProperty("patientnummer")]
    public int Patientnummer { get; set; }
    
    [JsonProperty("datum")]
    public string? Datum { get; set; }
    
    /// <summary>
    /// Einfuhr and Ausfuhr are kept as text, so any sum or comparison of amounts has to parse them
    /// first, and it must handle null.
    /// </summary>
    [JsonProperty("einfuhr")]
    public string? Einfuhr { get; set; }
    
    [JsonProperty("ausfuhr")]
    public string? Ausfuhr { get; set; }
    
    [JsonProperty("einfuhrart")]
    public string? Einfuhrart { get; set; }
    
    [JsonProperty("ausfuhrart")]
    public string? Ausfuhrart { get; set; }
    
    [JsonProperty("einfuhr_bem")]
    public string? EinfuhrBem { get; set; }
    
    [JsonProperty("ausfuhr_bem")]
    public string? AusfuhrBem { get; set; }
    
    [JsonProperty("aenid")]
    public string? Aenid { get; set; }

    [JsonProperty("aktueller_bedarf")]
    public string? AktuellerBedarf { get; set; }
}
