/*
 * Base class that gives derived services the main connection of an IDatabaseProvider in async and
 * synchronous form; both properties read through the provider on every access instead of caching a
 * connection.
 */
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Services
{
    public abstract class DatabaseAware
    {
        public IDatabaseProvider ConnectionProvider { get; private set; }
        public SQLiteNetExtensionsAsync.SQLiteAsyncConnection MainConnection => ConnectionProvider.MainConnection;
        public SQLiteConnection SynchronousMainConnection => ConnectionProvider.MainConnection.SynchronousConnection;

        public DatabaseAware(IDatabaseProvider connectionProvider)
        {
            SimpleContracts.RequiresNotNull(connectionProvider, nameof(connectionProvider));
            ConnectionProvider = connectionProvider;
        }
    }
}
