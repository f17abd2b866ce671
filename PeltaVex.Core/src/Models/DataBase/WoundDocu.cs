using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A wound documentation entry (wunddoku). The columns carry the full server record; the server
/// field each one takes is named in its comment. Pick-list values are stored as their designation
/// text, yes/no flags as "1"/"0" or 1/0 as noted.
/// </summary>
public class WoundDocu : BaseItem
{
    /// <summary>
    /// patientnummer.
    /// </summary>
    public int PatientId { get; set; }

    /// <summary>
    /// wunddok_dte: the documentation date.
    /// </summary>
    public DateTime Date { get; set; }

    /// <summary>
    /// gueltvon_dte.
    /// </summary>
    public DateTime DateFrom { get; set; }

    /// <summary>
    /// gueltbis_dte.
    /// </summary>
    public DateTime DateTo { get; set; }

    /// <summary>
    /// verheilt_dte; DateTime.MinValue while the wound is not healed.
    /// </summary>
    public DateTime WoundHealDate { get; set; }

    /// <summary>
    /// verheilt_kuerzel: initials of whoever recorded the healing.
    /// </summary>
    public string HealedInitials { get; set; }

    /// <summary>
    /// The healing status designation chosen in the app.
    /// </summary>
    public string WoundHealing { get; set; }

    /// <summary>
    /// wundnr.
    /// </summary>
    public int WoundNr { get; set; }

    /// <summary>
    /// lokalisation: id of the wdoku_lokalisation pick-list entry.
    /// </summary>
    public int Localisation { get; set; }

    /// <summary>
    /// klassif_st.
    /// </summary>
    public string WoundClassification { get; set; }

    /// <summary>
    /// wutyp_st: 0 = acute, otherwise chronic.
    /// </summary>
    public int WoundType { get; set; }

    /// <summary>
    /// flaeche; the unit is in AreaUnit.
    /// </summary>
    public string Area { get; set; }

    /// <summary>
    /// flaecheinh_st.
    /// </summary>
    public string AreaUnit { get; set; }

    /// <summary>
    /// tiefe; the unit is in DepthUnit.
    /// </summary>
    public string Depth { get; set; }

    /// <summary>
    /// tiefeinh_st.
    /// </summary>
    public string DepthUnit { get; set; }

    /// <summary>
    /// is_tasche: "1" or "0".
    /// </summary>
    public string IsTasche { get; set; }

    /// <summary>
    /// is_unterminierung: "1" or "0".
    /// </summary>
    public string IsUnterminierung { get; set; }

    /// <summary>
    /// nekrose_st.
    /// </summary>
    public string NekroseSt { get; set; }

    /// <summary>
    /// infektionsz_st: 1 or 0.
    /// </summary>
    public int Infection { get; set; }

    /// <summary>
    /// exsudation_st.
    /// </summary>
    public string Exsudation { get; set; }

    /// <summary>
    /// granulation_st.
    /// </summary>
    public string GranulationSt { get; set; }

    /// <summary>
    /// epithelbild_st.
    /// </summary>
    public string EpithelSt { get; set; }

    /// <summary>
    /// wundgeruch_st.
    /// </summary>
    public string WoundOdor { get; set; }

    /// <summary>
    /// wundgeruch_bemerk.
    /// </summary>
    public string WoundOdorComment { get; set; }

    /// <summary>
    /// wundumgeb_st.
    /// </summary>
    public string Periwound { get; set; }

    /// <summary>
    /// wundpflege.
    /// </summary>
    public string WoundCare { get; set; }

    /// <summary>
    /// wundpos_x: horizontal position of the wound on the body picture.
    /// </summary>
    public double WoundPosX { get; set; }

    /// <summary>
    /// wundpos_y.
    /// </summary>
    public double WoundPosY { get; set; }

    /// <summary>
    /// loeschbemerk.
    /// </summary>
    public string DeletionComment { get; set; }

    /// <summary>
    /// wundreinigung_st.
    /// </summary>
    public string WoundCleaning { get; set; }

    /// <summary>
    /// wundumgebung_h_st.
    /// </summary>
    public string SkinProtection { get; set; }

    /// <summary>
    /// wundfueller_st.
    /// </summary>
    public string WoundFiller { get; set; }

    /// <summary>
    /// wundflaeche_bef_st.
    /// </summary>
    public string WoundArea { get; set; }

    /// <summary>
    /// wundabdeckung_st.
    /// </summary>
    public string WoundDressing { get; set; }

