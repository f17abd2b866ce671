/*
 * SQLite-net helpers that check for a table, count its rows, and create a table whose primary key
 * may span several columns. The create path builds its own CREATE TABLE statement from the type's
 * mapping and then adds indices from index attributes. Missing tables and query errors are turned
 * into false or 0 rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace PeltaVex.Infrastructure.Extensions
{
	public static class SQLiteConnectionExtensions
	{
		/// <summary>
		/// Looks the type name up in sqlite_master, passed as a bound parameter. Any exception
		/// yields false, the same as a missing table.
		/// </summary>
		public static bool TableAlreadyExists(this SQLiteConnection connection, Type tableType)
		{
			try
			{
				var sql = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name = ?";
				return connection.CreateCommand(sql, tableType.Name).ExecuteScalar<int>() > 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The type name is quoted, with any embedded double quote doubled, e.g. a"b becomes
		/// "a""b". Any error, including a missing table, returns 0, the same as an empty table.
		/// </summary>
		public static int GetTableCount(this SQLiteConnection connection, Type tableType)
		{
			try
			{
				var sql = $"SELECT count(*) FROM \"{tableType.Name.Replace("\"", "\"\"")}\"";
				return connection.CreateCommand(sql).ExecuteScalar<int>();
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Generic form that forwards typeof(T) to the Type overload.
		/// </summary>
		public static void CreateCompositePrimaryKeyTable<T>(this SQLiteConnection connection, CreateFlags createFlags = CreateFlags.None)
		{
			CreateCompositePrimaryKeyTable(connection, typeof(T), createFlags);
		}

		/// <summary>
		/// Creates the table using the specified CreateFlags (which allows for composite primary keys).
		/// If the table already exists, only the indices are created.
		/// </summary>
		/// <param name="connection">The SQLite connection</param>
		/// <param name="targetType">Type to reflect to a database table.</param>
		/// <param name="createFlags">Options for how to create the table (e.g. CompositePrimaryKey).</param>
		public static void CreateCompositePrimaryKeyTable(this SQLiteConnection connection, Type targetType, CreateFlags createFlags = CreateFlags.None)
		{
			// The mapping follows createFlags, so CompositePrimaryKey lets several columns be
			// marked as key.
			var map = connection.GetMapping(targetType, createFlags);

			if (map.Columns.Length == 0)
				throw new Exception($"Cannot create a table without columns (does '{targetType.FullName}' have public properties?)");

			// No column info back means the table does not exist yet, so only then is it created.
			var existingCols = connection.GetTableInfo(map.TableName);

			if (existingCols.Count == 0)
			{
				// Create it
				var searchFlags = (createFlags & (CreateFlags.FullTextSearch3 | CreateFlags.FullTextSearch4)) != 0;
				var isFts3 = (createFlags & CreateFlags.FullTextSearch3) != 0;
				var isFts4 = (createFlags & CreateFlags.FullTextSearch4) != 0;

				var virtualModifier = searchFlags
					? "virtual "
					: string.Empty;

				var usingFts = isFts3
					? "using fts3 "
					: isFts4
						? "using fts4 "
						: string.Empty;

				// Each column declaration follows the connection's settings for storing DateTime
				// and TimeSpan as ticks.
				var columnDefs = map.Columns.Select(p => Orm.SqlDecl(p, connection.StoreDateTimeAsTicks, connection.StoreTimeSpanAsTicks));
				var query =
					"create " + virtualModifier + "table if not exists \"" + map.TableName + "\" " + usingFts + "(\n" +
					string.Join(",\n", columnDefs.ToArray());

				// Column-level "primary key" and "autoincrement" words are removed from the query
				// text, and one table-level key over every IsPK column is appended. For example,
				// key columns A and B give ",PRIMARY KEY(A,B))".
				var pk = $",PRIMARY KEY({string.Join(",", map.Columns.Where(c => c.IsPK).Select(c => c.Name).ToArray())})";
				query = query.Replace("primary key", "").Replace("autoincrement", "") + pk + ")";

				connection.Execute(query);
			}

			// Look for index attributes
			var indexes = new Dictionary<string, IndexInfo>();
			foreach (var mapColumn in map.Columns)
			{
				foreach (var indexedInfo in mapColumn.Indices)
				{
					// Without an explicit name, the index is called table_column, e.g. Person and
					// Name give Person_Name.
					var indexName = indexedInfo.Name ?? (map.TableName + "_" + mapColumn.Name);

					// Columns whose index attributes share a name are gathered into one index
					// entry.
					if (!indexes.TryGetValue(indexName, out var indexInfo))
					{
						indexInfo = new IndexInfo
						{
							IndexName = indexName,
							TableName = map.TableName,
							Unique = indexedInfo.Unique,
							Columns = new List<IndexedColumn>()
						};
						indexes.Add(indexName, indexInfo);
					}

					// An index is unique or not as a whole, so mixed Unique values across its
					// columns throw.
					if (indexInfo != null && indexedInfo.Unique != indexInfo.Unique)
						throw new Exception("All the columns in an index must have the same value for their Unique property");

					indexInfo?.Columns?.Add(new IndexedColumn
					{
						Order = indexedInfo.Order,
						ColumnName = mapColumn.Name
					});
				}
			}

			// Runs whether or not the table was just created.
			foreach (var indexName in indexes.Keys)
			{
				var indexInfo = indexes[indexName];
				// Columns are put in ascending Order of their index attributes before the index is
				// created.
				var columns = indexInfo?.Columns?.OrderBy(i => i.Order).Select(i => i.ColumnName).ToArray();
				if (indexInfo != null)
					connection.CreateIndex(indexName, indexInfo.TableName, columns, indexInfo.Unique);
			}
		}
	}

	/// <summary>
	/// Working record for one index while columns are gathered, keyed by index name.
	/// </summary>
	internal class IndexInfo
	{
		public string IndexName { get; set; }
		public string TableName { get; set; }
		public bool Unique { get; set; }
		public List<IndexedColumn> Columns { get; set; } = new List<IndexedColumn>();
	}

	/// <summary>
	/// One column of an index, with its position from the index attribute.
	/// </summary>
	internal class IndexedColumn
	{
		public int Order { get; set; }
		public string ColumnName { get; set; }
	}
}
