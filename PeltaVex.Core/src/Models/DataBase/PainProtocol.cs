using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A pain protocol (schmerzprot). Item1 to Item11 are pick-list ids of the assessment items.
/// </summary>
public class PainProtocol : BaseItem
{
    public int PatientId { get; set; }

    /// <summary>
    /// The day of the assessment; its time is in Time.
    /// </summary>
    public DateTime Date { get; set; }

    public DateTime Time { get; set; }

    public DateTime ErDate { get; set; }

    public DateTime StaffDate { get; set; }

    public int Item1 { get; set; }

    public int Item2 { get; set; }

    public int Item3 { get; set; }

    public int Item4 { get; set; }

    public int Item5 { get; set; }

    public int Item6 { get; set; }

    public int Item7 { get; set; }

    public int Item8 { get; set; }

    public int Item9 { get; set; }

    public int Item10 { get; set; }

    public int Item11 { get; set; }

    public string Verbal { get; set; }

    public string Medication { get; set; }

    /// <summary>
    /// The medication comment. The misspelt name is the column name.
    /// </summary>
    public string MadicationComment { get; set; }

    public string MedicationRes { get; set; }

    public string MedicationResComment { get; set; }

    public string Sideeffects { get; set; }

    public string MedicationText { get; set; }

    public string Ext1 { get; set; }

    public string Ext2 { get; set; }

    public string Ext3 { get; set; }

    public string Initials { get; set; }

    public int StaffId { get; set; }

    public bool IsNew { get; set; }

    /// <summary>
    /// The day from Date with the time of day from Time.
    /// </summary>
    [Ignore]
    public string DateToString => Date.Date.Add(Time.TimeOfDay).ToString("dd.MM.yyyy HH:mm");
}
