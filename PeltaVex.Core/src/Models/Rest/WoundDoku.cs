/*
 * Flat transfer record for one wound documentation entry, holding values as they stand with no
 * validation or conversion. Most fields are strings. Only id, patientnummer, wundnr, lokalisation
 * and entstehungsort are ints, and these are zero when unset.
 */
using PeltaVex.Core.Database;

namespace PeltaVex.Core.Models.Rest
{
    public class WoundDoku
    {
        public int id { get; set; }
        public int patientnummer { get; set; }
        /// <summary>
        /// The _dte fields are strings, so no date parsing, and no ordering of gueltvon_dte against
        /// gueltbis_dte, happens here.
        /// </summary>
        public string wunddok_dte { get; set; }
        public string gueltvon_dte { get; set; }
        public string gueltbis_dte { get; set; }
        public string verheilt_dte { get; set; }
        public string verheilt_kuerzel { get; set; }
        public int wundnr { get; set; }
        public int lokalisation { get; set; }
        public string klassif_st { get; set; }
        public string wutyp_st { get; set; }
        public string flaeche { get; set; }
        public string flaecheinh_st { get; set; }

        public string tiefe { get; set; }
        public string tiefeinh_st { get; set; }

        /// <summary>
        /// These flags are strings, not bool, and this class does not fix which values they may
        /// take.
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
        /// The position coordinates are strings as well, so any numeric use needs parsing by the
        /// caller.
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

        /// <summary>
        /// A string here, while VitalValuesRest declares aenid as an int. Code that handles both
        /// records must convert before treating them alike.
        /// </summary>
        public string aenid { get; set; }
        public string codtr { get; set; }

        public string wundart { get; set; }
        public string stadium { get; set; }
        public string schmerz { get; set; }
        public string exudat { get; set; }
        public string wundrand { get; set; }

        /// <summary>
        /// An int, like lokalisation, with its remark held separately in entstehungsort_bem.
        /// </summary>
        public int entstehungsort { get; set; }
        public string entstehungsort_bem { get; set; }
        public string arztinfo { get; set; }

        /// <summary>
        /// A separate string from aenid, and both are null until set.
        /// </summary>
        public string aenid_stopp { get; set; }

        public string duration { get; set; }
        public string recurrence { get; set; }
        public string pain_scale { get; set; }
        public string pain_value { get; set; }
        public string pocket_fistula { get; set; }
        public string woundbedComment { get; set; }
        public string exsudate_quantity { get; set; }
        public string edge_protection { get; set; }
        /// <summary>
        /// The numbered extension slots go from extension3 straight to extension5; there is no
        /// extension4 property.
        /// </summary>
        public string extension5 { get; set; }
        public string extension6 { get; set; }
        public string extension7 { get; set; }
        public string extension8 { get; set; }
        public string extension9 { get; set; }
        public string wound_moistening { get; set; }
        public string bandage_change_interval { get; set; }



        /// <summary>
        /// Parameterless, so a serializer or an object initializer can create the record and fill
        /// its properties afterwards.
        /// </summary>
        public WoundDoku()
        {
        }
    }
}
