/*
 * Fluid balance queries for one client (id passed as patientId): the list, the count of new
 * entries, and one entry by id, which may be null.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Interfaces;
/// <summary>
/// Fluid balance entries for one client.
/// </summary>
public interface IImportExportDataProviderService : IBaseDataProviderService
{
    Task<List<ImportExport>> GetImportExportListByClientId(int patientId);
    Task<int> NewImportExportCount(int patientId);
    Task<ImportExport?> GetImportExportById(int importexportId);
}
