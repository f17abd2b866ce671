/*
 * Holds a record's sync date and read flag, and recomputes that flag after a sync from the
 * previous record, the initial-sync state and a transfer code.
 */
using System;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Infrastructure.Models.Base {
    public class BaseItemWithSyncDate : IBaseItemWithSyncDate {
        public DateTime? SyncDate { get; set; }

        public bool EntryHasBeenRead { get; set; } = false;

        /// <summary>
        /// Any parse failure, including null or non-numeric text, is caught and ignored, so the
        /// flag is left exactly as it was.
        /// </summary>
        public void SetEntryHasBeenRead(BaseItemWithSyncDate oldValue, bool isInitialSync, string codeTrans) {
            try {
                var codeTransValue = int.Parse(codeTrans);
                SetEntryHasBeenRead(oldValue, isInitialSync, codeTransValue);
            } catch (Exception) { }
        }

        /// <summary>
        /// The order of the steps decides the result. For example, with an old record marked read,
        /// code 3 keeps the flag true, while code 1 sets it to false. On an initial sync, any code
        /// ends with true. With no old record and code 3, the current value is kept.
        /// </summary>
        public void SetEntryHasBeenRead(BaseItemWithSyncDate oldValue, bool isInitialSync, int codeTrans) {
            if (oldValue != null) {
                EntryHasBeenRead = oldValue.EntryHasBeenRead;
            }

            // Nach dem Aktualisieren müssen sie als neu markiert werden.
            const int processed = 3;
            if (codeTrans != processed) {
                EntryHasBeenRead = false;
            }

            // Beim initialen Sync müssen wir sie als gelesen markieren.
            if (isInitialSync) {
                EntryHasBeenRead = true;
            }
        }
    }
}
