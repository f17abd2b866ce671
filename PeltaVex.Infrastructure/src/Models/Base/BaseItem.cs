/*
 * Serves as the base for stored records, adding an auto-incrementing SQLite primary key Id and a
 * nullable ServerId to the sync fields.
 */
using PeltaVex.Infrastructure.Interfaces;
using SQLite;

namespace PeltaVex.Infrastructure.Models.Base {
    public class BaseItem : BaseItemWithSyncDate, IBaseItem {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public int? ServerId { get; set; }
    }
}
