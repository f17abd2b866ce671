// Stand-in for the SQLiteNetExtensions package (synchronous read extensions), written from its callers in this repository.
using System.Linq.Expressions;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// Reads the rows of <typeparamref name="T"/>'s table that match <paramref name="filter"/> (all when null)
        /// and fills their relationship properties.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection connection, Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
            => RelationshipEngine.GetAllWithChildren(connection, filter, recursive);
    }
}
