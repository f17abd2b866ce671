// DataManagerService imports this namespace; nothing in the tree uses a member of it yet, and the
// one type here lets the name stand.
namespace PeltaVex.DbMigration.ExtensionMethods
{
    internal static class DbMigrationExtensionMethods
    {
    }
}
