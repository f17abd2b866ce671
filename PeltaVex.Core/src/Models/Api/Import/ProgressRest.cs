/*
 * Maps one JSON record to properties: Patientnummer and Punkt are ints, Fallnummer is a
 * non-nullable string, and the other fields are nullable strings.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class ProgressRest :  BaseServerDataIdItem {
    [JsonProperty("patientnummer")]
    public int Patientnummer {
        get;
        set;
    }

    [JsonProperty("fallnummer")]
    public string Fallnummer {
        get;
        set;
    }

    /// <summary>
    /// Read as an int here, while Pflegeplanung reads "punkt" as a string. A value such as "3a"
    /// would deserialize there but throw here.
    /// </summary>
    [JsonProperty("punkt")]
    public int Punkt {
        get;
        set;
    }

    [JsonProperty("datum")]
    public string? Datum {
        get;
        set;
    }

    /// <summary>
    /// Four separate text slots, text1 to text4. Nothing in this class joins or checks them.
    /// </summary>
    [JsonProperty("text1")]
    public string? Text1 {
        get;
        set;
    }

    [JsonProperty("text2")]
    public string? Text2 {
        get;
        set;
    }

    [JsonProperty("text3")]
    public string? Text3 {
        get;
        set;
    }

    [JsonProperty("text4")]
    public string? Text4 {
        get;
        set;
    }

    [JsonProperty("initialen")]
    public string? Initialen {
        get;
        set;
    }
}
