/*
 * Internal contract for marking an entry as read against its previous synced version, with the
 * code given as either a string or an int.
 */
using MvvmCross.Plugin.Color;

using SQLite;
using SQLiteNetExtensions.Attributes;

namespace PeltaVex.Core.Models
{
    internal interface ICarePlanningWithSyncDate
    {
        void SetEntryHasBeenRead(CarePlanningItemWithSyncDate oldValue, bool isInitialSync, string codeTrans);

        void SetEntryHasBeenRead(CarePlanningItemWithSyncDate oldValue, bool isInitialSync, int codeTrans);
    }
}
