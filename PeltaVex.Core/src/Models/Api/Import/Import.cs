/*
 * Describes the JSON body of an import response for Newtonsoft deserialization. ServerData maps
 * each top-level key to a collection of item objects, and the item classes below map each object's
 * keys to properties. Every item class defined here inherits codtr and extension1 to extension4
 * from BaseServerDataItem, and all of them except StandardLeistung also get the "id" key as
 * ServerId. A key missing from the JSON leaves its property at the default, and under default
 * settings a key with no matching property is ignored, so renaming a key means changing the
 * attribute string, not just the property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PeltaVex.Core.Models.Api.Import.Base;
using PeltaVex.Infrastructure.Models.Api.Response;

namespace PeltaVex.Core.Models.Api.Import;

/// <summary>
/// Root object of one import response; its members beyond these collections come from
/// TallevioBaseResponse. A collection property is null when its key is absent from the JSON, so a
/// reply that omits a section yields null rather than an empty array, and readers must check for
/// null before iterating.
/// </summary>
public class ServerData : TallevioBaseResponse
{
    /// <summary>
    /// The JSON key has a leading @ and mixed case, so the property name alone would not match it
    /// and the attribute string must stay exact.
    /// </summary>
    [JsonProperty("@CompletenessAcknowledgementToken")]
    public string Completenessacknowledgementtoken { get; set; }

    [JsonProperty("patient")]
    public Patient[] Patient { get; set; }

    [JsonProperty("standard_leistung")]
    public StandardLeistung[] StandardLeistung { get; set; }

    [JsonProperty("standard_funktion")]
    public StandardFunktion[] StandardFunktion { get; set; }

    [JsonProperty("planung")]
    public Planung[] Planung { get; set; }

    [JsonProperty("rai_leist_verordnung_detail")]
    public RaiServiceDetailCode[] RaiLeistVerordnungDetail { get; set; }

    [JsonProperty("rai_leistungscode")]
    public RaiLeistungsCode[] RaiLeistungscode { get; set; }

    [JsonProperty("personal")]
    public Personal[] Personal { get; set; }

    [JsonProperty("rai_spitex_leistungscode")]
    public RaiSpitexLeistungsCode[] RaiSpitexLeistungscode { get; set; }

    [JsonProperty("verlauf_textbst")]
    public VerlaufTextbst[] VerlaufTextbst { get; set; }

    [JsonProperty("pflegeplanung")]
    public Pflegeplanung[] Pflegeplanung { get; set; }

    [JsonProperty("schlagwort")]
    public Schlagwort[] Schlagwort { get; set; }

    [JsonProperty("medikation")]
    public Medikation[] Medikation { get; set; }

    [JsonProperty("raicode_funktion")]
    public RaicodeFunktion[] RaicodeFunktion { get; set; }

    [JsonProperty("vitalwerte")]
    public VitalValuesRest[] Vitalwerte { get; set; }

    [JsonProperty("verlauf")]
    public ProgressRest[] Verlauf { get; set; }

    [JsonProperty("sturzprotokoll")]
    public FallProtocollRest[] Sturzprotokoll { get; set; }

    [JsonProperty("schmerzprot")]
    public Schmerzprotokoll[] Schmerzprot { get; set; }

    [JsonProperty("ein_ausfuhr")]
    public ImportExportData[] EinAusfuhr { get; set; }

    [JsonProperty("comburtest")]
    public UrinTest[] Comburtest { get; set; }

    [JsonProperty("message")]
    public MessageData[] Message { get; set; }

    /// <summary>
    /// Keys such as puls_bem also appear as plain string fields inside VitalValuesRest. At this
    /// level they hold lists of SpinnerId items, so the two are bound separately, and changing the
    /// type of one does not affect the other.
    /// </summary>
    [JsonProperty("puls_bem")]
    public SpinnerId[] PulsBem { get; set; }

    [JsonProperty("temperatur_bem")]
    public SpinnerId[] TemperaturBem { get; set; }

    [JsonProperty("blutdruck_bem")]
    public SpinnerId[] BlutdruckBem { get; set; }

    [JsonProperty("blutzucker_bem")]
    public SpinnerId[] BlutzuckerBem { get; set; }

    [JsonProperty("gewicht_bem")]
    public SpinnerId[] GewichtBem { get; set; }

    [JsonProperty("pdok_stuhlgang")]
    public SpinnerId[] PdokStuhlgang { get; set; }

    [JsonProperty("pdok_vitalreserve1")]
    public SpinnerId[] PdokVitalreserve1 { get; set; }

    [JsonProperty("pdok_vitalreserve2")]
    public SpinnerId[] PdokVitalreserve2 { get; set; }

    [JsonProperty("pdok_vitalreserve3")]
    public SpinnerId[] PdokVitalreserve3 { get; set; }

    /// <summary>
    /// Lists typed SpinnerNr also read an "nr" key next to the inherited "id", while SpinnerId
    /// lists read only "id". Switching a list between the two types changes which keys are parsed,
    /// and code looking items up must use a number the list type actually provides.
    /// </summary>
    [JsonProperty("ernaehrung")]
    public SpinnerNr[] Ernaehrung { get; set; }

    [JsonProperty("wdoku_entstehungsort")]
    public SpinnerId[] WdokuEntstehungsort { get; set; }

    [JsonProperty("wdoku_lokalisation")]
    public SpinnerNr[] WdokuLokalisation { get; set; }

    [JsonProperty("wdoku_wundart")]
    public SpinnerId[] WdokuWundart { get; set; }

    [JsonProperty("wdoku_stadium")]
    public SpinnerId[] WdokuStadium { get; set; }

    [JsonProperty("klassifikation")]
    public SpinnerNr[] Klassifikation { get; set; }

    [JsonProperty("exsudation")]
    public SpinnerNr[] Exsudation { get; set; }

    [JsonProperty("wdoku_exudat")]
    public SpinnerId[] WdokuExudat { get; set; }

    [JsonProperty("wundgeruch")]
    public SpinnerNr[] Wundgeruch { get; set; }

    [JsonProperty("wundumgebung")]
    public SpinnerNr[] Wundumgebung { get; set; }

    [JsonProperty("wdoku_wundrand")]
    public SpinnerId[] WdokuWundrand { get; set; }

    [JsonProperty("wundreinigung")]
    public SpinnerNr[] Wundreinigung { get; set; }

    [JsonProperty("wundumgebung_h")]
    public SpinnerNr[] WundumgebungH { get; set; }

    [JsonProperty("wundfueller")]
    public SpinnerNr[] Wundfueller { get; set; }

    [JsonProperty("wundflaeche_bef")]
    public SpinnerNr[] WundflaecheBef { get; set; }

    [JsonProperty("wundabdeckung")]
    public SpinnerNr[] Wundabdeckung { get; set; }

    [JsonProperty("verbandfixierung")]
    public SpinnerNr[] Verbandfixierung { get; set; }

    [JsonProperty("vacuumversiegelung")]
    public SpinnerNr[] Vacuumversiegelung { get; set; }

    [JsonProperty("pdok_schutzmassnahmen")]
    public SpinnerId[] PdokSchutzmassnahmen { get; set; }

    [JsonProperty("pain_scale")]
    public SpinnerNr[] PainScale { get; set; }

    [JsonProperty("pain_value")]
    public SpinnerNr[] PainValue { get; set; }

    [JsonProperty("exsudate_quantity")]
    public SpinnerNr[] ExsudateQuantity { get; set; }

    [JsonProperty("wound_moistening")]
    public SpinnerNr[] WoundMoistening { get; set; }

    [JsonProperty("hilfsmittel")]
    public Hilfsmittel[] Hilfsmittel { get; set; }

    [JsonProperty("pdok_verletzungsort")]
    public SpinnerId[] PdokVerletzungsort { get; set; }

    [JsonProperty("sturzart")]
    public SpinnerNr[] Sturzart { get; set; }

    [JsonProperty("sturzort")]
    public SpinnerNr[] Sturzort { get; set; }

    [JsonProperty("sturzursache")]
    public SpinnerNr[] Sturzursache { get; set; }

    [JsonProperty("verletzungsart")]
    public SpinnerNr[] Verletzungsart { get; set; }

    [JsonProperty("schuhwerk")]
    public SpinnerNr[] Schuhwerk { get; set; }

    [JsonProperty("arzt")]
    public Arzt[] Arzt { get; set; }

    [JsonProperty("spital")]
    public SpinnerId[] Spital { get; set; }

    [JsonProperty("sp_item1")]
    public SpinnerNr[] SpItem1 { get; set; }

    [JsonProperty("sp_item2")]
    public SpinnerNr[] SpItem2 { get; set; }

    [JsonProperty("sp_item3")]
    public SpinnerNr[] SpItem3 { get; set; }

    [JsonProperty("sp_item4")]
    public SpinnerNr[] SpItem4 { get; set; }

    [JsonProperty("sp_item5")]
    public SpinnerNr[] SpItem5 { get; set; }

    [JsonProperty("sp_item6")]
    public SpinnerNr[] SpItem6 { get; set; }

    [JsonProperty("sp_item7")]
    public SpinnerNr[] SpItem7 { get; set; }

    [JsonProperty("sp_item8")]
    public SpinnerNr[] SpItem8 { get; set; }

    [JsonProperty("sp_item9")]
    public SpinnerNr[] SpItem9 { get; set; }

    [JsonProperty("sp_item10")]
    public SpinnerNr[] SpItem10 { get; set; }

    [JsonProperty("sp_item11")]
    public SpinnerNr[] SpItem11 { get; set; }

    /// <summary>
    /// The pdok_ lists from pdok_lc to pdok_haemoglobin match by name the result fields of UrinTest
    /// (lc, nitrit, ph and so on), which are strings there. Nothing in these classes links the two,
    /// so any matching is done by the code that uses them.
    /// </summary>
    [JsonProperty("pdok_lc")]
    public SpinnerId[] PdokLc { get; set; }

    [JsonProperty("pdok_nitrit")]
    public SpinnerId[] PdokNitrit { get; set; }

    [JsonProperty("pdok_ph")]
    public SpinnerId[] PdokPh { get; set; }

    [JsonProperty("pdok_eiweiss")]
    public SpinnerId[] PdokEiweiss { get; set; }

    [JsonProperty("pdok_glucose")]
    public SpinnerId[] PdokGlucose { get; set; }

    [JsonProperty("pdok_keton")]
    public SpinnerId[] PdokKeton { get; set; }

    [JsonProperty("pdok_urobilinogen")]
    public SpinnerId[] PdokUrobilinogen { get; set; }

    [JsonProperty("pdok_bilirubin")]
    public SpinnerId[] PdokBilirubin { get; set; }

    [JsonProperty("pdok_blut")]
    public SpinnerId[] PdokBlut { get; set; }

    [JsonProperty("pdok_haemoglobin")]
    public SpinnerId[] PdokHaemoglobin { get; set; }

    /// <summary>The staff who may be named as tester of a urine test.</summary>
    [JsonProperty("fachperson")]
    public SpinnerId[] Fachperson { get; set; }

    [JsonProperty("wunddoku")]
    public WoundDoku[] Wunddoku { get; set; }

    [JsonProperty("einfuhrart")]
    public SpinnerNr[] Einfuhrart { get; set; }

    [JsonProperty("ausfuhrart")]
    public SpinnerNr[] Ausfuhrart { get; set; }

    [JsonProperty("biografie")]
    public Biography[] Biografie { get; set; }

    /// <summary>
    /// This is the only collection declared as a List rather than an array. Newtonsoft builds it
    /// from the JSON array in the same way, and like the arrays it stays null when the key is
    /// missing.
    /// </summary>
    [JsonProperty("postfallevent")]
    public List<SpinnerNr> Postfallevent { get; set; }
}

/// <summary>
/// A wound record that carries patientnummer and wundnr. Most fields are kept as the raw strings
/// the server sends, including dates, flags, measurements and coded _st values, so no parsing or
/// validation happens during deserialization. Only patientnummer, wundnr, lokalisation and
/// entstehungsort are bound as int.
/// </summary>
public class WoundDoku: BaseServerDataIdItem
{
    [JsonProperty("patientnummer")]
    public int Patientnummer { get; set; }

    /// <summary>
    /// The dates stay as strings in whatever format the server sends, so comparing or sorting them
    /// requires parsing by the caller.
    /// </summary>
    [JsonProperty("wunddok_dte")]
    public string WunddokDte { get; set; }

    [JsonProperty("gueltvon_dte")]
    public string GueltvonDte { get; set; }

    [JsonProperty("gueltbis_dte")]
    public string GueltbisDte { get; set; }

    [JsonProperty("verheilt_dte")]
    public string VerheiltDte { get; set; }

    [JsonProperty("verheilt_kuerzel")]
    public string VerheiltKuerzel { get; set; }

    [JsonProperty("wundnr")]
    public int Wundnr { get; set; }

    /// <summary>
    /// lokalisation and entstehungsort are non-nullable ints. A missing key leaves 0, and under
    /// default settings a JSON null in either throws and fails the whole deserialization.
    /// </summary>
    [JsonProperty("lokalisation")]
    public int Lokalisation { get; set; }

    [JsonProperty("klassif_st")]
    public string KlassifSt { get; set; }

    [JsonProperty("wutyp_st")]
    public string WutypSt { get; set; }

    [JsonProperty("flaeche")]
    public string Flaeche { get; set; }

    [JsonProperty("flaecheinh_st")]
    public string FlaecheinhSt { get; set; }

    [JsonProperty("tiefe")]
    public string Tiefe { get; set; }

    [JsonProperty("tiefeinh_st")]
    public string TiefeinhSt { get; set; }

    /// <summary>
    /// is_tasche and is_unterminierung are strings rather than bool, so whatever marker the server
    /// uses passes through unchanged.
    /// </summary>
    [JsonProperty("is_tasche")]
    public string IsTasche { get; set; }

    [JsonProperty("is_unterminierung")]
    public string IsUnterminierung { get; set; }

    [JsonProperty("nekrose_st")]
    public string NekroseSt { get; set; }

    [JsonProperty("infektionsz_st")]
    public string InfektionszSt { get; set; }

    [JsonProperty("exsudation_st")]
    public string ExsudationSt { get; set; }

    [JsonProperty("granulation_st")]
    public string GranulationSt { get; set; }

    [JsonProperty("epithelbild_st")]
    public string EpithelbildSt { get; set; }

    [JsonProperty("wundgeruch_st")]
    public string WundgeruchSt { get; set; }

    [JsonProperty("wundgeruch_bemerk")]
    public string WundgeruchBemerk { get; set; }

    [JsonProperty("wundumgeb_st")]
    public string WundumgebSt { get; set; }

    [JsonProperty("wundpflege")]
    public string Wundpflege { get; set; }

    [JsonProperty("wundpos_x")]
    public string WundposX { get; set; }

    [JsonProperty("wundpos_y")]
    public string WundposY { get; set; }

    [JsonProperty("loeschbemerk")]
    public string Loeschbemerk { get; set; }

    [JsonProperty("wundreinigung_st")]
    public string WundreinigungSt { get; set; }

    [JsonProperty("wundumgebung_h_st")]
    public string WundumgebungHSt { get; set; }

    [JsonProperty("wundfueller_st")]
    public string WundfuellerSt { get; set; }

    [JsonProperty("wundflaeche_bef_st")]
    public string WundflaecheBefSt { get; set; }

    [JsonProperty("wundabdeckung_st")]
    public string WundabdeckungSt { get; set; }

    [JsonProperty("verbandfixierung_st")]
    public string VerbandfixierungSt { get; set; }

    [JsonProperty("vacuum_st")]
    public string VacuumSt { get; set; }

    [JsonProperty("ernaehrung_st")]
    public string ErnaehrungSt { get; set; }

    [JsonProperty("sonstiges")]
    public string Sonstiges { get; set; }

    /// <summary>
    /// aenid is a string here and in UrinTest but an int in VitalValuesRest. The same key therefore
    /// accepts any text in these records but only whole numbers there.
    /// </summary>
    [JsonProperty("aenid")]
    public string Aenid { get; set; }

    [JsonProperty("wundart")]
    public string Wundart { get; set; }

    [JsonProperty("stadium")]
    public string Stadium { get; set; }

    [JsonProperty("schmerz")]
    public string Schmerz { get; set; }

    [JsonProperty("exudat")]
    public string Exudat { get; set; }

    [JsonProperty("wundrand")]
    public string Wundrand { get; set; }

    [JsonProperty("entstehungsort")]
    public int Entstehungsort { get; set; }

    [JsonProperty("entstehungsort_bem")]
    public string EntstehungsortBem { get; set; }

    [JsonProperty("arztinfo")]
    public string Arztinfo { get; set; }

    [JsonProperty("aenid_stopp")]
    public string AenidStopp { get; set; }

    [JsonProperty("duration")]
    public string Duration { get; set; }

    [JsonProperty("recurrence")]
    public string Recurrence { get; set; }

    /// <summary>
    /// pain_scale, pain_value, exsudate_quantity and wound_moistening share their key names with
    /// SpinnerNr lists in ServerData, but here they are stored as strings.
    /// </summary>
    [JsonProperty("pain_scale")]
    public string PainScale { get; set; }

    [JsonProperty("pain_value")]
    public string PainValue { get; set; }

    [JsonProperty("pocket_fistula")]
    public string PocketFistula { get; set; }

    /// <summary>
    /// This is the only camelCase key in this class, and the attribute must keep that spelling.
    /// </summary>
    [JsonProperty("woundbedComment")]
    public string Woundbedcomment { get; set; }

    [JsonProperty("exsudate_quantity")]
    public string ExsudateQuantity { get; set; }

    [JsonProperty("edge_protection")]
    public string EdgeProtection { get; set; }

    /// <summary>
    /// extension5 to extension9 add to the four extension keys inherited from BaseServerDataItem,
    /// giving this type nine in all.
    /// </summary>
    [JsonProperty("extension5")]
    public string Extension5 { get; set; }

    [JsonProperty("extension6")]
    public string Extension6 { get; set; }

    [JsonProperty("extension7")]
    public string Extension7 { get; set; }

    [JsonProperty("extension8")]
    public string Extension8 { get; set; }

    [JsonProperty("extension9")]
    public string Extension9 { get; set; }

    [JsonProperty("wound_moistening")]
    public string WoundMoistening { get; set; }

    [JsonProperty("bandage_change_interval")]
    public string BandageChangeInterval { get; set; }
}

/// <summary>
/// The field types are mixed. puls, blutdruck_sys and blutdruck_dia are nullable ints; temperatur,
/// blutzucker, gewicht and groesse are strings; stuhlgang and aenid are non-nullable ints.
/// </summary>
public class VitalValuesRest: BaseServerDataIdItem
{
    [JsonProperty("patientnummer")]
    public int Patientnummer { get; set; }

    [JsonProperty("zeitpunkt")]
    public string Zeitpunkt { get; set; }

    /// <summary>
    /// Because the type is nullable, an omitted or null value deserializes to null rather than 0,
    /// so readers can tell a missing value from zero.
    /// </summary>
    [JsonProperty("puls")]
    public int? Puls { get; set; }

    [JsonProperty("puls_bem")]
    public string PulsBem { get; set; }

    /// <summary>
    /// Kept as text, so decimal values arrive exactly as sent and no culture-dependent parsing
    /// happens here.
    /// </summary>
    [JsonProperty("temperatur")]
    public string Temperatur { get; set; }

    [JsonProperty("temperatur_bem")]
    public string TemperaturBem { get; set; }

    [JsonProperty("blutdruck_sys")]
    public int? BlutdruckSys { get; set; }

    [JsonProperty("blutdruck_dia")]
    public int? BlutdruckDia { get; set; }

    [JsonProperty("blutdruck_bem")]
    public string BlutdruckBem { get; set; }

    [JsonProperty("blutzucker")]
    public string Blutzucker { get; set; }

    [JsonProperty("blutzucker_bem")]
    public string BlutzuckerBem { get; set; }

    [JsonProperty("gewicht")]
    public string Gewicht { get; set; }

    [JsonProperty("gewicht_bem")]
    public string GewichtBem { get; set; }

    [JsonProperty("groesse")]
    public string Groesse { get; set; }

    /// <summary>
    /// Unlike puls, this is a non-nullable int. An absent key reads as 0, and under default
    /// settings a JSON null throws.
    /// </summary>
    [JsonProperty("stuhlgang")]
    public int Stuhlgang { get; set; }

    [JsonProperty("reserveart1")]
    public string Reserveart1 { get; set; }

    [JsonProperty("reserveart2")]
    public string Reserveart2 { get; set; }

    [JsonProperty("reserveart3")]
    public string Reserveart3 { get; set; }

    [JsonProperty("reserve_bem")]
    public string ReserveBem { get; set; }

    [JsonProperty("aenid")]
    public int Aenid { get; set; }
}

/// <summary>
/// Urine test record whose results, from lc to haemoglobin, are strings, while fachpersonid and
/// mitarbeiterid are int ids.
/// </summary>
public class UrinTest: BaseServerDataIdItem
{
    [JsonProperty("patientnummer")]
    public int Patientnummer { get; set; }

    [JsonProperty("testdte")]
    public string Testdte { get; set; }

    /// <summary>
    /// Holds an int of the same type as the inherited ServerId of the SpinnerId items in
    /// ServerData.Fachperson.
    /// </summary>
    [JsonProperty("fachpersonid")]
    public int Fachpersonid { get; set; }

    [JsonProperty("mitarbeiterid")]
    public int Mitarbeiterid { get; set; }

    [JsonProperty("lc")]
    public string Lc { get; set; }

    [JsonProperty("nitrit")]
    public string Nitrit { get; set; }

    [JsonProperty("ph")]
    public string Ph { get; set; }

    [JsonProperty("eiweiss")]
    public string Eiweiss { get; set; }

    [JsonProperty("glucose")]
    public string Glucose { get; set; }

    [JsonProperty("keton")]
    public string Keton { get; set; }

    [JsonProperty("urobilinogen")]
    public string Urobilinogen { get; set; }

    [JsonProperty("bilirubin")]
    public string Bilirubin { get; set; }

    [JsonProperty("blut")]
    public string Blut { get; set; }

    [JsonProperty("haemoglobin")]
    public string Haemoglobin { get; set; }

    [JsonProperty("bemerkung")]
    public string Bemerkung { get; set; }

    [JsonProperty("loeschbemerk")]
    public string Loeschbemerk { get; set; }

    [JsonProperty("aenid")]
    public string Aenid { get; set; }
}

/// <summary>
/// A lookup entry with two separate numbers, the inherited "id" and its own "nr", plus a
/// bezeichnung text. Nothing here requires the two numbers to be equal.
/// </summary>
public class SpinnerNr: BaseServerDataIdItem
{
    [JsonProperty("nr")]
    public int Nr { get; set; }

    [JsonProperty("bezeichnung")]
    public string Bezeichnung { get; set; }
}

/// <summary>
/// A lookup entry that has only the inherited "id" and a bezeichnung text.
/// </summary>
public class SpinnerId: BaseServerDataIdItem
{
    [JsonProperty("bezeichnung")]
    public string Bezeichnung { get; set; }
}

/// <summary>
/// Derives from BaseServerDataItem rather than BaseServerDataIdItem, so these records have no "id"
/// or ServerId, and nr is their only int field.
/// </summary>
public class StandardLeistung: BaseServerDataItem
{
    [JsonProperty("nr")]
    public int Nr { get; set; }

    [JsonProperty("kk_posnr")]
    public string KkPosnr { get; set; }

    [JsonProperty("leistung")]
    public string Leistung { get; set; }

    [JsonProperty("grundlage")]
    public string Grundlage { get; set; }

    [JsonProperty("sort")]
    public string Sort { get; set; }

    [JsonProperty("material_einheit")]
    public string MaterialEinheit { get; set; }

    /// <summary>
    /// preis is a string, so any arithmetic on it requires parsing by the caller.
    /// </summary>
    [JsonProperty("preis")]
    public string Preis { get; set; }
}

/// <summary>
/// Uses the same kk_posnr string key as StandardLeistung, but carries the inherited id instead of
/// nr.
/// </summary>
public class StandardFunktion: BaseServerDataIdItem
{
    [JsonProperty("funktion")]
    public string Funktion { get; set; }

    [JsonProperty("kk_posnr")]
    public string KkPosnr { get; set; }
}

/// <summary>
/// The smallest item type: the inherited id, codtr and extension fields plus a single textbaustein
/// string.
/// </summary>
public class VerlaufTextbst: BaseServerDataIdItem
{
    [JsonProperty("textbaustein")]
    public string Textbaustein { get; set; }
}
