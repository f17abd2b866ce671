/*
 * Reads a patient's fall protocols: the full list with the newest first, the count of unread ones,
 * or a single one by id. Each returned record is passed through DeepConvertFromUtc using the local
 * time zone.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers
{
    public class FallProtocolDataProviderService : BaseDataProviderService, IFallProtocolDataProviderService
    {
        public FallProtocolDataProviderService(
            ISettingsService settingsService, 
            IDatabaseService databaseService, 
            ITallevioCrashlyticsService tallevioCrashlyticsService) 
            : base(settingsService, databaseService, tallevioCrashlyticsService)
        {
        }

        public async Task<List<FallProtocol>> GetFallprotocolListByClientId(int patientId)
        {
            // Sorted by FallTime descending, with the higher Id first when two falls share a time,
            // so equal times keep a fixed order.
            var result = await GetTableQuery<FallProtocol>()
                .Where(x => x.PatientId == patientId)
                .OrderByDescending(x => x.FallTime)
                .ThenByDescending(x => x.Id)
                .ToListAsync();
            
            foreach (var fallProtocol in result)
            {
                fallProtocol.DeepConvertFromUtc(TimeZoneInfo.Local);
            }

            return result;
        }

        public async Task<int> NewFallprotocolCount(int patientId)
        {
            // Counts only entries whose EntryHasBeenRead is false; an unknown patient gives 0.
            return await GetTableQuery<FallProtocol>()
                .Where(x => x.PatientId == patientId && x.EntryHasBeenRead == false)
                .CountAsync();
        }

        public async Task<FallProtocol?> GetFallprotocolById(int fallprotocolId)
        {
            // FirstAsync throws when no row has the id, so this method never returns null despite
            // its nullable return type.
            var result = await GetTableQuery<FallProtocol>()
                .FirstAsync(x => x.Id == fallprotocolId);
            
            result.DeepConvertFromUtc(TimeZoneInfo.Local);             
            return result;
        }
    }
}
