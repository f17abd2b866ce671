/*
 * Generic async storage contract over an SQLite connection. Every table type must be a class with
 * a parameterless constructor so the library can build rows. Writes report either success as a
 * bool or a count as an int. GetTableAsync returns rows that are already loaded, while GetTable
 * returns a query that has not run yet.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IBaseDataService
    {
        SQLiteAsyncConnection GetCurrentDatabaseConnection();
        Task<bool> InsertOrReplaceAsync<TTable>(TTable item) where TTable : class, new();
        Task<bool> DeleteItemByKeyAsync<TTable>(object primaryKey) where TTable : class, new();
        Task<bool> DeleteItemAsync<TTable>(TTable item) where TTable : class, new();
        Task<bool> AddItemAsync<TTable>(TTable item) where TTable : class, new();
        Task<int> UpdateAsync<TTable>(TTable item) where TTable : class, new();
        Task<int> UpdateAllAsync<TTable>(List<TTable> items) where TTable : class, new();
        Task CleanDataBase(IList<Type> tablesToRemove, IList<Type> tablesExcept = null);
        Task<IEnumerable<TTable>> GetAllWithChildrenAsync<TTable>() where TTable : class, new();
        Task<IEnumerable<TTable>> GetTableAsync<TTable>() where TTable : class, new();
        /// <summary>
        /// Returns a query builder, not data; rows load only when the caller runs it, for example
        /// with ToListAsync.
        /// </summary>
        AsyncTableQuery<TTable> GetTable<TTable>() where TTable : class, new();
        Task DropTableAsync(Type tableType);
        Task<CreateTableResult> CreateTable(Type tableType);
        bool TableAlreadyExists(Type tableType);
    }
}
