/*
 * Looks in sqlite_master for a table named exactly like the given type's short CLR name, which is
 * passed as a bound parameter.
 */
using System;
using SQLite;

namespace PeltaVex.Core.Extensions
{
    public static class SQLiteConnectionExtensions
    {
        public static bool TableAlreadyExists(this SQLiteConnection connection, Type tableType)
        {
            try
            {
                var query = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name = ?";
                var size = connection.CreateCommand(query, tableType.Name).ExecuteScalar<int>();
                return size > 0;
            }
            catch (Exception)
            {
            }
            // Every exception ends up here, so false means either that no such table exists or
            // that the query failed.
            return false;
        }
    }
}
