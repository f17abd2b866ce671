/*
 * A single async call that exports the database and reports success as a bool.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IExportDataBaseService
    {
        Task<bool> ExportDatabase();
    }
}
