/*
 * Contract for stored items that are identified by one settable integer Id.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace PeltaVex.Core.Models
{
    public interface IBaseItem
    {
        int Id { get; set; }
    }
}
