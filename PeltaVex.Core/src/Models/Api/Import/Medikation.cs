/*
 * Binds one JSON record for a patient to properties. Only Patientnummer is an int, and a missing
 * key leaves it at 0. Medikament is declared as a non-nullable string. Nullable annotations are
 * checked only when compiling, so it is still null at runtime if the JSON has no "medikament" key.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class Medikation : BaseServerDataIdItem {
    [JsonProperty("patientnummer")]
    public int Patientnummer {
        get;
        set;
    }

    /// <summary>
    /// Nullable here, whereas Pflegeplanung and ProgressRest declare "fallnummer" as a non-nullable
    /// string.
    /// </summary>
    [JsonProperty("fallnummer")]
    public string? Fallnummer {
        get;
        set;
    }

    [JsonProperty("medikament")]
    public string Medikament {
        get;
        set;
    }

    [JsonProperty("beginn_datum")]
    public string? BeginnDatum {
        get;
        set;
    }

    [JsonProperty("beginn_visum")]
    public string? BeginnVisum {
        get;
        set;
    }

    [JsonProperty("stop_datum")]
    public string? StopDatum {
        get;
        set;
    }

    [JsonProperty("stop_visum")]
    public string? StopVisum {
        get;
        set;
    }

    /// <summary>
    /// The four time slots are strings, not numbers, so this class does no numeric check on any
    /// amount.
    /// </summary>
    [JsonProperty("morgen")]
    public string? Morgen {
        get;
        set;
    }

    [JsonProperty("mittag")]
    public string? Mittag {
        get;
        set;
    }

    [JsonProperty("abend")]
    public string? Abend {
        get;
        set;
    }

    [JsonProperty("nacht")]
    public string? Nacht {
        get;
        set;
    }

    [JsonProperty("assessment")]
    public string? Assessment {
        get;
        set;
    }

    [JsonProperty("pos")]
    public string? Pos {
        get;
        set;
    }
}
