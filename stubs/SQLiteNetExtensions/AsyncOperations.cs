// Stand-in for the SQLiteNetExtensionsAsync package (async extensions), written from its callers in this repository.
using System.Collections;
using System.Linq.Expressions;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SQLiteNetExtensionsAsync.Extensions
{
    /// <summary>
    /// Async relationship reads on <see cref="SQLiteAsyncConnection"/>. Each call runs on the
    /// connection's own worker inside one transaction.
    /// </summary>
    public static class ReadOperations
    {
        public static async Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection connection,
            Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
        {
            List<T> result = null;
            await connection.RunInTransactionAsync(c => result = RelationshipEngine.GetAllWithChildren(c, filter, recursive))
                .ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Reads the row with primary key <paramref name="primaryKey"/> and fills its relationships.
        /// Throws <see cref="InvalidOperationException"/> when there is no such row, as sqlite-net's Get does.
        /// </summary>
        public static async Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection connection, object primaryKey, bool recursive = false)
            where T : new()
        {
            T result = default;
            await connection.RunInTransactionAsync(c => result = RelationshipEngine.GetWithChildren<T>(c, primaryKey, recursive))
                .ConfigureAwait(false);
            return result;
        }
    }

    /// <summary>
    /// Async relationship writes on <see cref="SQLiteAsyncConnection"/>. Each call runs in one transaction.
    /// </summary>
    public static class WriteOperations
    {
        /// <summary>Updates the row of <paramref name="element"/> and writes its related objects.</summary>
        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection connection, object element)
        {
            ArgumentNullException.ThrowIfNull(element);
            return connection.RunInTransactionAsync(c =>
                RelationshipEngine.WriteWithChildren(c, element, WriteMode.Update, false, SQLiteNetExtensions.Extensions.WriteOperations.NewVisitedSet()));
        }

        /// <summary>Inserts <paramref name="element"/> and writes its related objects.</summary>
        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection connection, object element, bool recursive = false)
        {
            ArgumentNullException.ThrowIfNull(element);
            return connection.RunInTransactionAsync(c =>
                RelationshipEngine.WriteWithChildren(c, element, WriteMode.Insert, recursive, SQLiteNetExtensions.Extensions.WriteOperations.NewVisitedSet()));
        }

        /// <summary>Inserts every element and writes its related objects.</summary>
        public static Task InsertAllWithChildrenAsync(this SQLiteAsyncConnection connection, IEnumerable elements, bool recursive = false)
            => WriteAll(connection, elements, WriteMode.Insert, recursive);

        /// <summary>
        /// Inserts or replaces every element (an unset auto-increment key is inserted) and writes its related objects.
        /// </summary>
        public static Task InsertOrReplaceAllWithChildrenAsync(this SQLiteAsyncConnection connection, IEnumerable elements, bool recursive = false)
            => WriteAll(connection, elements, WriteMode.InsertOrReplace, recursive);

        /// <summary>Deletes the rows of <typeparamref name="T"/>'s table whose primary key is in <paramref name="primaryKeys"/>.</summary>
        public static Task DeleteAllIdsAsync<T>(this SQLiteAsyncConnection connection, IEnumerable<object> primaryKeys)
        {
            ArgumentNullException.ThrowIfNull(primaryKeys);
            var keys = primaryKeys.ToList();
            return connection.RunInTransactionAsync(c => RelationshipEngine.DeleteAllIds(c, typeof(T), keys));
        }

        private static Task WriteAll(SQLiteAsyncConnection connection, IEnumerable elements, WriteMode mode, bool recursive)
        {
            ArgumentNullException.ThrowIfNull(elements);
            var items = elements.Cast<object>().ToList();
            return connection.RunInTransactionAsync(c =>
            {
                var visited = SQLiteNetExtensions.Extensions.WriteOperations.NewVisitedSet();
                foreach (var item in items)
                {
                    RelationshipEngine.WriteWithChildren(c, item, mode, recursive, visited);
                }
            });
        }
    }
}
