/*
 * Plain data classes that Newtonsoft.Json reads from and writes to JSON, with no logic beyond
 * auto-properties. Rootobject is a container whose properties are top-level arrays of records,
 * each keyed in JSON by the property's own name. RootobjectExport is a smaller second container.
 * For some keys it reuses the same record classes and for others it swaps in *Export classes whose
 * fields have different types. Keys that are absent leave arrays null and value-type fields at
 * their defaults, so every consumer has to check for null rather than only for empty arrays.
 */
using Newtonsoft.Json;
using PeltaVex.Core.Models.Enums;
using System;
using System.Collections.Generic;

namespace PeltaVex.Core.Models.Rest
{
    /// <summary>
    /// Only one property has an explicit JSON name, so the C# property name is the JSON key
    /// everywhere else. Renaming a property therefore changes which key it binds to. Any key
    /// missing from the payload leaves its array null.
    /// </summary>
    public class Rootobject
    {

        /// <summary>
        /// The body is empty, so a new instance has every array set to null until the serializer
        /// fills in the keys it finds.
        /// </summary>
        public Rootobject()
        {

        }

        /// <summary>
        /// The JSON key starts with "@", which cannot be part of a C# property name, so the
        /// attribute maps it. Without the attribute this property would bind to the key without the
        /// prefix, and the prefixed value would not reach it.
        /// </summary>
        [JsonProperty("@CompletenessAcknowledgementToken")]
        public string CompletenessAcknowledgementToken { get; set; }
        public Patient[] patient { get; set; }
        public StandardLeistung[] standard_leistung { get; set; }
        public StandardFunktion[] standard_funktion { get; set; }
        public Planung[] planung { get; set; }
        /// <summary>
        /// The key is the property name, not the class name. This array is read from
        /// rai_leist_verordnung_detail, even though its elements are RaiServiceDetailCode records.
        /// </summary>
        public RaiServiceDetailCode[] rai_leist_verordnung_detail { get; set; }

        public Rai_Leistungscode[] rai_leistungscode { get; set; }
        public Personal[] personal { get; set; }

        public Rai_Spitex_Leistungscode[] rai_spitex_leistungscode { get; set; }
        public Verlauf_Textbst[] verlauf_textbst { get; set; }

        public Pflegeplanung[] pflegeplanung { get; set; }

        public Schlagwort[] schlagwort { get; set; }
        public Medikation[] medikation { get; set; }
        public Raicode_Funktion[] raicode_funktion { get; set; }

        /// <summary>
        /// RootobjectExport also uses the key vitalwerte, but with VitalValuesExport elements.
        /// Under the same key the two containers carry different shapes. verlauf and
        /// sturzprotokoll, below, keep the same element types in both.
        /// </summary>
        public VitalValuesRest[] vitalwerte { get; set; }
        public ProgressRest[] verlauf { get; set; }
        public FallProtocollRest[] sturzprotokoll { get; set; }

        public Schmerzprotokoll[] schmerzprot { get; set; }
        public ImportExportData[] ein_ausfuhr { get; set; }

        public UrinTest[] comburtest { get; set; }
        public MessageData[] message { get; set; }

        /// <summary>
        /// From here on most arrays are flat lists of labelled entries. A SpinnerId entry has id
        /// and bezeichnung, and a SpinnerNr entry also has nr. The element type chosen decides
        /// whether a list's entries carry nr.
        /// </summary>
        public SpinnerId[] puls_bem { get; set; }
        public SpinnerId[] temperatur_bem { get; set; }
        public SpinnerId[] blutdruck_bem { get; set; }
        public SpinnerId[] blutzucker_bem { get; set; }
        public SpinnerId[] gewicht_bem { get; set; }
        public SpinnerId[] pdok_stuhlgang { get; set; }
        public SpinnerId[] pdok_vitalreserve1 { get; set; }
        public SpinnerId[] pdok_vitalreserve2 { get; set; }
        public SpinnerId[] pdok_vitalreserve3 { get; set; }
        public SpinnerNr[] ernaehrung { get; set; }

