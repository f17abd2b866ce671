using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A medication of a client (medikation). The doses per time of day are free text.
/// </summary>
public class Medication : BaseItem
{
    public int PatientId { get; set; }

    public string CaseId { get; set; }

    public string Drug { get; set; }

    public string Morning { get; set; }

    public string Noon { get; set; }

    public string Afternoon { get; set; }

    public string Night { get; set; }

    public string Ext1 { get; set; }

    public string Ext3 { get; set; }

    /// <summary>
    /// The compendium URL of the drug.
    /// </summary>
    public string Ext4 { get; set; }

    public DateTime BeginDate { get; set; }

    /// <summary>
    /// Null while the medication has no stop date.
    /// </summary>
    public DateTime? StopDate { get; set; }

    public bool Monday { get; set; }

    public bool Tuesday { get; set; }

    public bool Wednesday { get; set; }

    public bool Thursday { get; set; }

    public bool Friday { get; set; }

    public bool Saturday { get; set; }

    public bool Sunday { get; set; }

    public bool IsNew { get; set; }

    public bool IsChanged { get; set; }

    [Ignore]
    public int Medicationid => Id;

    /// <summary>
    /// UI state of the list row.
    /// </summary>
    [Ignore]
    public bool IsExpanded { get; set; }

    /// <summary>
    /// True when the medication begins after today.
    /// </summary>
    [Ignore]
    public bool IsInFuture => BeginDate.Date > DateTime.Today;
}
