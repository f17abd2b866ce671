/*
 * Maps one JSON record to properties through JsonProperty attributes. Patientnummer is an int,
 * IsVip is a bool, and all other fields are strings. Vorname, Nachname and Geburtsdatum are
 * declared non-nullable, but Newtonsoft.Json does not enforce that. A missing key still leaves
 * them null at runtime, so code that reads them cannot rely on the annotation alone.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Patient : BaseServerDataItem {
    /// <summary>
    /// Nullable string, separate from the int Patientnummer below; the two values are not tied to
    /// each other by any code here.
    /// </summary>
    [JsonProperty("spitex_id")]
    public string? SpitexId { get; set; }

    [JsonProperty("patientnummer")]
    public int Patientnummer {
        get;
        set;
    }

    [JsonProperty("vorname")]
    public string Vorname {
        get;
        set;
    }

    [JsonProperty("nachname")]
    public string Nachname {
        get;
        set;
    }

    [JsonProperty("strasse")]
    public string? Strasse {
        get;
        set;
    }

    [JsonProperty("plz")]
    public string? Plz {
        get;
        set;
    }

    [JsonProperty("ort")]
    public string? Ort {
        get;
        set;
    }

    /// <summary>
    /// Kept as text, so no date parsing or age check happens in this class.
    /// </summary>
    [JsonProperty("geburtsdatum")]
    public string Geburtsdatum {
        get;
        set;
    }

    [JsonProperty("nickname")]
    public string? Nickname {
        get;
        set;
    }

    [JsonProperty("telefon")]
    public string? Telefon {
        get;
        set;
    }

    [JsonProperty("schluessel")]
    public string? Schluessel {
        get;
        set;
    }

    /// <summary>
    /// Eight generic string slots, ext1 to ext8. Any meaning they carry is set by whatever code
    /// reads them, not by this class.
    /// </summary>
    [JsonProperty("ext1")]
    public string? Ext1 {
        get;
        set;
    }

    [JsonProperty("ext2")]
    public string? Ext2 {
        get;
        set;
    }

    [JsonProperty("ext3")]
    public string? Ext3 {
        get;
        set;
    }

    [JsonProperty("ext4")]
    public string? Ext4 {
        get;
        set;
    }

    [JsonProperty("ext5")]
    public string? Ext5 {
        get;
        set;
    }

    [JsonProperty("ext6")]
    public string? Ext6 {
        get;
        set;
    }

    [JsonProperty("ext7")]
    public string? Ext7 {
        get;
        set;
    }

    [JsonProperty("ext8")]
    public string? Ext8 {
        get;
        set;
    }

    /// <summary>
    /// A record without "isvip" leaves false, the bool default.
    /// </summary>
    [JsonProperty("isvip")]
    public bool IsVip {
        get;
        set;
    }
}
