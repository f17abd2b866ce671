/*
 * Binds a JSON record keyed by patient number to properties through JsonProperty attributes. Apart
 * from four non-nullable ints, every field is a nullable string. Most topics arrive as a pair of
 * keys, one ending in _st and one ending in _bem, and both are kept as plain text without any
 * check. Because the ints are not nullable, a missing key leaves them at 0 and a JSON null makes
 * Newtonsoft.Json throw.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Import;

public class FallProtocollRest : BaseServerDataIdItem {
    /// <summary>
    /// Non-nullable, so a record without "patientnummer" reads as patient 0 instead of failing.
    /// </summary>
    [JsonProperty("patientnummer")]
    public int Patientnummer {
        get;
        set;
    }

    /// <summary>
    /// Kept as a string, so this class neither parses nor validates any date or time value.
    /// </summary>
    [JsonProperty("sturzzeitpunkt")]
    public string? Sturzzeitpunkt {
        get;
        set;
    }

    /// <summary>
    /// The _st and _bem keys are separate properties with no link between them, so one can be set
    /// while the other stays null.
    /// </summary>
    [JsonProperty("sturzort_st")]
    public string? SturzortSt {
        get;
        set;
    }

    [JsonProperty("sturzort_bem")]
    public string? SturzortBem {
        get;
        set;
    }

    [JsonProperty("sturzart_st")]
    public string? SturzartSt {
        get;
        set;
    }

    [JsonProperty("sturzart_bem")]
    public string? SturzartBem {
        get;
        set;
    }

    [JsonProperty("sturzursache_st")]
    public string? SturzursacheSt {
        get;
        set;
    }

    [JsonProperty("sturzursache_bem")]
    public string? SturzursacheBem {
        get;
        set;
    }

    [JsonProperty("verletzart_st")]
    public string? VerletzartSt {
        get;
        set;
    }

    [JsonProperty("verletzart_bem")]
    public string? VerletzartBem {
        get;
        set;
    }

    [JsonProperty("arztbericht")]
    public string? Arztbericht {
        get;
        set;
    }

    [JsonProperty("schuhwerk_st")]
    public string? SchuhwerkSt {
        get;
        set;
    }

    [JsonProperty("sturzbeschreibung")]
    public string? Sturzbeschreibung {
        get;
        set;
    }

    [JsonProperty("bettgitter")]
    public string? Bettgitter {
        get;
        set;
    }

    [JsonProperty("rollen")]
    public string? Rollen {
        get;
        set;
    }

    /// <summary>
    /// Read as a string here, while Biography reads the same key as an int.
    /// </summary>
    [JsonProperty("aenid")]
    public string? Aenid {
        get;
        set;
    }

    [JsonProperty("verletzungsort")]
    public string? Verletzungsort {
        get;
        set;
    }

    [JsonProperty("verletzungsort_bem")]
    public string? VerletzungsortBem {
        get;
        set;
    }

    [JsonProperty("arztinfo")]
    public string? Arztinfo {
        get;
        set;
    }

    [JsonProperty("massnahmen")]
    public string? Massnahmen {
        get;
        set;
    }

    [JsonProperty("schuhwerk_bem")]
    public string? SchuhwerkBem {
        get;
        set;
    }

    [JsonProperty("schutzmassnahmen")]
    public string? Schutzmassnahmen {
        get;
        set;
    }

    [JsonProperty("schutzmassnahmen_bem")]
    public string? SchutzmassnahmenBem {
        get;
        set;
    }

    [JsonProperty("hilfsmittel")]
    public string? Hilfsmittel {
        get;
        set;
    }

    [JsonProperty("hilfsmittel_bem")]
    public string? HilfsmittelBem {
        get;
        set;
    }

    /// <summary>
    /// "hausarzt", "notfallarzt" and "spital" are non-nullable ints. An absent key yields 0, and a
    /// JSON null throws during deserialization instead of leaving the field empty.
    /// </summary>
    [JsonProperty("hausarzt")]
    public int Hausarzt {
        get;
        set;
    }

    [JsonProperty("notfallarzt")]
    public int Notfallarzt {
        get;
        set;
    }

    [JsonProperty("spitaleinweisung")]
    public string? Spitaleinweisung {
        get;
        set;
    }

    [JsonProperty("spital")]
    public int Spital {
        get;
        set;
    }

    [JsonProperty("ang_informiert")]
    public string? AngInformiert {
        get;
        set;
    }

    [JsonProperty("ang_informiert_bem")]
    public string? AngInformiertBem {
        get;
        set;
    }

    [JsonProperty("zeugen")]
    public string? Zeugen {
        get;
        set;
    }

    [JsonProperty("zeugen_bem")]
    public string? ZeugenBem {
        get;
        set;
    }
}
