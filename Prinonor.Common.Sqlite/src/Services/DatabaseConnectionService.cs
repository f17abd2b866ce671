/*
 * Keeps one SQLite connection per label in a dictionary guarded by a single lock, with a null
 * label standing for MAIN. SetupConnection opens a connection to the database file that the
 * configuration names for the label. ApplySchema then runs a schema manager's update or recreation
 * and remembers that manager for the label. CloseConnection closes the connection and drops the
 * entry. Lookups return null for labels that were never set up or have been closed.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Sqlite.Configurations;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Prinonor.Common.IO;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;

namespace Prinonor.Common.Sqlite.Services
{
    public class DatabaseConnectionService : IDatabaseConnectionService
    {
        /// <summary>
        /// When true, ApplySchema calls Recreate instead of Update; the flag is read at the moment
        /// ApplySchema runs.
        /// </summary>
        public bool ForceSchemaRecreation { get; set; } = false;
        public const string MAIN_CONNECTION_LABEL = "MAIN";

        /// <summary>
        /// Pairs a connection with the schema manager last applied to it; Schema stays null until
        /// ApplySchema succeeds for that label.
        /// </summary>
        private class ConnectionEntry
        {
            public SQLiteAsyncConnectionExt Connection { get; private set; }
            public ISchemaManager Schema { get; set; }

            public ConnectionEntry(SQLiteAsyncConnectionExt connection)
            {
                Connection = connection;
            }
        }

        private readonly IDatabaseConfiguration _databaseConfiguration;
        private readonly IDictionary<string, ConnectionEntry> _connections = new Dictionary<string, ConnectionEntry>();
        /// <summary>
        /// Guards _connections. Some locked sections take this lock again through helper calls,
        /// which works because Monitor locks are reentrant for the same thread.
        /// </summary>
        private readonly object _connectionsLock = new object();

        public DatabaseConnectionService(IDatabaseConfiguration databaseConfiguration)
        {
            SimpleContracts.RequiresNotNull(databaseConfiguration, nameof(databaseConfiguration));
            _databaseConfiguration = databaseConfiguration;
        }

        public SQLiteAsyncConnectionExt MainConnection => GetConnectionByLabel(MAIN_CONNECTION_LABEL);

        public SQLiteAsyncConnectionExt GetConnectionByLabel(string connectionLabel)
        {
            return GetConnectionEntryByLabel(connectionLabel)?.Connection;
        }

        public ISchemaManager GetSchemaManager(string connectionLabel = null)
        {
            return GetConnectionEntryByLabel(connectionLabel)?.Schema;
        }

        private ConnectionEntry GetConnectionEntryByLabel(string connectionLabel)
        {
            connectionLabel = ResolveConnectionLabel(connectionLabel);
            lock(_connectionsLock)
            {
                _connections.TryGetValue(connectionLabel, out ConnectionEntry result);
                return result;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public SQLiteAsyncConnectionExt SetupConnection(string connectionLabel = null)
        {
            connectionLabel = ResolveConnectionLabel(connectionLabel);
            // Joins the configured base path with the label's file name, and does so before the
            // lock is taken, so the configuration calls don't run while the lock is held.
            string connectionString = BuildConnectionString(connectionLabel);
            lock (_connectionsLock)
            {
                // A second setup for the same label throws instead of replacing the entry, so the
                // earlier connection is never left open without a dictionary entry.
                if(_connections.ContainsKey(connectionLabel))
                {
                    throw new InvalidOperationException($"A connection with label {connectionLabel} has already been setup");
                }
                var connection = new SQLiteAsyncConnectionExt(connectionString, true);
                var entry = new ConnectionEntry(connection);
                _connections[connectionLabel] = entry;
                return connection;
            }
        }

        public void CloseConnection(string connectionLabel = null)
        {
            connectionLabel = ResolveConnectionLabel(connectionLabel);
            lock (_connectionsLock)
            {
                // An unknown label throws InvalidOperationException and leaves the dictionary
                // unchanged; otherwise the connection is closed synchronously before its entry is
                // removed.
                var connection = GetConnectionByLabel(connectionLabel) ?? throw new InvalidOperationException($"There is no connection with label {connectionLabel}");
                connection.SynchronousConnection.Close();
                _connections.Remove(connectionLabel);
            }
        }

        private string BuildConnectionString(string connectionLabel)
        {
            return Path.Combine(_databaseConfiguration.DatabaseBasePath, _databaseConfiguration.DatabaseFilename(connectionLabel));
        }

        public async Task ApplySchema(ISchemaManager schema, string connectionLabel = null)
        {
            connectionLabel = ResolveConnectionLabel(connectionLabel);
            ConnectionEntry entry;
            lock(_connectionsLock)
            {
                entry = GetConnectionEntryByLabel(connectionLabel);
                if(entry == null)
                {
                    throw new InvalidOperationException($"There is no connection with label {connectionLabel}");
                }
            }
            // Runs outside the lock, because await is not allowed inside a lock statement. This
            // resolves to the one-argument overload, which overload resolution prefers. The
            // manager is recorded only after Update or Recreate finishes, so a failing schema
            // leaves the previous manager in place.
            await ApplySchema(schema);
            entry.Schema = schema;
        }

        private async Task ApplySchema(ISchemaManager schema)
        {
            if (ForceSchemaRecreation)
            {
                await schema.Recreate();
            }
            else
            {
                await schema.Update();
            }
        }

        /// <summary>
        /// Maps a null label to MAIN; any other value is used as given.
        /// </summary>
        private string ResolveConnectionLabel(string connectionLabel)
        {
            return connectionLabel ?? MAIN_CONNECTION_LABEL;
        }
    }
}
