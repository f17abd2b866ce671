/*
 * Checks the data layer without any UI. A TestDevice built in each test supplies the services.
 * Writes go through the data manager, and reads go back through each area's data provider. The
 * permission tests build a string of digits, one per area position, store it through the settings
 * service and ask a provider for edit rights. The clean-up test fills two tables with old and
 * recent rows and checks which rows DeleteOldRecords keeps.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Tests;

public class DataLayerTests
{
    /// <summary>
    /// Every record is written for this one patient, so each provider's list must hold exactly the
    /// one record written here.
    /// </summary>
    private const int PatientId = 81348;

    [Fact]
    public async Task Each_provider_reads_back_what_the_data_manager_wrote()
    {
        await using var device = new TestDevice();
        var data = device.Get<IDataManagerService>();
        var database = device.Get<IDatabaseService>();
        // The staff row and the current staff id are set up before any data is written.
        var staff = new Staff { ServerId = 4711, Firstname = "Anna", Lastname = "Muster", Nickname = "AM" };
        await database.AddItemAsync(staff);
        await device.Get<ISettingsService>().SetStaffId(4711);
        // The catchphrase is stored first so that its generated Id can go into the progress
        // entry's Ext1.
        var catchphrase = new Catchphrase { Designation = "General" };
        await database.AddItemAsync(catchphrase);
        var when = new DateTime(2026, 12, 1, 9, 30, 0, DateTimeKind.Local);

        // Offline, every write is kept on the device and its upload reports no connection.
        Assert.Equal(SyncResult.NoInternetConnection,
            await data.AddNewVitalValues(new VitalValues { PatientId = PatientId, Date = when, Pulse = "72", IsNew = true }));
        await data.AddNewMedication(new Medication { PatientId = PatientId, Drug = "Aspirin", BeginDate = when, StopDate = DateTime.MaxValue, IsNew = true });
        await data.AddNewUrinetest(new Urinetest { PatientId = PatientId, Testdate = when, Date = when, Ph = "6", IsNew = true });
        await data.AddNewProgress(new Progress { PatientId = PatientId, Date = when, Text1 = "Slept well", Ext1 = catchphrase.Id, IsNew = true }, false);
        await data.AddNewFallprotocol(new FallProtocol { PatientId = PatientId, Date = when, FallTime = when, Fallsite = "Kitchen", IsNew = true });
        await data.AddNewPainProtocol(new PainProtocol { PatientId = PatientId, Date = when, Time = when, Verbal = "mild", IsNew = true });
        await data.AddNewImportExport(new ImportExport { PatientId = PatientId, Date = when, Import = 1.5, IsNew = true });
        await data.AddNewCarePlanning(new CarePlanning { PatientId = PatientId, Date = when, CoreProblem1 = "Mobility" });
        await data.AddNewWounddocu(new WoundDocu { PatientId = PatientId, Date = when, IsNew = true },
            null, false);

        // Each provider must return exactly one record for the patient.
        var vital = Assert.Single(await device.Get<IVitalValuesDataProviderService>().GetVitalvalueListByClientId(PatientId));
        Assert.Equal(("72", when), (vital.Pulse, vital.Date));
        Assert.Equal("Aspirin", Assert.Single(await device.Get<IMedicationDataProviderService>().MedicationListByClientId(PatientId)).Drug);
        Assert.Equal("6", Assert.Single(await device.Get<IUrinetestDataProviderService>().GetUrinetestListByClientId(PatientId)).Ph);
        var progress = Assert.Single(await device.Get<IProgressDataProviderService>().GetProgressListForCurrentClient(PatientId));
        // Reading back resolves Ext1 to the catchphrase's designation.
        Assert.Equal(("Slept well", "General"), (progress.Text1, progress.Catchphrase));
        Assert.Equal("Kitchen", Assert.Single(await device.Get<IFallProtocolDataProviderService>().GetFallprotocolListByClientId(PatientId)).Fallsite);
        Assert.Equal("mild", Assert.Single(await device.Get<IPainProtocolDataProviderService>().GetPainprotocolListByClientId(PatientId)).Verbal);
        Assert.Equal(1.5, Assert.Single(await device.Get<IImportExportDataProviderService>().GetImportExportListByClientId(PatientId)).Import);
        Assert.Equal("Mobility", Assert.Single(await device.Get<ICarePlanningDataProviderService>().CarePlanningListByClientId(PatientId)).CoreProblem1);
        // WoundNr was not set on the record written, yet it is read back as 1.
        Assert.Equal(1, Assert.Single(await device.Get<IWoundDocuDataProviderService>().GetWounddocuListByClientId(PatientId)).WoundNr);
    }

    [Fact]
    public async Task Edit_rights_need_the_write_level_at_each_area_position()
    {
        await using var device = new TestDevice();
        var settings = device.Get<ISettingsService>();
        var provider = device.Get<IMedicationDataProviderService>();

        // Medication and Biography get the write level and CarePlanning only the read level, so
        // only two of the three edit checks pass.
        await settings.SetPermissions(Permissions((PermissionPosition.Medication, PermissionLevel.Write),
            (PermissionPosition.CarePlanning, PermissionLevel.Read), (PermissionPosition.Biography, PermissionLevel.Write)));
        Assert.True(await provider.CanEditMedication());
        Assert.False(await provider.CanEditCarePlanning());
        Assert.True(await provider.CanEditBiography());

        // The new string replaces the old one. Medication now has only the read level, and edit
        // rights are refused.
        await settings.SetPermissions(Permissions((PermissionPosition.Medication, PermissionLevel.Read)));
        Assert.False(await provider.CanEditMedication());
    }

    /// <summary>
    /// Builds a 71-character string of '0' and puts each level's digit at its position's index. For
    /// example, (Medication, Write) writes '0' + (int)Write at index (int)Medication. A level value
    /// above 9 would give a non-digit character.
    /// </summary>
    private static string Permissions(params (PermissionPosition Position, PermissionLevel Level)[] levels)
    {
        var permissions = new string('0', 71).ToCharArray();
        foreach (var (position, level) in levels)
            permissions[(int)position] = (char)('0' + (int)level);
        return new string(permissions);
    }

    [Fact]
    public async Task No_edit_rights_without_a_permission_string_reaching_the_area()
    {
        await using var device = new TestDevice();
        var provider = device.Get<IBiographyDataProviderService>();
        // With no permission string stored, edit rights are refused.
        Assert.False(await provider.CanEditBiography());

        // "3333" sets only positions 0 to 3, which does not reach the biography's position, so
        // edit rights are still refused.
        await device.Get<ISettingsService>().SetPermissions("3333");
        Assert.False(await provider.CanEditBiography());
    }

    [Fact]
    public async Task Old_records_beyond_the_newest_fifty_of_a_patient_are_deleted_in_every_table()
    {
        await using var device = new TestDevice();
        var database = device.Get<IDatabaseService>();
        // 200 days back, far older than the 90-day line the assertions use for young rows.
        var old = DateTime.UtcNow.AddDays(-200);
        // 60 vital values and 60 progress rows for patient 1, one hour apart.
        for (var i = 0; i < 60; i++)
        {
            await database.AddItemAsync(new VitalValues { PatientId = 1, Date = old.AddHours(i) });
            await database.AddItemAsync(new Progress { PatientId = 1, Date = old.AddHours(i) });
        }
        // Five recent progress rows for patient 1, one each day back from now.
        for (var i = 0; i < 5; i++)
            await database.AddItemAsync(new Progress { PatientId = 1, Date = DateTime.UtcNow.AddDays(-i) });
        // A single old row of another patient must survive, since the limit counts per patient.
        await database.AddItemAsync(new Progress { PatientId = 2, Date = old });
        // An old row marked new, older than every other row, must be kept all the same.
        await database.AddItemAsync(new Progress { PatientId = 1, Date = old.AddDays(-1), IsNew = true });

        await device.Get<IDataManagerService>().DeleteOldRecords();

        var vitals = await database.GetAllAsync<VitalValues>();
        // Of 60 old vital values the newest 50 stay. The 10 oldest go, so the earliest date left
        // is old plus 10 hours.
        Assert.Equal(50, vitals.Count());
        Assert.Equal(old.AddHours(10), vitals.Min(v => v.Date));
        var progress = (await database.GetAllAsync<Progress>()).ToList();
        // Patient 1: the 5 young rows, the 45 newest old ones and the one not yet uploaded.
        Assert.Equal(51, progress.Count(p => p.PatientId == 1));
        Assert.Equal(5, progress.Count(p => p.PatientId == 1 && p.Date > DateTime.UtcNow.AddDays(-90)));
        Assert.Contains(progress, p => p.IsNew);
        Assert.Single(progress, p => p.PatientId == 2);
    }
}
