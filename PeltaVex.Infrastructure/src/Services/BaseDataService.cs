/*
 * Layers over IDatabaseService and its SQLite async connection, forwarding reads, raw SQL and
 * schema calls unchanged. The add, insert-with-children and update methods first pass each item
 * through DeepConvertToUtc with the device's local zone, so dates are brought to UTC before the
 * database service stores them. InsertOrReplaceAsync and the read methods here apply no such
 * conversion. CleanDataBase empties whole tables one after another. The schema helpers drop,
 * create or check tables by their CLR type.
 */
using System;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Utils;
using SQLite;
using System.Threading.Tasks;
using System.Collections.Generic;
using PeltaVex.Infrastructure.Environments;
using PeltaVex.Infrastructure.Settings;
using System.Linq;
using PeltaVex.Infrastructure.Extensions;

namespace PeltaVex.Infrastructure.Services {
    public class BaseDataService : BaseService, IBaseDataService
    {
        private readonly IDatabaseService _databaseService;

        public BaseDataService(IDatabaseService databaseService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(tallevioCrashlyticsService)
        {
            _databaseService = databaseService;
        }

        public SQLiteAsyncConnection GetCurrentDatabaseConnection()
        {
            return _databaseService.CurrentDatabaseConnection;
        }

        /// <summary>
        /// Tables are emptied one at a time in list order, not dropped. A type listed in
        /// tablesExcept is skipped, and a null tablesExcept clears every listed table. For example,
        /// with [A, B, C] and except [B], only A and C are emptied.
        /// </summary>
        public async Task CleanDataBase(IList<Type> tablesToRemove, IList<Type> tablesExcept = null)
        {
            foreach (var table in tablesToRemove)
            {
                if (tablesExcept != null && tablesExcept.Contains(table))
                    continue;
                await _databaseService.DeleteAllAsync(table);
            }
        }

        /// <summary>
        /// Unlike the add and update methods, this hands the item on without any UTC conversion.
        /// </summary>
        public async Task<bool> InsertOrReplaceAsync<TTable>(TTable item) where TTable : class, new()
        {
            return await _databaseService.InsertOrReplaceAsync(item);
        }
        
        public async Task<bool> DeleteItemByKeyAsync<TTable>(Object primaryKey) where TTable : class, new()
        {
            return await _databaseService.DeleteItemByKeyAsync<TTable>(primaryKey);
        }

        public async Task<bool> DeleteItemAsync<TTable>(TTable item) where TTable : class, new()
        {
            return await _databaseService.DeleteItemAsync(item);
        }

        public async Task<IEnumerable<TTable>> GetAllWithChildrenAsync<TTable>() where TTable : class, new()
        {
            return await _databaseService.GetAllWithChildrenAsync<TTable>();
        }

        public async Task InsertWithChildrenAsync<TTable>(TTable item, bool recursive) where TTable : class, new() {
            // This variable holds the device's local zone; DeepConvertToUtc
            // receives it as the zone the item's dates are currently expressed in.
            var localTimeZone = TimeZoneInfo.Local;
            // The return value of DeepConvertToUtc is not used, so any conversion takes effect on
            // the item object itself before it is stored.
            item.DeepConvertToUtc(localTimeZone);
            await _databaseService.InsertWithChildrenAsync(item, recursive);
        }

        public async Task<bool> AddItemAsync<TTable>(TTable item) where TTable : class, new() {
            var localTimeZone = TimeZoneInfo.Local;
            item.DeepConvertToUtc(localTimeZone);
            return await _databaseService.AddItemAsync(item);
        }

        public async Task<bool> AddItemsAsync<TTable>(List<TTable> items) where TTable : class, new() {
            // Every item is converted first, and then the whole list is passed on in a single
            // call.
            foreach (var item in items) {
                var localTimeZone = TimeZoneInfo.Local;
                item.DeepConvertToUtc(localTimeZone);
            }

            return await _databaseService.AddItemsAsync(items, true);
        }

        public async Task UpdateWithChildrenAsync<TTable>(TTable item) where TTable : class, new() {
            var localTimeZone = TimeZoneInfo.Local;
            item.DeepConvertToUtc(localTimeZone);
            await _databaseService.UpdateWithChildrenAsync(item);
        }

        public async Task<int> UpdateAsync<TTable>(TTable item) where TTable : class, new() {
            var localTimeZone = TimeZoneInfo.Local;
            item.DeepConvertToUtc(localTimeZone);
            return await _databaseService.UpdateAsync(item);
        }

        public async Task<int> UpdateAllAsync<TTable>(List<TTable> items) where TTable : class, new() {
            // The local zone is read once and reused for every item in the list.
            var localTimeZone = TimeZoneInfo.Local;
            foreach (var item in items) {
                item.DeepConvertToUtc(localTimeZone);
            }

            return await _databaseService.UpdateAllAsync(items);
        }

        public async Task<IEnumerable<TTable>> GetTableAsync<TTable>() where TTable : class, new() {
            return await _databaseService.GetAllAsync<TTable>();
        }

        /// <summary>
        /// GetTableQuery and GetTable return the same query from the database service.
        /// </summary>
        public AsyncTableQuery<TTable> GetTableQuery<TTable>() where TTable : class, new() {
            return _databaseService.GetTable<TTable>();
        }

        public AsyncTableQuery<TTable> GetTable<TTable>() where TTable : class, new()
        {
            return _databaseService.GetTable<TTable>();
        }
        
        /// <summary>
        /// Values in ps bind in order to the ? placeholders in cmdText, as in sqlite-net.
        /// </summary>
        public async Task<List<TTable>> ExecuteQueryAsync<TTable>(string cmdText, params object[] ps) where TTable : class, new()
        {
            return await _databaseService.ExecuteQueryAsync<TTable>(cmdText, ps);
        }
        
        public async Task<int> ExecuteNonQueryAsync(string cmdText, params object[] ps)
        {
            return await _databaseService.ExecuteNonQueryAsync(cmdText, ps);
        }

        public async Task<T> ExecuteScalarAsync<T>(string cmdText, params object[] ps)
        {
            return await _databaseService.ExecuteScalarAsync<T>(cmdText, ps);
        }
        
        public async Task<int> GetLastInsertRowId() {
            // In SQLite, last_insert_rowid() is tracked per connection, so this reflects the
            // latest insert on the connection the database service runs it on.
            return await _databaseService.ExecuteScalarAsync<int>("SELECT last_insert_rowid();");
        }

        public async Task DropTableAsync(Type tableType) {
            await _databaseService.DropTableAsync(tableType);
        }

        public async Task<CreateTableResult> CreateTable(Type tableType) {
            return await _databaseService.CreateTable(tableType);
        }

        /// <summary>
        /// Runs synchronously, unlike the other schema calls.
        /// </summary>
        public bool TableAlreadyExists(Type tableType) {
            return _databaseService.TableAlreadyExists(tableType);
        }
    }
}
