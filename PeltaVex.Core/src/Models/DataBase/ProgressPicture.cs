using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A progress attachment as known to the server.
/// </summary>
public class ProgressPicture : BaseItem
{
    /// <summary>
    /// The ServerId of the progress note.
    /// </summary>
    public int ProgressId { get; set; }

    public string Name { get; set; }

    public string Path { get; set; }

    public DateTime LastModified { get; set; }

    /// <summary>
    /// The patient number.
    /// </summary>
    public int ClientId { get; set; }

    public bool IsDownloaded { get; set; }

    public bool IsNew { get; set; }
}
