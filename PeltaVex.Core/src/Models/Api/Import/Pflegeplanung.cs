/*
 * Maps one JSON record to properties: Patientnummer is an int, and the rest are strings.
 * Fallnummer is the only string declared non-nullable, yet a missing key still leaves it null at
 * runtime. The numbered keys are flat properties, not a list: Kernproblem1 and 2, and
 * Interventionsplanung1 and 2. A third value has no property to land in.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Pflegeplanung : BaseServerDataIdItem {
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
    /// Read as a string here, while ProgressRest reads "punkt" as an int. The two classes therefore
    /// accept different JSON for the same key.
    /// </summary>
    [JsonProperty("punkt")]
    public string? Punkt {
        get;
        set;
    }

    /// <summary>
    /// "datum" and "idatum" are separate strings that no code here compares or parses.
    /// </summary>
    [JsonProperty("datum")]
    public string? Datum {
        get;
        set;
    }

    [JsonProperty("kernproblem1")]
    public string? Kernproblem1 {
        get;
        set;
    }

    [JsonProperty("kernproblem2")]
    public string? Kernproblem2 {
        get;
        set;
    }

    [JsonProperty("kernziel")]
    public string? Kernziel {
        get;
        set;
    }

    [JsonProperty("leistungsplanung")]
    public string? Leistungsplanung {
        get;
        set;
    }

    [JsonProperty("interventionsplanung1")]
    public string? Interventionsplanung1 {
        get;
        set;
    }

    [JsonProperty("interventionsplanung2")]
    public string? Interventionsplanung2 {
        get;
        set;
    }

    [JsonProperty("einsatztag")]
    public string? Einsatztag {
        get;
        set;
    }

    [JsonProperty("einsatz_durch")]
    public string? EinsatzDurch {
        get;
        set;
    }

    [JsonProperty("schlussevaluation")]
    public string? Schlussevaluation {
        get;
        set;
    }

    [JsonProperty("idatum")]
    public string? Idatum {
        get;
        set;
    }

    [JsonProperty("initialen")]
    public string? Initialen {
        get;
        set;
    }

    [JsonProperty("kernziel_kurz")]
    public string? KernzielKurz {
        get;
        set;
    }

    [JsonProperty("zielerreichung")]
    public string? Zielerreichung {
        get;
        set;
    }
}
