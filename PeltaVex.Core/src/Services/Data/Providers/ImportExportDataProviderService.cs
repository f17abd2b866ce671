/*
 * Reads a patient's import/export entries: the whole list with the latest Date first, how many are
 * unread, or a single entry by id. Each record handed back is passed through DeepConvertFromUtc
 * with the local time zone.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers
{
    public class ImportExportDataProviderService : BaseDataProviderService, IImportExportDataProviderService
    {
        public ImportExportDataProviderService(
            ISettingsService settingsService, 
            IDatabaseService databaseService, 
            ITallevioCrashlyticsService tallevioCrashlyticsService) 
            : base(settingsService, databaseService, tallevioCrashlyticsService)
        {
        }

        public async Task<List<ImportExport>> GetImportExportListByClientId(int patientId)
        {
            // Ordered by Date descending and then by Id descending, so entries sharing a Date
            // appear with the most recently inserted one first.
            var result = await GetTableQuery<ImportExport>()
                .Where(x => x.PatientId == patientId)
                .OrderByDescending(x => x.Date)
                .ThenByDescending(x => x.Id)
                .ToListAsync();
            
            foreach (var importExport in result)
            {
                importExport.DeepConvertFromUtc(TimeZoneInfo.Local);
            }

            return result;
        }

        public async Task<int> NewImportExportCount(int patientId)
        {
            // Only entries with EntryHasBeenRead false are counted; a patient with no entries
            // gives 0.
            return await GetTableQuery<ImportExport>()
                .Where(x => x.PatientId == patientId && x.EntryHasBeenRead == false)
                .CountAsync();
        }

        public async Task<ImportExport?> GetImportExportById(int importexportId)
        {
            // An unknown id makes FirstAsync throw instead of returning null, even though the
            // return type is nullable.
            var result = await GetTableQuery<ImportExport>()
                .FirstAsync(x => x.Id == importexportId);
            
            result.DeepConvertFromUtc(TimeZoneInfo.Local);
            
            return result;
        }
    }
}
