/*
 * Contract for exporting the local database, reporting success as a bool.
 */
using System.Threading.Tasks;

namespace PeltaVex.Core.Services
{
    public interface IExportDataBaseService
    {
        Task<bool> ExportDatabase();
    }
}
