using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;

public class MedicationDataProviderService : BaseDataProviderService, IMedicationDataProviderService
{
    public MedicationDataProviderService(ISettingsService settingsService,
        IDatabaseService databaseService,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    // Alle Medicaments incl. nach Rücksprache die ungelesenen abgesetzten Medicaments
    public async Task<List<Medication>> MedicationListByClientId(int patientId)
    {
        var choosenDate = await GetChoosenDateForDataBase();

        // Medications whose stop date falls on or after the chosen day are listed, and ones
        // stopped before that day stay listed while they are unread.
        var medicationList = await GetTableQuery<Medication>()
            .Where(x => x.PatientId == patientId && (x.StopDate >= choosenDate.Date || !x.EntryHasBeenRead))
            .OrderBy(x => x.Drug)
            .ToListAsync();

        // Stored times are UTC; each item is turned into local time only after the query, so the
        // date filter above compares raw stored values.
        medicationList.ForEach(item => { item.DeepConvertFromUtc(TimeZoneInfo.Local); });

        return medicationList;
    }

    // New Medications
    public async Task<int> NewMedicationCount(int patientId)
    {
        // The list shows every unread medication whatever its stop date, so the count takes them
        // all, stopped ones included.
        return await GetTableQuery<Medication>()
            .Where(x => x.PatientId == patientId && !x.EntryHasBeenRead)
            .CountAsync();
    }

    public async Task<Medication> GetMedicationById(int id)
    {
        // Gives null when no row has this id; the time conversion is skipped in that case.
        var medication = await GetTableQuery<Medication>().FirstOrDefaultAsync(x => x.Id == id);
        medication?.DeepConvertFromUtc(TimeZoneInfo.Local);

        return medication;
    }

    public async Task<Medication> SaveCopyOfMedication(Medication item)
    {
        // The new row's id is read back through the last inserted row id, so no other insert may
        // run between these two calls.
        await AddItemAsync(item);

        var lastId = await GetLastInsertRowId();

        // Throws if the row read back is missing, instead of giving null.
        var newItem = await GetTableQuery<Medication>().FirstAsync(x => x.Id == lastId);

        return newItem;
    }
}
