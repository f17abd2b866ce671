/*
 * Reads RAI service codes, and the codes added to a service, from the database through query
 * helpers inherited from BaseDataProviderService. Most methods pass raw SQL with ? placeholders
 * and a matching argument array to ExecuteQueryAsync; the rest filter a table query from
 * GetTableQuery. The joins link each code to its KkPos position through RaiSpitexServiceCode and,
 * where filtered by role, to RaiCodeFunction, whose Function is matched against the current staff
 * member's. The class adds no fields of its own.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace PeltaVex.Core.Services.Data.Providers
{
    public class RaiServiceCodeDataProviderService : BaseDataProviderService, IRaiServiceCodeDataProviderService
    {
        public RaiServiceCodeDataProviderService(ISettingsService settingsService, IDatabaseService databaseService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService)
        {
        }

        /// <summary>
        /// planningId is bound to AddedRaiServiceCode.RefServiceId. With no DISTINCT, a code added
        /// twice to the same service comes back twice.
        /// </summary>
        public async Task<List<RaiServiceCode>> GetPlanningChildrenListByPlanningId(int planningId) =>
            await ExecuteQueryAsync<RaiServiceCode>(
                "SELECT RaiServiceCode.* FROM RaiServiceCode, AddedRaiServiceCode WHERE AddedRaiServiceCode.RefRaiId = RaiServiceCode.Id AND AddedRaiServiceCode.RefServiceId = ?",
                new object[] { planningId });

        public async Task<List<RaiServiceCode>> GetAdditionalServiceChildrenList()
        {
            // The staff member is fetched first because their Function is the only query argument.
            var staff = await GetCurrentStaff();
            // KkPos is also selected under that alias, so each returned code carries its KK
            // position. Results are ordered by Designation.
            return await ExecuteQueryAsync<RaiServiceCode>(
                "SELECT RaiServiceCode.*, RaiSpitexServiceCode.KkPos AS 'KkPos'FROM RaiServiceCode, RaiSpitexServiceCode, RaiCodeFunction WHERE RaiSpitexServiceCode.RaiId == RaiServiceCode.Id AND RaiServiceCode.Id == RaiCodeFunction.RaiId AND RaiCodeFunction.Function == ? ORDER BY RaiServiceCode.Designation",
                new object[] { staff.Function });
        }

        public async Task<List<RaiServiceCode>> GetAdditionalServiceChildrenList(int itemKkPos)
        {
            var staff = await GetCurrentStaff();
            return await ExecuteQueryAsync<RaiServiceCode>(
                "SELECT RaiServiceCode.* FROM RaiServiceCode, RaiSpitexServiceCode, RaiCodeFunction WHERE RaiSpitexServiceCode.KkPos == ? AND RaiSpitexServiceCode.RaiId == RaiServiceCode.Id AND RaiServiceCode.Id == RaiCodeFunction.RaiId AND RaiCodeFunction.Function == ? ORDER BY RaiServiceCode.Designation",
                new object[] { itemKkPos, staff.Function });
        }

        /// <summary>
        /// This matches the overload above but without the role filter. GROUP BY Designation keeps
        /// one row per designation, so codes sharing a name collapse into one entry.
        /// </summary>
        public async Task<List<RaiServiceCode>> GetAdditionalServiceChildrenListWithoutRaiFunction(int itemKkPos) =>
            await ExecuteQueryAsync<RaiServiceCode>(
                "SELECT RaiServiceCode.* FROM RaiServiceCode, RaiSpitexServiceCode WHERE RaiSpitexServiceCode.KkPos == ? AND RaiSpitexServiceCode.RaiId == RaiServiceCode.Id GROUP BY RaiServiceCode.Designation ORDER BY RaiServiceCode.Designation",
                new object[] { itemKkPos });

        /// <summary>
        /// The selected columns are the code's Designation plus every AddedRaiServiceCode column,
        /// so the fields, Id included, come from the added entry.
        /// </summary>
        public async Task<List<RaiServiceCode>> GetAdditionalServiceChildrenListByClientId(int serviceId, int itemKkPos) =>
            await ExecuteQueryAsync<RaiServiceCode>(
                "SELECT RaiServiceCode.Designation, AddedRaiServiceCode.* FROM RaiServiceCode, AddedRaiServiceCode, RaiSpitexServiceCode WHERE AddedRaiServiceCode.RefServiceId = ? AND AddedRaiServiceCode.RefRaiId = RaiServiceCode.Id AND RaiServiceCode.Id = RaiSpitexServiceCode.RaiId AND RaiSpitexServiceCode.KkPos = ? ORDER BY RaiServiceCode.Designation",
                new object[] { serviceId, itemKkPos });

        /// <summary>
        /// The SQL and arguments match GetAdditionalServiceChildrenListByClientId exactly.
        /// </summary>
        public async Task<List<RaiServiceCode>> GetServicesDoneChildrenList(int serviceId, int itemKkPos) =>
            await ExecuteQueryAsync<RaiServiceCode>(
                "SELECT RaiServiceCode.Designation, AddedRaiServiceCode.* FROM RaiServiceCode, AddedRaiServiceCode, RaiSpitexServiceCode WHERE AddedRaiServiceCode.RefServiceId = ? AND AddedRaiServiceCode.RefRaiId = RaiServiceCode.Id AND RaiServiceCode.Id = RaiSpitexServiceCode.RaiId AND RaiSpitexServiceCode.KkPos = ? ORDER BY RaiServiceCode.Designation",
                new object[] { serviceId, itemKkPos });

        public async Task<List<RaiServiceCode>> GetCarePlanningServices() =>
            await GetTableQuery<RaiServiceCode>().ToListAsync();

        /// <summary>
        /// Only the first space-separated token is used, as a numeric Id. For example, "42 Wound
        /// care" looks up Id 42. Input of "Wound care" fails TryParse, and empty or all-space input
        /// leaves no tokens; both return null.
        /// </summary>
        public async Task<RaiServiceCode> GetServiceDescriptionById(string servicePlanningDescription)
        {
            var parts = servicePlanningDescription.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return null;

            var query = GetTableQuery<RaiServiceCode>();
            if (int.TryParse(parts[0], out var id))
                return await query.FirstOrDefaultAsync(el => el.Id == id);

            return null;
        }

        /// <summary>
        /// FirstOrDefaultAsync yields null when no row has that Id.
        /// </summary>
        public async Task<AddedRaiServiceCode> GetAddedRaiServiceCodeById(int id) =>
            await GetTableQuery<AddedRaiServiceCode>().FirstOrDefaultAsync(x => x.Id == id);
    }
}
