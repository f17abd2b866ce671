/*
 * Deletes rows by a single-column primary key in batches. Push collects each item's key, and once
 * the batch size is reached, Flush runs one delete with an IN list of that many parameters. A
 * partial last batch is written only when Flush is called, as PushAll does.
 */
using Prinonor.Common.Sqlite.Database;
using SQLite;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Prinonor.Common.Threading;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
    public class SqlStreamedDelete<T> : IStreamedSqlOperation<T>
    {
        private readonly StringBuilder _builder = new StringBuilder();
        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly TableMapping _mapping;
        private readonly int _batchSize;
        private readonly string _deleteQuery;
        private readonly List<object> _items;

        /// <summary>
        /// A non-null primary key is required. batchSize caps how many keys, and so how many
        /// parameters, one statement binds.
        /// </summary>
        public SqlStreamedDelete(SQLiteAsyncConnectionExt connection, int batchSize = 999)
        {
            _connection = connection.NotNull();
            _mapping = connection.GetMapping<T>();
            SimpleContracts.RequiresNotNull(_mapping.PK, "Primary Key");
            _batchSize = batchSize;
            _deleteQuery = BuildDeleteQuery(_mapping);
            _items = new List<object>(batchSize);
        }

        private static string BuildDeleteQuery(TableMapping mapping)
        {
            return $"delete from {mapping.TableName} where {mapping.PK.Name} in (";
        }

        public Task Push(T item)
        {
            _items.Add(_mapping.PK.GetValue(item));
            if (_items.Count < _batchSize) return TaskCompat.CompletedTask;
            return Flush();
        }

        public async Task Flush()
        {
            var itemCount = _items.Count;
            if (itemCount == 0) return;
            _builder.Length = 0;
            // For 3 keys this yields ?,?,?) once the trailing comma is dropped, completing delete
            // from <table> where <pk> in (?,?,?).
            _builder.Insert(0, "?,", itemCount);
            _builder.Length--;
            _builder.Append(')');
            await _connection.ExecuteAsync(_deleteQuery + _builder, _items.ToArray());
            // Reached only after a successful execute, so a failed delete keeps the keys buffered
            // for the next Flush.
            _items.Clear();
        }
    }
}
