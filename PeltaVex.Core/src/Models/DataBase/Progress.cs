using PeltaVex.Infrastructure.Models.Base;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A progress note (verlauf) with its attached images.
/// </summary>
public class Progress : BaseItem
{
    public int PatientId { get; set; }

    public DateTime Date { get; set; }

    public string Text1 { get; set; }

    public string Initials { get; set; }

    public int StaffId { get; set; }

    /// <summary>
    /// The number of the wound the note belongs to, as text; empty for other notes.
    /// </summary>
    public string Point { get; set; }

    /// <summary>
    /// The catchphrase id (Catchphrase.Id or its ServerId).
    /// </summary>
    public int Ext1 { get; set; }

    public string Ext4 { get; set; }

    public bool IsNew { get; set; }

    /// <summary>
    /// Edited on the device since the last upload (the report page opened from the list).
    /// </summary>
    public bool IsChanged { get; set; }

    /// <summary>
    /// The catchphrase designation. It is a column so that the list query can fill it through the
    /// alias "Catchphrase.Designation AS 'Catchphrase'".
    /// </summary>
    public string Catchphrase { get; set; }

    /// <summary>
    /// The catchphrase colour, filled by the list query from Catchphrase.Ext2 the same way.
    /// </summary>
    public string CpColor { get; set; }

    /// <summary>
    /// Linked through ImageDocument.ProgressId.
    /// </summary>
    [OneToMany(CascadeOperations = CascadeOperation.All)]
    public List<ImageDocument> Images { get; set; } = new List<ImageDocument>();

    /// <summary>
    /// Local images plus server pictures not yet downloaded; set by the data provider.
    /// </summary>
    [Ignore]
    public int ImageCount { get; set; }

    [Ignore]
    public string DateToString => Date.ToString("dd.MM.yyyy HH:mm");

    /// <summary>
    /// Point as a number, or 0 when the note belongs to no wound.
    /// </summary>
    [Ignore]
    public int WoundNumber => int.TryParse(Point, out var woundNumber) ? woundNumber : 0;
}
