using PeltaVex.Infrastructure.Models.Base;
using SQLiteNetExtensions.Attributes;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A file attached to a progress note, with its bytes.
/// </summary>
public class ImageDocument : BaseItem
{
    [ForeignKey(typeof(Progress))]
    public int ProgressId { get; set; }

    public int PatientId { get; set; }

    public string Name { get; set; }

    public string Path { get; set; }

    public byte[] ImageBytes { get; set; }

    public DateTime Date { get; set; }

    public bool IsNew { get; set; }

    [ForeignKey(typeof(ProgressPicture))]
    public int ProgressPictureId { get; set; }

    /// <summary>
    /// The uploaded picture record of this file, linked through ProgressPictureId.
    /// </summary>
    [ManyToOne]
    public ProgressPicture ProgressPicture { get; set; }

    /// <summary>
    /// The local path of the file: Path, or the path of its picture record when Path is empty.
    /// </summary>
    public string GetPath() => !string.IsNullOrEmpty(Path) ? Path : ProgressPicture?.Path;
}
