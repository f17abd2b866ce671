/*
 * Reads a patient's vital-sign measurements through the base class's table query and converts the
 * dates of every returned record from UTC to the device's local time zone. The list reader and the
 * by-id reader both do this conversion. The unread count only counts rows, so it converts nothing.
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

public class VitalValuesDataProviderService : BaseDataProviderService, IVitalValuesDataProviderService
{
    public VitalValuesDataProviderService(ISettingsService settingsService,
        IDatabaseService databaseService,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    public async Task<List<VitalValues>> GetVitalvalueListByClientId(int patientId)
    {
        // Newest first; Id breaks ties between measurements with the same time.
        var vitalValuesList = await GetTableQuery<VitalValues>().Where(x => x.PatientId == patientId)
            .OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).ToListAsync();

        foreach (var vitalValues in vitalValuesList)
        {
            // Each loaded record is converted in place, so callers receive local times.
            vitalValues.DeepConvertFromUtc(TimeZoneInfo.Local);
        }

        return vitalValuesList;
    }

    /// <summary>
    /// Counts every unread measurement for the patient, matching the rows
    /// GetVitalvalueListByClientId returns.
    /// </summary>
    public async Task<int> NewVitalValuesCount(int patientId)
    {
        // Only a number is returned, so no record needs its dates converted.
        return await GetTableQuery<VitalValues>().Where(x => x.PatientId == patientId && !x.EntryHasBeenRead)
            .CountAsync();
    }

    public async Task<VitalValues> GetVitalValuesById(int vitalvaluesId)
    {
        // Throws when no record has this id.
        var vitalValues = await GetTableQuery<VitalValues>().FirstAsync(x => x.Id == vitalvaluesId);
        // This is the same conversion as in the list reader, so a record fetched by id shows the
        // same local times as it does in the list.
        vitalValues.DeepConvertFromUtc(TimeZoneInfo.Local);

        return vitalValues;
    }
}
