/*
 * Bridges stored settings and the database for mobile code: the current staff member is found by
 * reading the staff id from settings and matching it to Staff.ServerId, and the chosen date is
 * read from settings and shifted to UTC for database queries.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.Services
{
	public class BaseMobileDataService : BaseDataService, IBaseMobileDataService
	{
		protected readonly ISettingsService CurrentSettingsService;

		public BaseMobileDataService(ISettingsService settingsService, IDatabaseService databaseService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(databaseService, tallevioCrashlyticsService)
		{
			CurrentSettingsService = settingsService;
		}


		public async Task<Staff?> GetCurrentStaff()
		{
			var staffServerId = await CurrentSettingsService.GetStaffId();
            return  await GetStaffById(staffServerId);

		}

        public async Task<Staff?> GetStaffById(int staffId)
        {
            // Compares against ServerId rather than a local key, and yields null when no row
            // matches.
            return  await GetTableQuery<Staff>().FirstOrDefaultAsync(x => x.ServerId == staffId);

        }


        public async Task<DateTime> GetChoosenDateForDataBase()
		{
			var chosenDate = await CurrentSettingsService.GetChoosenDate();

			// Drops the time of day and treats the date's midnight as local time; at UTC+2, a
			// chosen 5 March becomes 4 March 22:00 UTC.
			return DateTime.SpecifyKind(chosenDate.Date, DateTimeKind.Local).ToUniversalTime();
		}

		public async Task<bool> GetGapless()
        {
            return await CurrentSettingsService.GetGapless();

        }

        public async Task SetChoosenDate(DateTime dateTime)
        {
            await CurrentSettingsService.SetChoosenDate(dateTime);
        }

        public async Task<int> GetCurrentStaffId()
        {
            return await CurrentSettingsService.GetStaffId();
        }
    }
}
