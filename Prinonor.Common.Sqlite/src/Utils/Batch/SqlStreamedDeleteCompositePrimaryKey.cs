/*
 * Deletes rows of a table with a multi-column primary key in batches. Each row is matched by all
 * its key columns joined with and, and the rows are joined with or. Push appends every key value
 * of an item in column order and flushes once the row count reaches the batch size. Flush builds
 * and runs one delete for the buffered rows.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Threading;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
    public class SqlStreamedDeleteCompositePrimaryKey<T> : IStreamedSqlOperation<T>
    {
        private readonly StringBuilder _builder = new StringBuilder();
        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly int _batchSize;
        private readonly TableMapping _mapping;
        private readonly List<TableMapping.Column> _primaryKeys;
        private readonly string _deleteQuery;
        private readonly List<object> _parameter;
        private int _itemCount;

        public SqlStreamedDeleteCompositePrimaryKey(SQLiteAsyncConnectionExt connection, int maxParameterCount = 999)
        {
            _connection = connection.NotNull();
            _mapping = connection.GetMapping<T>();
            _primaryKeys = _mapping.Columns.Where(c => c.IsPK).ToList();
            SimpleContracts.Requires(_primaryKeys.Count > 1, "Need multiple Primary Keys!");
            // Rows per batch keep the total parameter count within maxParameterCount; for example,
            // 999 divided by 2 key columns gives 499 rows and 998 parameters. At least one row per
            // batch is allowed even if a key has more columns than the limit.
            _batchSize = Math.Max(maxParameterCount / _primaryKeys.Count, 1);
            _deleteQuery = BuildDeleteQuery(_mapping);
            _parameter = new List<object>(_batchSize * _primaryKeys.Count);
        }

        private static string BuildDeleteQuery(TableMapping mapping)
        {
            return $"delete from {mapping.TableName} where ";
        }

        public Task Push(T item)
        {
            _parameter.AddRange(_primaryKeys.Select(c => c.GetValue(item)));
            ++_itemCount;
            if (_itemCount < _batchSize) return TaskCompat.CompletedTask;
            return Flush();
        }

        public async Task Flush()
        {
            if (_itemCount == 0) return;
            _builder.Length = 0;
            _builder.Append('(');
            foreach (var t in _primaryKeys)
            {
                _builder.Append(t.Name).Append("=? and ");
            }
            // Drops the trailing five-character " and ", so two keys A and B give (A=? and B=?)or
            // as the per-row pattern.
            _builder.Length -= 5;
            _builder.Append(")or");
            var itemString = _builder.ToString();
            _builder.Length = 0;
            _builder.Insert(0, itemString, _itemCount);
            // Repeats the pattern once per row and drops the final or. For example, two rows give
            // (A=? and B=?)or(A=? and B=?), whose placeholders line up with the values Push
            // appended.
            _builder.Length -= 2;
            await _connection.ExecuteAsync(_deleteQuery + _builder, _parameter.ToArray()).AnyContext();
            _parameter.Clear();
            _itemCount = 0;
        }
    }

}
