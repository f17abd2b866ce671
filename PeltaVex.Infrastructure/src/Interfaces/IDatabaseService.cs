/*
 * Full database contract over an SQLite async connection. InitializeDatabase and RecreateDataBase
 * take a database path and open flags, and the open connection is exposed through
 * CurrentDatabaseConnection. Tables can then be read, written and deleted, or queried with raw
 * SQL, using class types that have parameterless constructors. Several operations come in both
 * generic and Type-based forms so callers can work with tables known only at runtime.
 */
using System.Collections;
using System.Linq.Expressions;
using SQLite;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IDatabaseService : IAsyncDisposable
    {
        SQLiteAsyncConnection CurrentDatabaseConnection { get; }

        void InitializeDatabase(string databasePath, SQLiteOpenFlags flags);
        ValueTask RecreateDataBase(string databasePath, SQLiteOpenFlags flags, List<Type> allModelsTypes = null);
        /// <summary>
        /// Redeclares IAsyncDisposable's member, so a single public DisposeAsync in an
        /// implementation satisfies both.
        /// </summary>
        ValueTask DisposeAsync();

        Task<bool> AddItemAsync<TTable>(TTable item) where TTable : class, new();
        Task<bool> AddItemsAsync<TTable>(List<TTable> items, bool runInTransaction = true) where TTable : class, new();

        Task<bool> DeleteItemAsync<TTable>(TTable item) where TTable : class, new();
        Task<bool> DeleteItemByKeyAsync<TTable>(object primaryKey) where TTable : class, new();

        int GetCount<TTable>() where TTable : class, new();
        Task<IEnumerable<TTable>> GetAllAsync<TTable>() where TTable : class, new();

        /// <summary>
        /// Non-generic form returns rows boxed as object, for a table type chosen at runtime.
        /// </summary>
        Task<List<object>> GetAllAsync(Type type);
        /// <summary>
        /// Builds a query without running it; the caller adds filters or ordering before executing
        /// it.
        /// </summary>
        AsyncTableQuery<TTable> GetTable<TTable>() where TTable : class, new();
        Task<IEnumerable<TTable>> GetAllWithChildrenAsync<TTable>() where TTable : class, new();

        Task UpdateWithChildrenAsync<TTable>(TTable item) where TTable : class, new();
        Task<int> UpdateAsync<TTable>(TTable item) where TTable : class, new();
        Task<int> UpdateAllAsync<TTable>(List<TTable> items) where TTable : class, new();

        Task<int> InsertAllAsync<TTable>(List<TTable> items, bool runInTransaction = true) where TTable : class, new();
        Task<int> InsertAllAsync(IEnumerable objects, bool runInTransaction = true);

        Task InsertWithChildrenAsync<TTable>(TTable item, bool recursive) where TTable : class, new();
        Task InsertAllWithChildrenAsync<TTable>(IEnumerable<TTable> items, bool recursive = false) where TTable : class, new();
        Task InsertOrReplaceAllWithChildrenAsync<TTable>(IEnumerable<TTable> items, bool recursive = false) where TTable : class, new();

        /// <summary>
        /// The predicate is an expression tree rather than a delegate, so the library can translate
        /// it to SQL. It may use only operations that this translation supports.
        /// </summary>
        Task<IEnumerable<TTable>> GetFileteredAsync<TTable>(Expression<Func<TTable, bool>> predicate) where TTable : class, new();

        Task<TTable> GetItemByKeyAsync<TTable>(object primaryKey) where TTable : class, new();
        Task<bool> UpdateItemAsync<TTable>(TTable item) where TTable : class, new();
        Task<bool> InsertOrReplaceAsync<TTable>(TTable item) where TTable : class, new();
        /// <summary>
        /// Takes an int id, whereas GetItemByKeyAsync accepts a key of any type as object.
        /// </summary>
        Task<TTable> GetWithChildrenAsync<TTable>(int itemId) where TTable : class, new();
        Task<TableMapping> GetMapping(Type type);
        Task<bool> DeleteAllAsync(Type type);
        Task DeleteAllIdsAsync<TTable>(IEnumerable<int> primaryKeyValues) where TTable : class, new();
        /// <summary>
        /// cmdText is raw SQL, and the values in ps bind in order to its ? placeholders instead of
        /// being pasted into the text.
        /// </summary>
        Task<List<TTable>> ExecuteQueryAsync<TTable>(string cmdText, params object[] ps) where TTable : class, new();
        Task<int> ExecuteNonQueryAsync(string cmdText, params object[] ps);
        Task<T> ExecuteScalarAsync<T>(string cmdText, params object[] ps);

        /// <summary>
        /// RecreateDatabase and RecreateDataBase differ only in letter case and parameters; the
        /// ValueTask form also takes a path, open flags and an optional type list.
        /// </summary>
        Task RecreateDatabase(List<Type> tables);
        Task ValidateDataBase(List<Type> tables);
        Task DropTableAsync(Type tableType);
        Task<CreateTableResult> CreateTable(Type tableType);
        bool TableAlreadyExists(Type tableType);
    }
}
