// Stand-in for the SQLiteNetExtensions package (synchronous write extensions), written from its callers in this repository.
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Updates the row of <paramref name="element"/> and writes its related objects, storing the keys
        /// that link them. Runs in a transaction.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection connection, object element)
        {
            ArgumentNullException.ThrowIfNull(element);
            connection.RunInTransaction(() =>
                RelationshipEngine.WriteWithChildren(connection, element, WriteMode.Update, false, NewVisitedSet()));
        }

        internal static HashSet<object> NewVisitedSet() => new(ReferenceEqualityComparer.Instance);
    }
}
