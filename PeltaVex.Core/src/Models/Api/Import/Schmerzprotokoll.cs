/*
 * Maps one JSON record to properties. None of its fields are nullable: Patientnummer and Item1 to
 * Item11 are ints, and the remaining fields are strings. A missing int key leaves 0, while a JSON
 * null on an int makes Newtonsoft.Json throw. A missing string key still leaves null at runtime
 * despite the non-nullable declaration.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Schmerzprotokoll : BaseServerDataIdItem {
    [JsonProperty("datum")]
    public string Datum {
        get;
        set;
    }

    [JsonProperty("uhrzeit")]
    public string Uhrzeit {
        get;
        set;
    }

    [JsonProperty("patientnummer")]
    public int Patientnummer {
        get;
        set;
    }

    /// <summary>
    /// Eleven fixed int slots, item1 to item11. No code here limits their range or totals them, so
    /// a score has to be computed outside this class.
    /// </summary>
    [JsonProperty("item1")]
    public int Item1 {
        get;
        set;
    }

    [JsonProperty("item2")]
    public int Item2 {
        get;
        set;
    }

    [JsonProperty("item3")]
    public int Item3 {
        get;
        set;
    }

    [JsonProperty("item4")]
    public int Item4 {
        get;
        set;
    }

    [JsonProperty("item5")]
    public int Item5 {
        get;
        set;
    }

    [JsonProperty("item6")]
    public int Item6 {
        get;
        set;
    }

    [JsonProperty("item7")]
    public int Item7 {
        get;
        set;
    }

    [JsonProperty("item8")]
    public int Item8 {
        get;
        set;
    }

    [JsonProperty("item9")]
    public int Item9 {
        get;
        set;
    }

    [JsonProperty("item10")]
    public int Item10 {
        get;
        set;
    }

    [JsonProperty("item11")]
    public int Item11 {
        get;
        set;
    }

    /// <summary>
    /// Declared as a non-nullable string but not initialized, so it can still be null after
    /// reading.
    /// </summary>
    [JsonProperty("verbal")]
    public string Verbal {
        get;
        set;
    }

    [JsonProperty("medikation")]
    public string Medikation {
        get;
        set;
    }

    [JsonProperty("medikation_bem")]
    public string MedikationBem {
        get;
        set;
    }

    [JsonProperty("res_medikation")]
    public string ResMedikation {
        get;
        set;
    }

    [JsonProperty("res_medikation_bem")]
    public string ResMedikationBem {
        get;
        set;
    }

    [JsonProperty("nebenwirkungen")]
    public string Nebenwirkungen {
        get;
        set;
    }

    /// <summary>
    /// Read as a string here, unlike the int "aenid" in Biography.
    /// </summary>
    [JsonProperty("aenid")]
    public string Aenid {
        get;
        set;
    }

    [JsonProperty("medikation_text")]
    public string MedikationText {
        get;
        set;
    }
}
