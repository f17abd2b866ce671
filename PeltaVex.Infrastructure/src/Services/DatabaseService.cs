using System.Collections;
using System.Linq.Expressions;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Mopups.Pages;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;

namespace PeltaVex.Infrastructure.Services;

/// <summary>
/// Represents a service for managing a SQLite database.
/// </summary>
public class DatabaseService :
    IDatabaseService, IAsyncDisposable
{
    /// <summary>
    /// Maximum number of allowed variables in a prepared SQL statement.
    /// </summary>
    public const int SQLITE_MAX_VARIABLE_NUMBER = 3000;

    /// <summary>
    /// Maximum depth of an expression tree for it to be deemed acceptable.
    /// </summary>
    public const int SQLITE_MAX_EXPR_DEPTH = 900;


    /// <summary>
    /// Gets the current database connection.
    /// </summary>
    public SQLiteAsyncConnection CurrentDatabaseConnection { get; private set; }

    /// <summary>
    /// Initializes the database by creating a new asynchronous SQLite connection if it doesn't already exist.
    /// </summary>
    /// <param name="databasePath">The path to the database file.</param>
    /// <param name="flags">The flags to be used when opening the database.</param>
    public void InitializeDatabase(string databasePath, SQLiteOpenFlags flags)
    {
        // Calling this again while a connection is open keeps the existing connection and ignores
        // the new path and flags; a different file needs DisposeAsync first. DateTime values are
        // stored as ticks.
        if (CurrentDatabaseConnection == null)
            CurrentDatabaseConnection = new SQLiteAsyncConnection(databasePath, openFlags: flags, storeDateTimeAsTicks: true);
    }

    /// <summary>
    /// Recreates the database by deleting it and creating a new one.
    /// </summary>
    /// <param name="databasePath">The path to the database file.</param>
    /// <param name="flags">The flags used for creating the database connection.</param>
    /// <param name="allModelsTypes">Optional list of model types to create tables for after recreating the database.</param>
    public async ValueTask RecreateDataBase(string databasePath, SQLiteOpenFlags flags, List<Type> allModelsTypes = null)
    {
        // The connection must be closed and cleared before the file is deleted, so the open handle
        // is released and InitializeDatabase below opens a fresh connection instead of keeping the
        // old one.
        await DisposeAsync();  
        
        // A missing file is not an error; opening the connection creates it when the flags allow
        // it.
        if (File.Exists(databasePath))
        {
            File.Delete(databasePath);
        }

        // The new connection opens an empty file, so every table has to be built again.
        InitializeDatabase(databasePath, flags);

        // When no type list is given, the database is left empty and tables must be created later.
        if (allModelsTypes != null)
            await ValidateDataBase(allModelsTypes);
    }
    
    /// <summary>
    /// For each model type, a missing table is created and an existing one has its columns checked.
    /// A null list does nothing.
    /// </summary>
    public async Task ValidateDataBase(List<Type> tables)
    {
        if (tables != null)
        {
            foreach (var table in tables)
            {
                // TableAlreadyExists is called on the synchronous connection behind the async
                // wrapper, so it runs on the calling thread.
                if (!CurrentDatabaseConnection.GetConnection().TableAlreadyExists(table))
                {
                    // Tables whose model has more than one primary key go through the
                    // composite-key path.
                    await CreateTableIfNotExists(table);
                }
                else //creating new tables with CreateTableIfNotExists ignores existing one. However some columns may not be added when we update our client version.
                    await VerificateTable(table);
            }
        }
    }

    /// <summary>
    /// Verificates if the columns in the database table match the columns defined in the type.
    /// If any missing columns are found, creates or updates the table.
    /// </summary>
    /// <param name="tableType">The type of the table to verify.</param>
    public async Task VerificateTable(Type tableType)
    {
        // Get column information of the existing table in the database
        var currentDatabaseeTableInfo = CurrentDatabaseConnection.GetConnection().GetTableInfo(tableType.Name);

        // When table info for the type's name is null, nothing is compared and the table is left
        // as it is.
        if (currentDatabaseeTableInfo != null)
        {
            // Get column information of the newly created type
            var tableInfo = await GetMapping(tableType);

            // Compare column names
            var currentDatabaseeTableColumns = currentDatabaseeTableInfo.Select(c => c.Name).ToList();

            // Only columns on the model and missing from the table count. Columns present in the
            // table but gone from the model are ignored, and type changes are not detected.
            foreach (var column in tableInfo.Columns)
            {
                // Missing column found!
                if (!currentDatabaseeTableColumns.Contains(column.Name))
                {
                    // Running table creation again on an existing table makes SQLite-net add the
                    // missing columns. One call covers all of them, so the loop stops after the
                    // first missing column.
                    await CreateTableIfNotExists(tableType);
                    break;
                }
            }
        }
    }

    /// <summary>
    ///     Recreate the database by dropping existing tables and then creating new ones.
    /// </summary>
    /// <param name="tables">List of model types representing tables to be recreated.</param>
    public async Task RecreateDatabase(List<Type> tables)
    {
        // Dropping comes first because creating a table that already exists would only migrate it
        // and keep its rows.
        await DropAllTablesAsync(tables);
        // Tables whose model has more than one primary key go through the composite-key path.
        await CreateAllTables(tables);
    }

    /// <summary>
    /// Drops all tables in the database for the specified list of model types.
    /// </summary>
    /// <param name="tables">List of model types representing tables to be dropped.</param>
    private async Task DropAllTablesAsync(List<Type> tables)
    {
        // A null list skips both dropping and creating.
        if (tables != null)
        {
            foreach (var table in tables)
            {
                await DropTableAsync(table);
            }
        }
    }
    
    /// <summary>
    /// The mapping is built from the type, so this works for types with no generic constraint.
    /// </summary>
    public async Task DropTableAsync(Type tableType)
    {
        // Dropping is done by mapping, so the table name comes from the type's table mapping.
        var tableMapping = await GetMapping(tableType);
        await CurrentDatabaseConnection.DropTableAsync(tableMapping);
    }

    /// <summary>
    /// Creates tables for the specified list of model types in the database.
    /// </summary>
    /// <param name="tables">List of model types representing tables to be created.</param>
    private async Task CreateAllTables(List<Type> tables)
    {
        // Tables are created in list order.
        if (tables != null)
        {
            foreach (var table in tables)
            {
                // Any existing table is migrated and keeps its rows.
                await CreateTableIfNotExists(table);
            }
        }
    }

    /// <summary>
    /// Asynchronously creates a table in the database based on the specified table type.
    /// </summary>
    /// <param name="tableType">The type of the table to be created.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<CreateTableResult> CreateTable(Type tableType)
    {
        // The result reports whether the table was created or migrated.
        return await CurrentDatabaseConnection.CreateTableAsync(tableType);
    }

    /// <summary>
    /// Checks if a table already exists in the database based on the specified table type.
    /// </summary>
    /// <param name="tableType">The type of the table to check for existence.</param>
    /// <returns><c>true</c> if the table already exists; otherwise, <c>false</c>.</returns>
    public bool TableAlreadyExists(Type tableType)
        => CurrentDatabaseConnection.GetConnection().TableAlreadyExists(tableType);

    /// <summary>
    /// Creates a table in the database if it does not already exist.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    private async Task CreateTableIfNotExists<TTable>() where TTable : class, new()
    {
        // Same behaviour as CreateTable for a generic type; composite primary keys are not handled
        // here.
        await CurrentDatabaseConnection.CreateTableAsync<TTable>();
    }

    /// <summary>
    /// Creates a table in the database if it does not already exist, supporting composite primary keys.
    /// </summary>
    /// <param name="type">The type representing the table.</param>
    private async Task CreateTableIfNotExists(Type type)
    {
        // Check if the table has a composite primary key
        var mapping = await CurrentDatabaseConnection.GetMappingAsync(type);
        // More than one column marked as primary key means a composite key.
        var primaryKeys = mapping.Columns.Count(c => c.IsPK);

        // The composite-key table is built synchronously on the underlying connection.
        if (primaryKeys > 1)
        {
            // Composite keys take a separate builder because SQLite-net's own table creation does
            // not support composite primary keys.
            CurrentDatabaseConnection.GetConnection().CreateCompositePrimaryKeyTable(type);
        }
        else
        {
            // Use CreateTableAsync for simple primary key tables
            await CurrentDatabaseConnection.CreateTableAsync(type);
        }
    }

    /// <summary>
    ///  Retrieves the database table based on the specified table type.
    /// </summary>
    public AsyncTableQuery<TTable> GetTable<TTable>()
        where TTable : class, new()
        => CurrentDatabaseConnection.Table<TTable>();

    /// <summary>
    /// Asynchronously retrieves all items from the database for the specified table type.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <returns>A task representing the asynchronous operation, with the result being an enumerable collection of items.</returns>
    public async Task<IEnumerable<TTable>> GetAllAsync<TTable>()
        where TTable : class, new()
        => await GetTable<TTable>().ToListAsync();


    /// <summary>
    /// Returns untyped objects built from the type's mapping, for callers that know the model only
    /// at run time.
    /// </summary>
    public async Task<List<object>> GetAllAsync(Type type)
    {
        // The SQL uses the type's class name, not a table-name attribute, so the name must match
        // the table. The name is inserted unquoted.
        var tableName = type.Name;
        // The select has no filter and no ordering, so rows come back in SQLite's default order.
        var query = $"SELECT * FROM {tableName}";
        // The mapping decides which object type each row becomes.
        var mapping = await GetMapping(type);
        // The mapping controls how columns are read into objects.
        return await CurrentDatabaseConnection.QueryAsync(mapping, query);
    }


    /// <summary>
    ///  Retrieves all items from the database for the specified table type, including child objects.
    /// </summary>
    public async Task<IEnumerable<TTable>> GetAllWithChildrenAsync<TTable>()
        where TTable : class, new()
        => await CurrentDatabaseConnection.GetAllWithChildrenAsync<TTable>();

    /// <summary>
    /// Asynchronously retrieves an item with its child objects from the database based on the specified primary key.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <param name="itemId">The primary key of the item to retrieve.</param>
    /// <returns>A task representing the asynchronous operation, with the result being the retrieved item.</returns>
    public async Task<TTable> GetWithChildrenAsync<TTable>(int itemId) where TTable : class, new()
        => await CurrentDatabaseConnection.GetWithChildrenAsync<TTable>(itemId);

    /// <summary>
    /// Child relations are written according to SQLite-Net Extensions attributes on the model.
    /// </summary>
    public async Task UpdateWithChildrenAsync<TTable>(TTable item)
        where TTable : class, new()
        => await CurrentDatabaseConnection.UpdateWithChildrenAsync(item);

    /// <summary>
    /// Returns the number of rows changed. It is 0 when no row has the item's primary key.
    /// </summary>
    public async Task<int> UpdateAsync<TTable>(TTable item)
        where TTable : class, new()
        => await CurrentDatabaseConnection.UpdateAsync(item);

    /// <summary>
    /// Updates all the objects in the list in the database
    /// </summary>
    public async Task<int> UpdateAllAsync<TTable>(List<TTable> items)
        where TTable : class, new()
        => await CurrentDatabaseConnection.UpdateAllAsync(items); //(id is set based on a primary key)

    /// <summary>
    /// Inserts all items with children into the database.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <param name="items">The collection of items to insert.</param>
    /// <param name="recursive">Whether to recursively insert nested children or not.</param>
    public async Task InsertAllWithChildrenAsync<TTable>(IEnumerable<TTable> items, bool recursive = false)
        where TTable : class, new()
        => await CurrentDatabaseConnection.InsertAllWithChildrenAsync(items, recursive);

    /// <summary>
    /// Asynchronously inserts multiple items into the database.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <param name="items">The list of items to be inserted.</param>
    /// <param name="runInTransaction">A value indicating whether the insertion should be performed within a transaction.</param>
    /// <returns>A task representing the asynchronous operation, with the result being the number of items inserted.</returns>
    public async Task<int> InsertAllAsync<TTable>(List<TTable> items, bool runInTransaction = true) where TTable : class, new()
        => await CurrentDatabaseConnection.InsertAllAsync(items, runInTransaction: runInTransaction);

    /// <summary>
    /// Inserts all objects asynchronously.
    /// </summary>
    public async Task<int> InsertAllAsync(IEnumerable objects, bool runInTransaction = true)
        => await CurrentDatabaseConnection.InsertAllAsync(objects, runInTransaction: runInTransaction);

    /// <summary>
    /// Inserts or replaces all items into the database, including child items (recursively or not).
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <param name="items">The collection of items to insert or replace.</param>
    /// <param name="recursive">Whether to recursively insert nested items or not.</param>
    public async Task InsertOrReplaceAllWithChildrenAsync<TTable>(IEnumerable<TTable> items, bool recursive = false)
        where TTable : class, new()
        => await CurrentDatabaseConnection.InsertOrReplaceAllWithChildrenAsync(items, recursive);

    /// <summary>
    /// Inserts the specified item and its child items into the database.
    /// </summary>
    /// <typeparam name="TTable">The type of the item to insert.</typeparam>
    /// <param name="item">The item to be inserted.</param>
    /// <param name="recursive">Whether to recursively insert nested children or not.</param>
    public async Task InsertWithChildrenAsync<TTable>(TTable item, bool recursive) where TTable : class, new()
        => await CurrentDatabaseConnection.InsertWithChildrenAsync(item, recursive);

    /// <summary>
    /// Retrieves a filtered collection of items from the database based on the provided predicate.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <param name="predicate">The expression representing the filter criteria.</param>
    /// <returns>A task representing the asynchronous operation, with the result being the filtered collection of items.</returns>
    public async Task<IEnumerable<TTable>> GetFileteredAsync<TTable>(Expression<Func<TTable, bool>> predicate)
        where TTable : class, new()
        => await GetTable<TTable>().Where(predicate).ToListAsync();

    /// <summary>
    /// Executes an action on the database table asynchronously.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <param name="action">The action to be performed on the table.</param>
    /// <returns>A task representing the asynchronous operation, with the result of the action being returned.</returns>
    private async Task<TResult> Execute<TTable, TResult>(Func<Task<TResult>> action)
        where TTable : class, new()
        => await action();

    /// <summary>
    /// Retrieves a item from the database by its key.
    /// </summary>
    /// <typeparam name="TTable">The type of object to retrieve.</typeparam>
    /// <param name="primaryKey">The key of the object to retrieve.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the retrieved object.</returns>
    public async Task<TTable> GetItemByKeyAsync<TTable>(object primaryKey)
        where TTable : class, new()
        => await Execute<TTable, TTable>(async () => await CurrentDatabaseConnection.GetAsync<TTable>(primaryKey));

    /// <summary>
    /// Reports true when at least one row was inserted. Insert errors, such as a primary key
    /// conflict, are thrown and do not become false.
    /// </summary>
    public async Task<bool> AddItemAsync<TTable>(TTable item)
        where TTable : class, new()
        => await Execute<TTable, bool>(async () => await CurrentDatabaseConnection.InsertAsync(item) > 0);

    /// <summary>
    /// Asynchronously adds multiple items to the database.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <param name="items">The list of items to add.</param>
    /// <param name="runInTransaction">A value indicating whether to run the operation in a transaction.</param>
    /// <returns>A task representing the asynchronous operation, with the result indicating whether the operation was successful or not.</returns>
    public async Task<bool> AddItemsAsync<TTable>(List<TTable> items, bool runInTransaction = true)
        where TTable : class, new()
        => await Execute<TTable, bool>(async () => await CurrentDatabaseConnection.InsertAllAsync(items, runInTransaction: runInTransaction) > 0);

    /// <summary>
    /// Inserts or replaces the specified item in the database.
    /// </summary>
    /// <typeparam name="TTable">The type representing the table.</typeparam>
    /// <param name="item">The item to insert or replace in the database.</param>
    /// <returns>A task representing the asynchronous operation, with the result being true if the operation was successful; otherwise, false.</returns>
    public async Task<bool> InsertOrReplaceAsync<TTable>(TTable item)
        where TTable : class, new()
        => await Execute<TTable, bool>(async () => await CurrentDatabaseConnection.InsertOrReplaceAsync(item) > 0);

    /// <summary>
    /// Asynchronously updates an item in the database.
    /// </summary>
    /// <typeparam name="TTable">The type of the item to update.</typeparam>
    /// <param name="item">The item to update.</param>
    /// <returns>A task that represents the asynchronous operation. The task result indicates whether the update was successful.</returns>
    public async Task<bool> UpdateItemAsync<TTable>(TTable item) where TTable : class, new()
        => await CurrentDatabaseConnection.UpdateAsync(item) > 0;

    /// <summary>
    /// Asynchronously removes an item from the database.
    /// </summary>
    /// <typeparam name="TTable">The type of item to remove.</typeparam>
    /// <param name="item">The item to remove.</param>
    /// <returns>A boolean value indicating whether the removal was successful.</returns>
    public async Task<bool> DeleteItemAsync<TTable>(TTable item) where TTable : class, new()
        => await CurrentDatabaseConnection.DeleteAsync(item) > 0;

    /// <summary>
    /// Asynchronously deletes all records with specified primary key values from the database.
    /// </summary>
    /// <typeparam name="TTable">The type of the record.</typeparam>
    /// <param name="primaryKeyValues">An enumerable collection of primary key values to be deleted.</param>
    public async Task DeleteAllIdsAsync<TTable>(IEnumerable<int> primaryKeyValues)
        where TTable : class, new()
        => await CurrentDatabaseConnection.DeleteAllIdsAsync<TTable>(primaryKeyValues.Cast<object>());

    /// <summary>
    /// Removes every row from the table mapped to the type and keeps the table. The result is false
    /// both when the table was already empty and when no mapping was found.
    /// </summary>
    public async Task<bool> DeleteAllAsync(Type type)
    {
        // The result stays false unless at least one row is deleted.
        bool result = false;

        // The mapping is fetched from the connection for this type.
        var mapping = await CurrentDatabaseConnection.GetMappingAsync(type);
        // When no mapping is returned, no delete runs and the result is false.
        if (mapping != null)
        {
            // The count is the number of rows deleted.
            int count = await CurrentDatabaseConnection.DeleteAllAsync(mapping);
            // An empty table gives a count of 0, so false here does not mean the delete failed.
            result = count > 0;
        }

        // The result is false when no rows were deleted.
        return result;
    }

    /// <summary>
    /// Deletes an item from the database by its key.
    /// </summary>
    /// <typeparam name="TTable">The type of the item to delete.</typeparam>
    /// <param name="primaryKey">The key of the item to delete.</param>
    /// <returns>A boolean value indicating whether the deletion was successful.</returns>
    public async Task<bool> DeleteItemByKeyAsync<TTable>(object primaryKey)
        where TTable : class, new()
        => await CurrentDatabaseConnection.DeleteAsync<TTable>(primaryKey) > 0;

    /// <summary>
    /// Gets the number of objects in the database table.
    /// </summary>
    public int GetCount<TTable>()
        where TTable : class, new()
        => CurrentDatabaseConnection.GetConnection().GetTableCount(typeof(TTable));

    /// <summary>
    /// Disposes of the database service.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Calling this when no connection is open does nothing, so it is safe to call more than
        // once and to call before RecreateDataBase.
        if (CurrentDatabaseConnection != null)
            await CurrentDatabaseConnection.CloseAsync();
        // Clearing the reference lets InitializeDatabase open a new connection next time.
        CurrentDatabaseConnection = null;
    }

    /// <summary>
    /// The mapping is built from the type's attributes and gives the table name, columns and
    /// primary keys used by the table-checking and dropping methods.
    /// </summary>
    public async Task<TableMapping> GetMapping(Type type) =>
        await CurrentDatabaseConnection.GetMappingAsync(type);

    /// <summary>
    /// Executes a SQL query on the database and retrieves a list of items of type TTable.
    /// </summary>
    /// <param name="cmdText">The SQL query to be executed.</param>
    /// <param name="ps">The parameters to be passed to the query.</param>
    /// <returns>A list of items of type TTable retrieved from the database.</returns>
    public async Task<List<TTable>> ExecuteQueryAsync<TTable>(string cmdText, params object[] ps)
        where TTable : class, new()
        => await CurrentDatabaseConnection.QueryAsync<TTable>(cmdText, ps);

    /// <summary>
    /// Executes a non-query command asynchronously and returns the number of rows affected.
    /// </summary>
    /// <param name="cmdText">The command text.</param>
    /// <param name="ps">The parameters for the command.</param>
    /// <returns>The number of rows affected.</returns>
    public async Task<int> ExecuteNonQueryAsync(string cmdText, params object[] ps)
        => await Task.FromResult(CurrentDatabaseConnection.GetConnection().CreateCommand(cmdText, ps).ExecuteNonQuery());

    /// <summary>
    /// Retrieves a scalar value from the database.
    /// </summary>
    /// <typeparam name="T">The type of the scalar value.</typeparam>
    /// <param name="cmdText">The SQL command text.</param>
    /// <param name="ps">The optional parameters to be used in the command.</param>
    /// <returns>The scalar value retrieved from the database.</returns>
    public async Task<T> ExecuteScalarAsync<T>(string cmdText, params object[] ps)
        => await CurrentDatabaseConnection.ExecuteScalarAsync<T>(cmdText, ps);
}
