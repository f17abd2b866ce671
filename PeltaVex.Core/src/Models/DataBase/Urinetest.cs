using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A urine test strip result (comburtest). Each reading is the text of a pick-list entry.
/// </summary>
public class Urinetest : BaseItem
{
    public int PatientId { get; set; }

    /// <summary>
    /// Id of the expert pick-list entry.
    /// </summary>
    public int ExpertId { get; set; }

    public int StaffId { get; set; }

    /// <summary>
    /// When the test was taken.
    /// </summary>
    public DateTime Testdate { get; set; }

    /// <summary>
    /// When the result was entered.
    /// </summary>
    public DateTime Date { get; set; }

    public DateTime Staffdate { get; set; }

    public string Lc { get; set; }

    public string Nitrit { get; set; }

    public string Ph { get; set; }

    public string Protein { get; set; }

    public string Glucose { get; set; }

    public string Ketone { get; set; }

    public string Urobilinogen { get; set; }

    public string Bilirubin { get; set; }

    public string Blood { get; set; }

    public string Hemoglobin { get; set; }

    public string Designation { get; set; }

    public string Deletetoken { get; set; }

    public string Ext1 { get; set; }

    public string Ext2 { get; set; }

    public string Ext3 { get; set; }

    public string Initials { get; set; }

    public bool IsNew { get; set; }

    /// <summary>
    /// The time of the test.
    /// </summary>
    [Ignore]
    public string DateToString => Testdate.ToString("dd.MM.yyyy HH:mm");
}
