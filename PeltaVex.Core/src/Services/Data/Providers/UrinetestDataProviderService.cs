/*
 * Reads a patient's urine test rows through the base provider's table query and converts each
 * loaded row from UTC to local time before returning it. The unread count is computed by the query
 * itself, so no rows are loaded or converted for it.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;
public class UrinetestDataProviderService : BaseDataProviderService, IUrinetestDataProviderService
{
    public UrinetestDataProviderService(ISettingsService settingsService, IDatabaseService databaseService, ITallevioCrashlyticsService tallevioCrashlyticsService)
        : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    public async Task<List<Urinetest>> GetUrinetestListByClientId(int patientId)
    {
        var result = await GetTableQuery<Urinetest>()
            .Where(ur => ur.PatientId == patientId)
            .OrderByDescending(ur => ur.Testdate)
            .ThenByDescending(ur => ur.Id)
            .ToListAsync();

        // The conversion runs in memory on each loaded row, and the loop does nothing when there
        // are no matches.
        foreach (var item in result)
            item.DeepConvertFromUtc(TimeZoneInfo.Local);
        return result;
    }

    public async Task<int> NewUrineTestCount(int patientId)
    {
        return await GetTableQuery<Urinetest>()
            .Where(ur => ur.PatientId == patientId && !ur.EntryHasBeenRead)
            .CountAsync();
    }

    public async Task<Urinetest?> GetUrinetestById(int urinetestId)
    {
        // FirstAsync throws when no row has this id, so a missing id reaches the caller as an
        // exception rather than as null.
        var result =  await GetTableQuery<Urinetest>()
            .FirstAsync(ur => ur.Id == urinetestId);
        result.DeepConvertFromUtc(TimeZoneInfo.Local);
        return result;
    }
}
