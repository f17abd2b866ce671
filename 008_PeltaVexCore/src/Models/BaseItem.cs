using SQLite;

namespace PeltaVex.Core.Models {
    /// <summary>
    /// Adds an auto-incremented SQLite primary key to the shared sync-date and read-flag state.
    /// </summary>
    public class BaseItem : CarePlanningItemWithSyncDate, IBaseItem {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
    }
}
