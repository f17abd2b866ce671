/*
 * Holds one wunddoku entry for RootObjectExport as a flat record about a single wound. All dates,
 * including wunddok_dte and the gueltvon_dte to gueltbis_dte pair, are strings, so the type does
 * no parsing or range checking. Most categorical fields end in _st and are strings. Only wundnr,
 * lokalisation and entstehungsort are int, and flaeche and tiefe are decimal.
 */
using PeltaVex.Core.Models.Api.Import.Base;

namespace PeltaVex.Core.Models.Api.Export;

    public class WoundDokuExport : BaseServerDataIdItem
    {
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
        /// flaeche and tiefe are decimal and cannot be null, so an unset value holds 0 and cannot
        /// be told apart from a recorded 0.
        /// </summary>
        public decimal flaeche { get; set; }
        public string flaecheinh_st { get; set; }
        public decimal tiefe { get; set; }
        public string tiefeinh_st { get; set; }
        /// <summary>
        /// is_tasche and is_unterminierung are strings rather than bool, so any text is passed
        /// through unchecked.
        /// </summary>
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
        /// wundpos_x and wundpos_y are strings, not numbers, so the positions travel as text.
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
        /// <summary>
        /// aenid and aenid_stopp are strings here, unlike the int aenid in Biography and
        /// VitalValuesExport.
        /// </summary>
        public string aenid { get; set; }
        public string wundart { get; set; }
        public string stadium { get; set; }
        public string schmerz { get; set; }
        public string exudat { get; set; }
        public string wundrand { get; set; }
        /// <summary>
        /// entstehungsort is an int, and its free-text counterpart is entstehungsort_bem.
        /// </summary>
        public int entstehungsort	 { get; set; }
        public string entstehungsort_bem { get; set; }
        public string arztinfo { get; set; }
        public string aenid_stopp { get; set; }
        /// <summary>
        /// The fields from duration onward use English names, but like the rest they are plain
        /// strings with no validation.
        /// </summary>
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
