/*
 * Internal contract; its two overloads differ only in whether codeTrans is a string or an int.
 */
using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Infrastructure.Interfaces
{
    interface IBaseItemWithSyncDate
    {  
        void SetEntryHasBeenRead(BaseItemWithSyncDate oldValue, bool isInitialSync, string codeTrans);
        void SetEntryHasBeenRead(BaseItemWithSyncDate oldValue, bool isInitialSync, int codeTrans);
    }
}
