/*
 * Returns a patient's biography, first creating an empty one when none exists and the current user
 * may edit biographies. Each returned record goes through DeepConvertFromUtc with the local time
 * zone.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers
{
    public class BiographyDataProviderService : BaseDataProviderService, IBiographyDataProviderService
    {
        public BiographyDataProviderService(ISettingsService settingsService, IDatabaseService databaseService, ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(settingsService, databaseService, tallevioCrashlyticsService)
        {
        }

        private async Task<Biography> GetActualBiographyRecord(int patientId)
        {
            // All rows for the patient are loaded and the last one in returned order is taken,
            // since no ordering is applied; null when the patient has none.
            return (await GetTableQuery<Biography>()
                .Where(i => i.PatientId == patientId)
                .ToListAsync()).LastOrDefault();
        }

        public async Task<Biography> GetBiographyByClientId(int patientId)
        {
            var currentStaffId = await GetCurrentStaffId();
            var biography = await GetActualBiographyRecord(patientId);
            // The single & evaluates both sides, so CanEditBiography is awaited even when a record
            // exists; a missing record without edit rights yields null.
            var createNewRecord = biography == null & await CanEditBiography();
            if (createNewRecord)
            {
                var biographyNew = new Biography
                {
                    Date = DateTime.Now,
                    PatientId = patientId,
                    StaffId = currentStaffId,
                    IsNew = true,
                };

                await AddItemAsync(biographyNew);
                // Re-reading after the insert returns the row as stored rather than the in-memory
                // object.
                biography = await GetActualBiographyRecord(patientId);
            }

            biography?.DeepConvertFromUtc(TimeZoneInfo.Local);

            return biography;
        }
    }
}