        public SpinnerId[] wdoku_entstehungsort { get; set; }
        public SpinnerNr[] wdoku_lokalisation { get; set; }
        public SpinnerId[] wdoku_wundart { get; set; }
        public SpinnerId[] wdoku_stadium { get; set; }
        public SpinnerNr[] klassifikation { get; set; }
        public SpinnerNr[] exsudation { get; set; }
        public SpinnerId[] wdoku_exudat { get; set; }
        public SpinnerNr[] wundgeruch { get; set; }
        public SpinnerNr[] wundumgebung { get; set; }
        public SpinnerId[] wdoku_wundrand { get; set; }
        public SpinnerNr[] wundreinigung { get; set; }
        public SpinnerNr[] wundumgebung_h { get; set; }
        public SpinnerNr[] wundfueller { get; set; }
        public SpinnerNr[] wundflaeche_bef { get; set; }
        public SpinnerNr[] wundabdeckung { get; set; }
        public SpinnerNr[] verbandfixierung { get; set; }
        public SpinnerNr[] vacuumversiegelung { get; set; }
        public SpinnerId[] pdok_schutzmassnahmen { get; set; }
        public SpinnerNr[] pain_scale { get; set; }
        public SpinnerNr[] pain_value { get; set; }
        public SpinnerNr[] exsudate_quantity { get; set; }
        public SpinnerNr[] wound_moistening { get; set; }
        public Hilfsmittel[] hilfsmittel { get; set; }

        public SpinnerId[] pdok_verletzungsort { get; set; }
        public SpinnerNr[] sturzart { get; set; }
        public SpinnerNr[] sturzort { get; set; }
        public SpinnerNr[] sturzursache { get; set; }
        public SpinnerNr[] verletzungsart { get; set; }
        public SpinnerNr[] schuhwerk { get; set; }
        public Arzt[] arzt { get; set; }
        public SpinnerId[] spital { get; set; }
        /// <summary>
        /// sp_item1 to sp_item11 are eleven independent keys, all of type SpinnerNr. Nothing here
        /// groups them, so adding another one means adding another property.
        /// </summary>
        public SpinnerNr[] sp_item1 { get; set; }
        public SpinnerNr[] sp_item2 { get; set; }
        public SpinnerNr[] sp_item3 { get; set; }
        public SpinnerNr[] sp_item4 { get; set; }
        public SpinnerNr[] sp_item5 { get; set; }
        public SpinnerNr[] sp_item6 { get; set; }
        public SpinnerNr[] sp_item7 { get; set; }
        public SpinnerNr[] sp_item8 { get; set; }
        public SpinnerNr[] sp_item9 { get; set; }
        public SpinnerNr[] sp_item10 { get; set; }
        public SpinnerNr[] sp_item11 { get; set; }
        public SpinnerId[] pdok_lc { get; set; }
        public SpinnerId[] pdok_nitrit { get; set; }
        public SpinnerId[] pdok_ph { get; set; }
        public SpinnerId[] pdok_eiweiss { get; set; }
        public SpinnerId[] pdok_glucose { get; set; }
        public SpinnerId[] pdok_keton { get; set; }
        public SpinnerId[] pdok_urobilinogen { get; set; }
        public SpinnerId[] pdok_bilirubin { get; set; }
        public SpinnerId[] pdok_blut { get; set; }
        public SpinnerId[] pdok_haemoglobin { get; set; }
        public WoundDoku[] wunddoku { get; set; }
        public SpinnerNr[] einfuhrart { get; set; }
        public SpinnerNr[] ausfuhrart { get; set; }
        public Biography[] biografie { get; set; }

        /// <summary>
        /// This is the only List in the container; the rest are arrays. Newtonsoft fills either
        /// from a JSON array. Code that builds this object can append to this one directly, but the
        /// arrays must be replaced whole.
        /// </summary>
        public List<SpinnerNr> postfallevent { get; set; }
    }

    /// <summary>
    /// There are twelve arrays and no declared constructor, so all of them start null. Under
    /// Newtonsoft's default settings a null array is written as JSON null, not omitted. The keys
    /// ein_ausfuhr and wunddoku appear in both containers but use Export element types here.
    /// verlauf, sturzprotokoll, schmerzprot, comburtest, biografie, pflegeplanung and medikation
    /// reuse the same classes as Rootobject, so a change to those classes alters both payloads.
    /// </summary>
    public class RootobjectExport
    {
        /// <summary>
        /// prest and prestrai have no matching key in Rootobject.
        /// </summary>
        public LeistungExport[] prest { get; set; }
        public RaiLeistungExport[] prestrai { get; set; }
        public VitalValuesExport[] vitalwerte { get; set; }
        public ProgressRest[] verlauf { get; set; }
        public FallProtocollRest[] sturzprotokoll { get; set; }
        public Schmerzprotokoll[] schmerzprot { get; set; }
        public ImportExportDataExport[] ein_ausfuhr { get; set; }
        public UrinTest[] comburtest { get; set; }
        public WoundDokuExport[] wunddoku { get; set; }
        public Biography[] biografie { get; set; }
        public Pflegeplanung[] pflegeplanung { get; set; }
        public Medikation[] medikation { get; set; }
    }