    /// <summary>
    /// verbandfixierung_st.
    /// </summary>
    public string Bandage { get; set; }

    /// <summary>
    /// vacuum_st.
    /// </summary>
    public string Vacuum { get; set; }

    /// <summary>
    /// ernaehrung_st.
    /// </summary>
    public string NutritionalCounseling { get; set; }

    /// <summary>
    /// sonstiges.
    /// </summary>
    public string Others { get; set; }

    /// <summary>
    /// aenid: the staff member who last changed the entry.
    /// </summary>
    public int StaffId { get; set; }

    /// <summary>
    /// aenid_stopp.
    /// </summary>
    public string StopStaffId { get; set; }

    public string Initials { get; set; }

    /// <summary>
    /// wundart.
    /// </summary>
    public string WoundArt { get; set; }

    /// <summary>
    /// stadium.
    /// </summary>
    public string WoundStadium { get; set; }

    /// <summary>
    /// schmerz: 1 or 0.
    /// </summary>
    public int Pain { get; set; }

    /// <summary>
    /// exudat.
    /// </summary>
    public string Exsudat { get; set; }

    /// <summary>
    /// wundrand.
    /// </summary>
    public string WoundEdge { get; set; }

    /// <summary>
    /// entstehungsort: id of the wdoku_entstehungsort pick-list entry.
    /// </summary>
    public int Origin { get; set; }

    /// <summary>
    /// entstehungsort_bem.
    /// </summary>
    public string OriginComment { get; set; }

    /// <summary>
    /// arztinfo.
    /// </summary>
    public string DoctorInfo { get; set; }

    /// <summary>
    /// duration.
    /// </summary>
    public string Duration { get; set; }

    /// <summary>
    /// recurrence: "1" or "0".
    /// </summary>
    public string Recurrence { get; set; }

    /// <summary>
    /// pain_scale.
    /// </summary>
    public string PainScale { get; set; }

    /// <summary>
    /// pain_value.
    /// </summary>
    public string PainValue { get; set; }

    /// <summary>
    /// pocket_fistula.
    /// </summary>
    public string PocketFistula { get; set; }

    /// <summary>
    /// woundbedComment.
    /// </summary>
    public string WoundbedComment { get; set; }

    /// <summary>
    /// exsudate_quantity.
    /// </summary>
    public string ExsudateQuantity { get; set; }

    /// <summary>
    /// edge_protection.
    /// </summary>
    public string EdgeProtection { get; set; }

    /// <summary>
    /// wound_moistening.
    /// </summary>
    public string WoundMoistening { get; set; }

    /// <summary>
    /// bandage_change_interval.
    /// </summary>
    public string BandageChangeInterval { get; set; }

    /// <summary>
    /// extension1 to extension4.
    /// </summary>
    public string Ext1 { get; set; }

    public string Ext2 { get; set; }

    public string Ext3 { get; set; }

    public string Ext4 { get; set; }

    /// <summary>
    /// extension5: the wound edge comment.
    /// </summary>
    public string Extension5 { get; set; }

    /// <summary>
    /// extension6 to extension9.
    /// </summary>
    public string Extension6 { get; set; }

    public string Extension7 { get; set; }

    public string Extension8 { get; set; }

    public string Extension9 { get; set; }

    /// <summary>
    /// The entry date of the record in the app.
    /// </summary>
    public DateTime CurrentDate { get; set; }

    public DateTime StaffDate { get; set; }

    /// <summary>
    /// codtr: the server transfer code of the record.
    /// </summary>
    public int CodeTrans { get; set; }

    public bool IsNew { get; set; }

    public bool IsChanged { get; set; }

    /// <summary>
    /// Number of attachments of the wound's progress notes; set for display.
    /// </summary>
    [Ignore]
    public int ImageCount { get; set; }

    /// <summary>
    /// The localised wound type (acute or chronic); set for display.
    /// </summary>
    [Ignore]
    public string SelectedWoundType { get; set; }

    /// <summary>
    /// The designation of the Localisation pick-list entry; set for display.
    /// </summary>
    [Ignore]
    public string LocalisationDesignation { get; set; }

    /// <summary>
    /// Whether the wound has more than one entry; set for display in the list of wounds.
    /// </summary>
    [Ignore]
    public bool HasHistory { get; set; }

    [Ignore]
    public string DateToString => Date.ToString("dd.MM.yyyy HH:mm");
}
