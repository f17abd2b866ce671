/*
 * Decides whether two Progress records are the same entry. A shared non-null ServerId matches at
 * once. Otherwise PatientId and Date must both be equal, and Ext4 is compared only when both
 * records have one.
 */
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Core.Comparers
{
    public class ProgressToRemoveComparer : IEqualityComparer<Progress>
    {
        public bool Equals(Progress x, Progress y)
        {
            if (x.ServerId != null && y.ServerId != null && x.ServerId == y.ServerId)
            {
                return true;
            }

            if (x.PatientId != y.PatientId)
            {
                return false;
            }
            
            if (!x.Date.Equals(y.Date))
            {
                return false;
            }

            // An Ext4 that is missing on either side does not block a match: with the same patient
            // and date, an empty Ext4 against "abc" returns true.
            if (!string.IsNullOrEmpty(x.Ext4) && !string.IsNullOrEmpty(y.Ext4))
            {
                return x.Ext4.Equals(y.Ext4, StringComparison.Ordinal);
            }

            return true;
        }

        public int GetHashCode(Progress progress)
        {
            if (progress == null)
            {
                return 0;
            }

            // Only PatientId and Date go into the hash, because every match outside the ServerId
            // shortcut needs both of them to be equal.
            var d = progress.Date.ToUniversalTime().GetHashCode();

            return progress.PatientId.GetHashCode() ^ d;
        }
    }
}
