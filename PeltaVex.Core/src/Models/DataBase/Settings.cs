using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// Server settings as a table. The app reads its settings through ISettingsService; the table is
/// kept for existing databases.
/// </summary>
public class Settings : BaseItem
{
    public int ApiVersion { get; set; }

    public int ApiRevision { get; set; }

    public string ServerUrl { get; set; }

    public DateTime? LastSyncDate { get; set; }

    public bool Initialized { get; set; }
}
