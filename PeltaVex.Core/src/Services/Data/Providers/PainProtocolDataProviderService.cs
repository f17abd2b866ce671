/*
 * Reads a patient's pain protocol entries, or a single entry by id, from the local database and
 * shifts their times from UTC to local time before returning them; the unread count for a patient
 * is read separately and needs no conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;

public class PainProtocolDataProviderService : BaseDataProviderService, IPainProtocolDataProviderService
{
    public PainProtocolDataProviderService(ISettingsService settingsService,
        IDatabaseService databaseService,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    // Alle Painprotocols
    public async Task<List<PainProtocol>> GetPainprotocolListByClientId(int patientId)
    {
        // Newest entries come first, and entries with the same Time are ordered by Id descending.
        var painprotocolList = await GetTableQuery<PainProtocol>().Where(x => x.PatientId == patientId)
            .OrderByDescending(x => x.Time).ThenByDescending(x => x.Id).ToListAsync();

        foreach (var painProtocol in painprotocolList)
        {
            painProtocol.DeepConvertFromUtc(TimeZoneInfo.Local);
        }

        return painprotocolList;
    }

    // New Painprotocols
    public async Task<int> NewPainProtocolCount(int patientId)
    {
        return await GetTableQuery<PainProtocol>().Where(x => x.PatientId == patientId && !x.EntryHasBeenRead)
            .CountAsync();
    }

    public async Task<PainProtocol> GetPainProtocolById(int painprotocolId)
    {
        // FirstAsync throws when no entry has this id, so callers get an exception rather than
        // null.
        var painprotocol = await GetTableQuery<PainProtocol>().FirstAsync(x => x.Id == painprotocolId);
        painprotocol.DeepConvertFromUtc(TimeZoneInfo.Local);

        return painprotocol;
    }
}
