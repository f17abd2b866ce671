/*
 * Same base as DatabaseAware, but backed by IDatabaseConnectionService, and the connection
 * properties go through the service on each access. With DatabaseConnectionService, MainConnection
 * stays null until SetupConnection has run for the MAIN label, so reading
 * SynchronousMainConnection before then throws.
 */
using Prinonor.Common.Sqlite.Database;
using SQLite;
using System;

namespace Prinonor.Common.Sqlite.Services
{
    [Obsolete("Use DatabaseAware instead")]
    public abstract class DatabaseAwareService
    {
        public IDatabaseConnectionService ConnectionService { get; private set; }
        public SQLiteNetExtensionsAsync.SQLiteAsyncConnection MainConnection => ConnectionService.MainConnection;
        public SQLiteConnection SynchronousMainConnection => ConnectionService.MainConnection.SynchronousConnection;

        public DatabaseAwareService(IDatabaseConnectionService connectionService)
        {
            SimpleContracts.RequiresNotNull(connectionService, nameof(connectionService));
            ConnectionService = connectionService;
        }
    }
}
