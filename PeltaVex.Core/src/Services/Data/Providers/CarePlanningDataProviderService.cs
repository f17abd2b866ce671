/*
 * Reads and copies care planning entries for a patient. The listing and the unread count leave out
 * stopped entries, and each record read by list or by id is passed through DeepConvertFromUtc with
 * the local time zone. CopyCarePlanning inserts a duplicate of an entry and returns the stored row
 * found through the last inserted row id.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers
{
    public class CarePlanningDataProviderService : BaseDataProviderService, ICarePlanningDataProviderService
    {
        public CarePlanningDataProviderService(
            ISettingsService settingsService,
            IDatabaseService databaseService, 
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(settingsService, databaseService, tallevioCrashlyticsService)
        {
        }

        public async Task<List<CarePlanning>> CarePlanningListByClientId(int patientId)
        {
            // Only entries that belong to the patient and are not stopped are kept; an unknown
            // patient gives an empty list.
            var carePlanningList = await GetTableQuery<CarePlanning>()
                .Where(x => x.PatientId == patientId && !x.IsStopped)
                .OrderBy(x => x.Point)
                .OrderBy(x => x.Date)
                .ToListAsync();
            
            foreach (var carePlanning in carePlanningList)
            {
                carePlanning.DeepConvertFromUtc(TimeZoneInfo.Local);
            }

            return carePlanningList;
        }

        public async Task<int> NewCarePlanningCount(int patientId)
        {
            // Counts unread entries but ignores stopped ones, so a patient whose unread entries
            // are all stopped gets 0.
            return await GetTableQuery<CarePlanning>()
                .Where(x => x.PatientId == patientId && !x.EntryHasBeenRead && !x.IsStopped)
                .CountAsync();
        }

        public async Task<CarePlanning> CarePlanningByCarePlanningId(int id)
        {
            // Any exception during the lookup is logged and turned into null, the same result as a
            // missing id, so callers cannot tell the two apart.
            try
            {
                var carePlanning = await GetTableQuery<CarePlanning>()
                    .FirstOrDefaultAsync(x => x.Id == id);

                carePlanning?.DeepConvertFromUtc(TimeZoneInfo.Local);

                return carePlanning;
            }
            catch (Exception e)
            {
                Log.LogException("CarePlanningByCarePlanningId error", e);
                return null;
            }
        }
        
        public async Task<CarePlanning> CopyCarePlanning(CarePlanning item)
        {
            // Id is not copied, so the insert creates a new row; the copy is marked unread, new,
            // unchanged and not stopped, and is dated now, while every content field, Idate and
            // Initials come from the source.
            var carePlanningCopy = new CarePlanning
            {
                EntryHasBeenRead = false,
                PatientId = item.PatientId,
                CaseId = item.CaseId,
                Point = item.Point,
                Date = DateTime.Now,
                CoreProblem1 = item.CoreProblem1,
                CoreProblem2 = item.CoreProblem2,
                CoreGoal = item.CoreGoal,
                ServicePlanning = item.ServicePlanning,
                InterventionPlanning1 = item.InterventionPlanning1,
                InterventionPlanning2 = item.InterventionPlanning2,
                MissionPlan = item.MissionPlan,
                MissionBy = item.MissionBy,
                ClosingEvaluation = item.ClosingEvaluation,
                Idate = item.Idate,
                Initials = item.Initials,
                Ext1 = item.Ext1,
                Ext2 = item.Ext2,
                Ext3 = item.Ext3,
                Ext4 = item.Ext4,
                CoreProblemShort = item.CoreProblemShort,
                Achievement = item.Achievement,
                IsNew = true,
                IsChanged = false,
                IsStopped = false
            };

            await AddItemAsync(carePlanningCopy);

            // The generated key is read back right after the insert so the fresh row can be
            // fetched; FirstAsync throws if no row has that id.
            var lastId = await GetLastInsertRowId();

            var newCarePlanningItem = await GetTableQuery<CarePlanning>()
                .FirstAsync(x => x.Id == lastId);
            
            return newCarePlanningItem;
        }
    }
}
