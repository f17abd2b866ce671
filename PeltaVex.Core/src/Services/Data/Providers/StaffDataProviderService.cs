/*
 * Reads staff rows through the base provider's shared table query. One call loads the whole staff
 * table, and the other resolves a staff id to that row's Nickname.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;
public class StaffDataProviderService : BaseDataProviderService, IStaffDataProviderService
{
    public StaffDataProviderService(ISettingsService settingsService, IDatabaseService databaseService, ITallevioCrashlyticsService tallevioCrashlyticsService)
        : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    public async Task<List<Staff>> GetStaffTable() => await GetTableQuery<Staff>().ToListAsync();

    public async Task<string> GetInitialsByStaffId(int id)
    {
        Staff? staff = null;

        // Any exception in the lookup is swallowed and leaves staff null, so a failed query and an
        // unknown id both return an empty string.
        try
        {
            staff = await GetTableQuery<Staff>()
                .FirstOrDefaultAsync(s => s.Id == id);
        }
        catch (Exception)
        {
        }

        return staff == null ? string.Empty : staff.Nickname;
    }
}
