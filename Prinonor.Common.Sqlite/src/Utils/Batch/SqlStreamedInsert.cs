/*
 * Inserts rows in batches as one multi-row insert or insert-or-replace statement. The constructor
 * fixes the column list from the table mapping and works out how many rows fit under the parameter
 * limit. Push queues each item's column values and flushes when that many rows are waiting. Flush
 * writes one values tuple per queued row.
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
    public class SqlStreamedInsert<T> : IStreamedSqlOperation<T>
    {
        private readonly StringBuilder _builder = new StringBuilder();
        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly TableMapping _mapping;
        private readonly TableMapping.Column[] _columns;
        private readonly int _itemsPerBatch;
        private readonly int _parameterPerItem;
        private readonly List<object> _parameter;
        private readonly string _insertQuery;
        private int _itemCount;

        public SqlStreamedInsert(SQLiteAsyncConnectionExt connection, InsertType insertType, int maxParameterCount = 999) : this(connection, insertType, typeof(T), maxParameterCount)
        { }

        /// <summary>
        /// Takes the table type separately, so the mapping can differ from T; item values are still
        /// read through the mapping's columns.
        /// </summary>
        public SqlStreamedInsert(SQLiteAsyncConnectionExt connection, InsertType insertType, Type tableType, int maxParameterCount = 999)
        {
            _connection = connection.NotNull();
            _mapping = connection.GetMapping(tableType);
            // Any insert type other than Insert uses the mapping's insert-or-replace column set,
            // matching the statement that BuildInsertQuery chooses.
            _columns = insertType == InsertType.Insert ? _mapping.InsertColumns : _mapping.InsertOrReplaceColumns;
            int parameterPerItem = _columns.Length;
            SimpleContracts.Requires(parameterPerItem > 0, $"Type {tableType.Name} has no colums to insert!");
            // For example, 4 columns give 999 / 4 = 249 rows per statement, using 996 parameters.
            // A type with more columns than the limit still gets one row per batch.
            _itemsPerBatch = Math.Max(maxParameterCount / parameterPerItem, 1);
            _parameterPerItem = parameterPerItem;
            _parameter = new List<object>(_itemsPerBatch * parameterPerItem);
            _insertQuery = BuildInsertQuery(_mapping, _columns, insertType);
        }

        private static string BuildInsertQuery(TableMapping mapping, TableMapping.Column[] columns, InsertType insertType)
        {
            string columnString = string.Join(",", columns.Select(c => c.Name));
            return $"{(insertType == InsertType.Insert ? "insert" : "insert or replace")} into {mapping.TableName}({columnString}) values";
        }

        public Task Push(T item)
        {
            _itemCount++;
            _parameter.AddRange(_columns.Select(c => c.GetValue(item)));
            return _itemCount < _itemsPerBatch ? TaskCompat.CompletedTask : Flush();
        }

        public async Task Flush()
        {
            if (_itemCount == 0) return;
            _builder.Length = 0;
            _builder.Append('(');
            // Builds one tuple: an opening parenthesis, then ?, per column, minus the last comma,
            // then ),; four columns give (?,?,?,?),.
            _builder.Insert(1, "?,", _parameterPerItem);
            _builder.Length -= 1;
            _builder.Append("),");
            var itemString = _builder.ToString();
            _builder.Length = 0;
            // Repeats the tuple once per queued row and drops the final comma, so two rows of two
            // columns give values(?,?),(?,?).
            _builder.Insert(0, itemString, _itemCount);
            _builder.Length -= 1;
            await _connection.ExecuteAsync(_insertQuery + _builder, _parameter.ToArray()).AnyContext();
            _parameter.Clear();
            // The count and parameters reset only after a successful execute, so a failure keeps
            // the rows queued.
            _itemCount = 0;
        }
    }
}
