/*
 * Maps one JSON record to properties: each snake_case key is bound by a JsonProperty attribute to
 * a PascalCase property. Nearly every field is a nullable string, so an absent or null key leaves
 * null. The ints Patientnummer, Blut and Aenid are not nullable. A missing key leaves them at 0,
 * and a JSON null makes Newtonsoft.Json throw. Mobilitaetsfaktor is the only int? in the class, so
 * it can keep null apart from 0.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Biography : BaseServerDataIdItem {
    /// <summary>
    /// A numeric string such as "42" is converted to 42 by Newtonsoft.Json. Text that is not a
    /// number fails the whole record, not just this field.
    /// </summary>
    [JsonProperty("patientnummer")]
    public int Patientnummer {
        get;
        set;
    }

    // Eltern
    [JsonProperty("vater")]
    public string? Vater {
        get;
        set;
    }

    [JsonProperty("verst_v")]
    public string? VerstV {
        get;
        set;
    }

    [JsonProperty("beruf_vater")]
    public string? BerufVater {
        get;
        set;
    }

    [JsonProperty("mutter")]
    public string? Mutter {
        get;
        set;
    }

    [JsonProperty("verst_m")]
    public string? VerstM {
        get;
        set;
    }

    [JsonProperty("beruf_mutter")]
    public string? BerufMutter {
        get;
        set;
    }

    [JsonProperty("visum")]
    public string? Visum {
        get;
        set;
    }
    /// <summary>
    /// Typed as string, so this class applies no date type and no format check; any code that
    /// compares or sorts by it must parse it first.
    /// </summary>
    [JsonProperty("datum")]
    public string? Datum {
        get;
        set;
    }
    // Geschwister
    [JsonProperty("geschwister_1")]
    public string? Geschwister1 {
        get;
        set;
    }
    [JsonProperty("geschwister_2")]
    public string? Geschwister2 {
        get;
        set;
    }
    [JsonProperty("geschwister_3")]
    public string? Geschwister3 {
        get;
        set;
    }
    [JsonProperty("verst_g1")]
    public string? VerstG1 {
        get;
        set;
    }
    [JsonProperty("verst_g2")]
    public string? VerstG2 {
        get;
        set;
    }
    [JsonProperty("verst_g3")]
    public string? VerstG3 {
        get;
        set;
    }
    [JsonProperty("kind_1")]
    public string? Kind1 {
        get;
        set;
    }
    [JsonProperty("kind_2")]
    public string? Kind2 {
        get;
        set;
    }
    [JsonProperty("kind_3")]
    public string? Kind3 {
        get;
        set;
    }
    [JsonProperty("kind_1_bemerkung")]
    public string? Kind1Bemerkung {
        get;
        set;
    }
    [JsonProperty("kind_2_bemerkung")]
    public string? Kind2Bemerkung {
        get;
        set;
    }
    [JsonProperty("kind_3_bemerkung")]
    public string? Kind3Bemerkung {
        get;
        set;
    }
    [JsonProperty("verst_k1")]
    public string? VerstK1 {
        get;
        set;
    }
    [JsonProperty("verst_k2")]
    public string? VerstK2 {
        get;
        set;
    }
    [JsonProperty("verst_k3")]
    public string? VerstK3 {
        get;
        set;
    }

    [JsonProperty("kindheit")]
    public string? Kindheit {
        get;
        set;
    }

    [JsonProperty("bildung")]
    public string? Bildung {
        get;
        set;
    }

    [JsonProperty("zeitgeschehen")]
    public string? Zeitgeschehen {
        get;
        set;
    }

    [JsonProperty("ehe")]
    public string? Ehe {
        get;
        set;
    }

    [JsonProperty("umzuege")]
    public string? Umzuege {
        get;
        set;
    }

    [JsonProperty("ereignisse")]
    public string? Ereignisse {
        get;
        set;
    }

    [JsonProperty("wohnverhaeltnis")]
    public string? Wohnverhaeltnis {
        get;
        set;
    }

    [JsonProperty("bezugspersonen")]
    public string? Bezugspersonen {
        get;
        set;
    }

    [JsonProperty("hobby")]
    public string? Hobby {
        get;
        set;
    }

    [JsonProperty("essgewohnheiten")]
    public string? Essgewohnheiten {
        get;
        set;
    }

    [JsonProperty("sonstiges")]
    public string? Sonstiges {
        get;
        set;
    }

    [JsonProperty("notiz")]
    public string? Notiz {
        get;
        set;
    }

    /// <summary>
    /// A missing "blut" key reads as 0, so it cannot be told apart from a value of 0 that was
    /// actually sent.
    /// </summary>
    [JsonProperty("blut")]
    public int Blut {
        get;
        set;
    }

    [JsonProperty("allergien")]
    public string? Allergien {
        get;
        set;
    }

    /// <summary>
    /// Being int?, this keeps null when the key is missing or null, unlike Blut above, which falls
    /// back to 0.
    /// </summary>
    [JsonProperty("mobilitaetsfaktor")]
    public int? Mobilitaetsfaktor {
        get;
        set;
    }

    [JsonProperty("fluessigkeit")]
    public string? Fluessigkeit {
        get;
        set;
    }

    /// <summary>
    /// Read as int here. FallProtocollRest, ImportExportData and Schmerzprotokoll read the same
    /// "aenid" key as a string, so a non-numeric value is accepted there but makes deserialization
    /// fail here.
    /// </summary>
    [JsonProperty("aenid")]
    public int Aenid {
        get;
        set;
    }
}
