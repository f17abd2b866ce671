using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A fluid intake and output entry (ein_ausfuhr).
/// </summary>
public class ImportExport : BaseItem
{
    public int PatientId { get; set; }

    public int StaffId { get; set; }

    public DateTime Date { get; set; }

    public DateTime CurrentDate { get; set; }

    public DateTime StaffDate { get; set; }

    /// <summary>
    /// The intake.
    /// </summary>
    public double Import { get; set; }

    /// <summary>
    /// The output.
    /// </summary>
    public double Export { get; set; }

    public double CurrentNeeds { get; set; }

    public string ImportType { get; set; }

    public string ExportType { get; set; }

    public string ImportComment { get; set; }

    public string ExportComment { get; set; }

    public string Ext1 { get; set; }

    public string Ext2 { get; set; }

    public string Ext3 { get; set; }

    public string Initials { get; set; }

    public bool IsNew { get; set; }

    /// <summary>
    /// Intake minus output; negative when more went out than in.
    /// </summary>
    [Ignore]
    public double Bilanz => Import - Export;

    [Ignore]
    public string DateToString => Date.ToString("dd.MM.yyyy HH:mm");
}
