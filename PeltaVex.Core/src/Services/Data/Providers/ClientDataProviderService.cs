/*
 * Looks up clients by patient id, lists them all, or filters them by a name fragment.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;

public class ClientDataProviderService : BaseDataProviderService, IClientDataProviderService
{
    public ClientDataProviderService(
        ISettingsService settingsService,
        IDatabaseService databaseService,
        ITallevioCrashlyticsService tallevioCrashlyticsService
    )
        : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    public async Task<Client?> GetClientById(int id)
    {
        // Matches on PatientId and yields null when no client has it.
        return await GetTableQuery<Client>()
            .FirstOrDefaultAsync(x => x.PatientId == id);
    }

    public async Task<List<Client>> GetAllClients()
    {
        return await GetTableQuery<Client>()
            .ToListAsync();
    }

    public async Task<List<Client>> ClientMatchingLastnameList(string filter)
    {
        // The whole table is loaded and filtered in memory; a client matches when the ordinal,
        // case-sensitive Contains finds the filter in the last or first name, null names never
        // match, and an empty filter matches anyone with a non-null name.
        return (await GetTableAsync<Client>())
            .Where(x =>
                x.Lastname?.Contains(filter) == true ||
                x.Firstname?.Contains(filter) == true
            )
            .OrderBy(x => x.Lastname) // Make sure we sort by last name
            .ToList();
    }
}