    /// <summary>
    /// Measurements are int or decimal rather than nullable. A record with no reading therefore
    /// holds 0, and a missing pulse cannot be told apart from a pulse of 0. Remarks and reserve
    /// fields are strings. aenid is an int here, but a string in most other records in this file.
    /// </summary>
    public class VitalValuesExport
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
        public string zeitpunkt { get; set; }
        public int puls { get; set; }
        public string puls_bem { get; set; }
        /// <summary>
        /// decimal keeps the digits exactly as read, so 37.5 stays exactly 37.5 rather than
        /// becoming a binary approximation as float would.
        /// </summary>
        public decimal temperatur { get; set; }
        public string temperatur_bem { get; set; }
        public int blutdruck_sys { get; set; }
        public int blutdruck_dia { get; set; }
        public string blutdruck_bem { get; set; }
        public decimal blutzucker { get; set; }
        public string blutzucker_bem { get; set; }
        public decimal gewicht { get; set; }
        public string gewicht_bem { get; set; }
        public decimal groesse { get; set; }
        public int stuhlgang { get; set; }
        public string reserveart1 { get; set; }
        public string reserveart2 { get; set; }
        public string reserveart3 { get; set; }
        public string reserve_bem { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public int aenid { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// datum, von and bis are DateTime, unlike the string date fields used elsewhere in this file.
    /// Their JSON text depends on the serializer's date settings. A DateTime that is never set
    /// stays DateTime.MinValue and is written out as that value.
    /// </summary>
    public class LeistungExport
    {
        public int leistungsid { get; set; }
        public int patientnummer { get; set; }
        public string ext2 { get; set; }
        public DateTime datum { get; set; }
        public DateTime von { get; set; }
        public DateTime bis { get; set; }
        public string dummy1 { get; set; }
        public string dummy2 { get; set; }
        public string ext3 { get; set; }
        /// <summary>
        /// anzahl is a float, so fractional amounts such as 0.5 fit. float holds about seven
        /// significant digits, so larger values lose precision.
        /// </summary>
        public float anzahl { get; set; }
        public string codtr { get; set; }
        public int mflag { get; set; }
    }

    /// <summary>
    /// The field names match ImportExportData one for one. The difference is that einfuhr, ausfuhr
    /// and aktueller_bedarf are float here, not string. JSON written from this class carries
    /// numbers, for example 250.5 rather than "250.5", and an unset amount is written as 0.
    /// </summary>
    public class ImportExportDataExport
    {
        public int nr { get; set; }
        public int patientnummer { get; set; }
        public string datum { get; set; }
        public float einfuhr { get; set; }
        public float ausfuhr { get; set; }
        public string einfuhrart { get; set; }
        public string ausfuhrart { get; set; }
        public string einfuhr_bem { get; set; }
        public string ausfuhr_bem { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public string aenid { get; set; }
        public string codtr { get; set; }
        public float aktueller_bedarf { get; set; }
    }

    /// <summary>
    /// Only id, patientnummer, wundnr, lokalisation and entstehungsort (int) and flaeche and tiefe
    /// (decimal) are not strings. Everything else is text, including the is_ flags and the fields
    /// ending in _dte. Their format is whatever the code that fills them writes, and nothing here
    /// checks it.
    /// </summary>
    public class WoundDokuExport
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
        public string wunddok_dte { get; set; }
        public string gueltvon_dte { get; set; }
        public string gueltbis_dte { get; set; }
        public string verheilt_dte { get; set; }
        public string verheilt_kuerzel { get; set; }
        public int wundnr { get; set; }
        public int lokalisation { get; set; }
        public string klassif_st { get; set; }
        public string wutyp_st { get; set; }
        /// <summary>
        /// flaeche and tiefe default to 0 when unset, so a value of 0 may mean either an empty
        /// field or a measured zero.
        /// </summary>
        public decimal flaeche { get; set; }
        public string flaecheinh_st { get; set; }
        public decimal tiefe { get; set; }
        public string tiefeinh_st { get; set; }
        public string is_tasche { get; set; }
        public string is_unterminierung { get; set; }
        public string nekrose_st { get; set; }
        public string infektionsz_st { get; set; }
        public string exsudation_st { get; set; }
        public string granulation_st { get; set; }
        public string epithelbild_st { get; set; }
        public string wundgeruch_st { get; set; }
        public string wundgeruch_bemerk { get; set; }
        public string wundumgeb_st { get; set; }
        public string wundpflege { get; set; }
        /// <summary>
        /// The position coordinates are strings, so they are carried as text with no numeric
        /// parsing at this level.
        /// </summary>
        public string wundpos_x { get; set; }
        public string wundpos_y { get; set; }
        public string loeschbemerk { get; set; }
        public string wundreinigung_st { get; set; }
        public string wundumgebung_h_st { get; set; }
        public string wundfueller_st { get; set; }
        public string wundflaeche_bef_st { get; set; }
        public string wundabdeckung_st { get; set; }
        public string verbandfixierung_st { get; set; }
        public string vacuum_st { get; set; }
        public string ernaehrung_st { get; set; }
        public string sonstiges { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public string aenid { get; set; }
        public string codtr { get; set; }
        public string wundart { get; set; }
        public string stadium { get; set; }
        public string schmerz { get; set; }
        public string exudat { get; set; }
        public string wundrand { get; set; }
        public int entstehungsort { get; set; }
        public string entstehungsort_bem { get; set; }
        public string arztinfo { get; set; }
        public string aenid_stopp { get; set; }
        public string duration { get; set; }
        public string recurrence { get; set; }
        public string pain_scale { get; set; }
        public string pain_value { get; set; }
        public string pocket_fistula { get; set; }
        public string woundbedComment { get; set; }
        public string exsudate_quantity { get; set; }
        public string edge_protection { get; set; }
        public string extension5 { get; set; }
        public string extension6 { get; set; }
        public string extension7 { get; set; }
        public string extension8 { get; set; }
        public string extension9 { get; set; }
        public string wound_moistening { get; set; }
        public string bandage_change_interval { get; set; }
    }

    /// <summary>
    /// arztnummer is the only integer field, and it becomes 0 if the key is absent.
    /// </summary>
    public class Arzt
    {
        public int arztnummer { get; set; }
        public string arztname { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// This class is shared by both containers. Almost every field is a string. blut is a plain
    /// int, so it becomes 0 when missing. mobilitaetsfaktor is int?, so it stays null when the key
    /// is absent or null, which keeps "not given" distinct from 0.
    /// </summary>
    public class Biography
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
        public string vater { get; set; }
        public string verst_v { get; set; }
        public string beruf_vater { get; set; }
        public string mutter { get; set; }
        public string verst_m { get; set; }
        public string beruf_mutter { get; set; }
        public string visum { get; set; }
        public string datum { get; set; }
        public string geschwister_1 { get; set; }
        public string geschwister_2 { get; set; }
        public string geschwister_3 { get; set; }
        public string verst_g1 { get; set; }
        public string verst_g2 { get; set; }
        public string verst_g3 { get; set; }
        public string kind_1 { get; set; }
        public string kind_2 { get; set; }
        public string kind_3 { get; set; }
        public string verst_k1 { get; set; }
        public string verst_k2 { get; set; }
        public string verst_k3 { get; set; }
        public string kindheit { get; set; }
        public string bildung { get; set; }
        public string zeitgeschehen { get; set; }
        public string ehe { get; set; }
        public string umzuege { get; set; }
        public string ereignisse { get; set; }
        public string wohnverhaeltnis { get; set; }
        public string bezugspersonen { get; set; }
        public string hobby { get; set; }
        public string essgewohnheiten { get; set; }
        public string sonstiges { get; set; }
        public string notiz { get; set; }
        public int blut { get; set; }
        public string allergien { get; set; }
        public int? mobilitaetsfaktor { get; set; }
        public string fluessigkeit { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public int aenid { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// This class is shared by both containers. hausarzt, notfallarzt and spital are non-nullable
    /// ints and read as 0 when missing. All other fields except id and patientnummer are strings,
    /// including sturzzeitpunkt and aenid, so their formats are not checked here.
    /// </summary>
    public class FallProtocollRest
    {
        public int id { get; set; }
        public string codtr { get; set; }
        public int patientnummer { get; set; }
        public string sturzzeitpunkt { get; set; }
        public string sturzort_st { get; set; }
        public string sturzort_bem { get; set; }
        public string sturzart_st { get; set; }
        public string sturzart_bem { get; set; }
        public string sturzursache_st { get; set; }
        public string sturzursache_bem { get; set; }
        public string verletzart_st { get; set; }
        public string verletzart_bem { get; set; }
        public string arztbericht { get; set; }
        public string schuhwerk_st { get; set; }
        public string sturzbeschreibung { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public string bettgitter { get; set; }
        public string rollen { get; set; }
        public string aenid { get; set; }
        public string verletzungsort { get; set; }
        public string verletzungsort_bem { get; set; }
        public string arztinfo { get; set; }
        public string massnahmen { get; set; }
        public string schuhwerk_bem { get; set; }
        public string schutzmassnahmen { get; set; }
        public string schutzmassnahmen_bem { get; set; }
        public string hilfsmittel { get; set; }
        public string hilfsmittel_bem { get; set; }
        public int hausarzt { get; set; }
        public int notfallarzt { get; set; }
        public string spitaleinweisung { get; set; }
        public int spital { get; set; }
        public string ang_informiert { get; set; }
        public string ang_informiert_bem { get; set; }
        public string zeugen { get; set; }
        public string zeugen_bem { get; set; }
    }

    /// <summary>
    /// code is the integer key. bezeichnung and codtr are text.
    /// </summary>
    public class Hilfsmittel
    {
        public int code { get; set; }
        public string bezeichnung { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// Every field except nr and patientnummer is a string, including the amounts einfuhr, ausfuhr
    /// and aktueller_bedarf. Whatever text arrives is kept as is. A JSON number under these keys is
    /// also accepted and stored as text.
    /// </summary>
    public class ImportExportData
    {
        public int nr { get; set; }
        public int patientnummer { get; set; }
        public string datum { get; set; }
        public string einfuhr { get; set; }
        public string ausfuhr { get; set; }
        public string einfuhrart { get; set; }
        public string ausfuhrart { get; set; }
        public string einfuhr_bem { get; set; }
        public string ausfuhr_bem { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public string aenid { get; set; }
        public string codtr { get; set; }
        public string aktueller_bedarf { get; set; }
    }

    /// <summary>
    /// This class is shared by both containers. The four time-of-day fields morgen, mittag, abend
    /// and nacht are strings, so values are kept as written with no numeric parsing. The start and
    /// stop dates are also plain text.
    /// </summary>
    public class Medikation
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
        public string fallnummer { get; set; }
        public string medikament { get; set; }
        public string beginn_datum { get; set; }
        public string beginn_visum { get; set; }
        public string stop_datum { get; set; }
        public string stop_visum { get; set; }
        public string morgen { get; set; }
        public string mittag { get; set; }
        public string abend { get; set; }
        public string nacht { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public string extension4 { get; set; }
        public string assessment { get; set; }
        public string pos { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// absender is a string, while empfaenger is an int that becomes 0 when absent. gelesen is
    /// text, not a bool.
    /// </summary>
    public class MessageData
    {
        public int id { get; set; }
        public string absender { get; set; }
        public int empfaenger { get; set; }
        public string betreff { get; set; }
        public string text { get; set; }
        public string datzeit { get; set; }
        public string gelesen { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// funktion is int?, so it stays null when absent. nummer is a plain int and becomes 0 instead.
    /// </summary>
    public class Personal
    {
        public string vorname { get; set; }
        public string nachname { get; set; }
        public int nummer { get; set; }
        public string barmanid { get; set; }
        public int? funktion { get; set; }
        public string nickname { get; set; }
        public string passwort { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// This class is shared by both containers. Apart from id and patientnummer every field is a
    /// string, dates included, so values pass through both payloads unchanged.
    /// </summary>
    public class Pflegeplanung
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
        public string fallnummer { get; set; }
        public string punkt { get; set; }
        public string datum { get; set; }
        public string kernproblem1 { get; set; }
        public string kernproblem2 { get; set; }
        public string kernziel { get; set; }
        public string leistungsplanung { get; set; }
        public string interventionsplanung1 { get; set; }
        public string interventionsplanung2 { get; set; }
        public string einsatztag { get; set; }
        public string einsatz_durch { get; set; }
        public string schlussevaluation { get; set; }
        public string idatum { get; set; }
        public string initialen { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public string extension4 { get; set; }
        public string kernziel_kurz { get; set; }
        public string zielerreichung { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// The patient key here is named pat_id, not patientnummer as in most other records, so it
    /// binds only to a JSON key of that name. id and idorig are separate integers, and both are 0
    /// when missing.
    /// </summary>
    public class Planung
    {
        public int pat_id { get; set; }
        public string datum { get; set; }
        public string zeit { get; set; }
        public int lcode { get; set; }
        public int durchgef { get; set; }
        public string flag1 { get; set; }
        public string flag2 { get; set; }
        public string flag3 { get; set; }
        public string extension { get; set; }
        public int id { get; set; }
        public int idorig { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// id is int? while rai_code and funktion are plain ints. A record without an id deserializes
    /// with null id, but a missing rai_code or funktion becomes 0.
    /// </summary>
    public class Raicode_Funktion
    {
        public int rai_code { get; set; }
        public int funktion { get; set; }
        public string codtr { get; set; }
        public int? id { get; set; }
    }

    /// <summary>
    /// planung_id and rai_id are plain integer fields read from keys of those names. anzahl and
    /// zeit are integers, and einheit is free text next to them.
    /// </summary>
    public class RaiServiceDetailCode
    {
        public int id { get; set; }
        public int planung_id { get; set; }
        public int rai_id { get; set; }
        public string wer { get; set; }
        public string training { get; set; }
        public int anzahl { get; set; }
        public string einheit { get; set; }
        public int zeit { get; set; }
        public string mqual { get; set; }
        public string klv { get; set; }
        public string bezeichnung { get; set; }
        public string begruendung { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// The code is held twice: as the integer code and as the string code_txt. Nothing here keeps
    /// the two consistent.
    /// </summary>
    public class Rai_Leistungscode
    {
        public int code { get; set; }
        public string gruppe { get; set; }
        public string bezeichnung { get; set; }
        public string code_txt { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// Like Raicode_Funktion, id is nullable while the other integer fields are not.
    /// </summary>
    public class Rai_Spitex_Leistungscode
    {
        public int rai_id { get; set; }
        public int tallevio_id { get; set; }
        public string codtr { get; set; }
        public int? id { get; set; }
    }

    /// <summary>
    /// This is the entry type for most id-keyed lookup lists in Rootobject. An entry has only an
    /// integer id, a text label and codtr.
    /// </summary>
    public class SpinnerId
    {
        public int id { get; set; }
        public string bezeichnung { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// This is the same as SpinnerId plus an integer nr. Both id and nr become 0 when their keys
    /// are missing.
    /// </summary>
    public class SpinnerNr
    {
        public int id { get; set; }
        public int nr { get; set; }
        public string bezeichnung { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// id is the only integer field. funktion and kk_posnr are text.
    /// </summary>
    public class StandardFunktion
    {
        public int id { get; set; }
        public string funktion { get; set; }
        public string kk_posnr { get; set; }
        public string codtr { get; set; }
    }

    /// <summary>
    /// sort and preis are strings. Sorting on sort compares text, so "10" comes before "9", and
    /// preis is never parsed as a number here.
    /// </summary>
    public class StandardLeistung
    {
        public int nr { get; set; }
        public string kk_posnr { get; set; }
        public string leistung { get; set; }
        public string grundlage { get; set; }
        public string codtr { get; set; }
        public string sort { get; set; }
        public string material_einheit { get; set; }
        public string preis { get; set; }
    }

    /// <summary>
    /// This class is shared by both containers. testdte and all test-result fields are strings.
    /// fachpersonid and mitarbeiterid are plain ints and read as 0 when absent.
    /// </summary>
    public class UrinTest
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
        public string testdte { get; set; }
        public int fachpersonid { get; set; }
        public int mitarbeiterid { get; set; }
        public string lc { get; set; }
        public string nitrit { get; set; }
        public string ph { get; set; }
        public string eiweiss { get; set; }
        public string glucose { get; set; }
        public string keton { get; set; }
        public string urobilinogen { get; set; }
        public string bilirubin { get; set; }
        public string blut { get; set; }
        public string haemoglobin { get; set; }
        public string bemerkung { get; set; }
        public string loeschbemerk { get; set; }
        public string extension1 { get; set; }
        public string extension2 { get; set; }
        public string extension3 { get; set; }
        public string aenid { get; set; }
        public string codtr { get; set; }
    }
}
