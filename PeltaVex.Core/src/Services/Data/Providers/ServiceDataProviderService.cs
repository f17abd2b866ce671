/*
 * Reads a staff member's planned, additional and finished service entries from the local database
 * and returns them as Service objects with their times shifted from UTC to local time. Most
 * methods follow one path: they take the current staff id and the chosen day from the base class,
 * load the matching AddedService rows, collect their KkPosNr and PatientId values, and fetch only
 * the catalogue Service rows and Client rows those values name. They then inner-join everything in
 * memory on PatientId and on KkPosNr against KkPos. Entries with PatientId 0 have no client, so
 * some methods gather them in a second pass. Catalogue searches for the pick lists go through one
 * raw SQL builder instead.
 */
using PeltaVex.Core.Constants;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.RestApi;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;
/// <summary>
/// Inherits table access, the current staff lookup, the chosen-date lookup and logging from
/// BaseDataProviderService. The methods keep no state of their own between calls.
/// </summary>
public class ServiceDataProviderService : BaseDataProviderService, IServiceDataProviderService
{
    /// <summary>
    /// The three dependencies are passed straight to the base class, which owns them.
    /// </summary>
    public ServiceDataProviderService(ISettingsService settingsService, IDatabaseService databaseService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService) { }

    /// <summary>
    /// Looks an entry up by its local Id, not its ServerId. It returns null when nothing matches.
    /// </summary>
    public async Task<AddedService?> GetAddedServiceById(int id)
    {
        AddedService? entry = await GetTableQuery<AddedService>().FirstOrDefaultAsync(x => x.Id == id);

        // Only a found row is converted. After this call its DateTime fields read in local time.
        entry?.DeepConvertFromUtc(TimeZoneInfo.Local);

        return entry;
    }

    /// <summary>
    /// Finds the latest entry that is done and new for the current staff member, on or before the
    /// chosen day. This method does not return null: with no match it returns a fresh, unsaved
    /// AddedService whose EndTime is now and whose Done is false.
    /// </summary>
    public async Task<AddedService?> GetLastDoneAndNewServiceOfTheDay()
    {
        List<AddedService?> rows = [];
        AddedService result = new AddedService
        {
            EndTime = DateTime.Now,
            Done = false
        };

        // Both lookups run before the table is read, so the filter below uses a single staff id
        // and a single day.
        int currentStaffId = await GetCurrentStaffId();
        DateTime choosenDate = await GetChoosenDateForDataBase();

        // The whole table is loaded and then filtered in memory, so every condition below runs on
        // objects, not in the database.
        var addedServices = (await GetTableAsync<AddedService>()).ToList();

        // The chosen date is moved to local time, matching the ToLocalTime calls on each row's
        // Date and EndTime in the filter.
        choosenDate = choosenDate.ToLocalTime();
        rows = addedServices.Where(x => x != null && x.Done && x.IsNew && x.StaffId == currentStaffId && x.Date.ToLocalTime().Date <= choosenDate && x.EndTime.ToLocalTime().Date <= choosenDate).ToList();

        foreach (AddedService? row in rows)
        {
            // Each kept row is converted in place, so the EndTime and StartTime used for sorting
            // are local values.
            row.DeepConvertFromUtc(TimeZoneInfo.Local);
        }

        // Without this guard, Last would throw on an empty list. With it, the default built above
        // is returned instead.
        if (rows.Count != 0)
        {
            // Sorting by EndTime and then StartTime makes Last the entry that finished latest. For
            // example, rows ending at 09:30 and 11:15 give the 11:15 row. A tie on EndTime goes to
            // the later start.
            result = rows
            .OrderBy(x => x.EndTime)
            .ThenBy(x => x.StartTime)
            .Last();
        }

        return result;
    }

    /// <summary>
    /// Returns the planning or telephone entry for the current staff member that is running right
    /// now on the chosen day, together with its patient's name and the catalogue name. It returns
    /// null when no such entry joins to both a client and a catalogue row.
    /// </summary>
    public async Task<Service?> CurrentOperationItem()
    {
        List<Service?> services;

        int currentStaffId = await GetCurrentStaffId();
        DateTime choosenDate = await GetChoosenDateForDataBase();
        // The current time is taken in UTC because the stored StartTime and EndTime are compared
        // raw, before any conversion to local time.
        DateTime currentTime = DateTime.Now.ToUniversalTime();

        var servicesTable = GetTable<Service>();
        var clientsTable = GetTable<Client>();
        // Only the type and staff conditions go to the database. The date and time window is
        // applied in memory on the next filtered step.
        var addedServices = await GetTable<AddedService>()
            .Where(addedService =>
                (addedService.ServiceType == (int)ServiceData.ServiceType.Planning || addedService.ServiceType == (int)ServiceData.ServiceType.Telephone) &&
                addedService.StaffId == currentStaffId
            )
            .ToListAsync();

        // Both bounds are inclusive. With a slot from 10:00 to 10:30 UTC, a current time of
        // exactly 10:30 still counts as running.
        addedServices = addedServices.Where(addedService => addedService.Date.Date == choosenDate.Date && addedService.StartTime <= currentTime && addedService.EndTime >= currentTime).ToList();

        // This sequence is read again each time it is enumerated, so it always reflects the
        // filtered list above.
        var planningKkPosNumbers = addedServices.Select(addedService => addedService.KkPosNr);
        // Fetches only the catalogue rows whose KkPos appears among the remaining entries, instead
        // of the whole catalogue.
        var planningServices = await servicesTable
            .Where(service => planningKkPosNumbers.Contains(service.KkPos))
            .ToListAsync();

        // Clients are fetched the same way, limited to the patients of the remaining entries.
        var planningPatientIds = addedServices.Select(addedService => addedService.PatientId);
        // Both joins are inner joins. An entry whose patient has no Client row, or whose KkPosNr
        // has no catalogue row, drops out. Each catalogue row sharing a KkPos yields its own
        // result row. Id here carries the entry's local Id.
        services = (await clientsTable.Where(client => planningPatientIds.Contains(client.PatientId)).ToListAsync())
            .Join(
            addedServices,
            client => client.PatientId,
            addedService => addedService.PatientId,
            (client, addedService) => new { client, addedService })
            .Join(
                planningServices,
                a => a.addedService.KkPosNr,
                service => service.KkPos,
                (a, service) => new { a, service })
            .OrderBy(a => a.a.addedService.StartTime)
            .Select(a => new Service
            {
                PatientId = a.a.client.PatientId,
                Firstname = a.a.client.Firstname,
                Lastname = a.a.client.Lastname,
                StartTime = a.a.addedService.StartTime,
                EndTime = a.a.addedService.EndTime,
                Date = a.a.addedService.Date,
                Name = a.service.Name,
                Id = a.a.addedService.Id,
                Ext1 = a.a.addedService.Ext1,
                Ext2 = a.a.addedService.Ext2,
                Ext3 = a.a.addedService.Ext3,
                Ext4 = a.a.addedService.Ext4
            })
            .ToList();

        // The date test repeats the in-memory filter, so this picks the earliest-starting match.
        // That match is converted to local time only after it is selected.
        if (services != null && services.Count > 0)
        {
            Service? service = services.FirstOrDefault(s => s.Date.Date == choosenDate.Date);
            service?.DeepConvertFromUtc(TimeZoneInfo.Local);
            return service;
        }

        return null;
    }

    /// <summary>
    /// Returns the next planning or telephone entry for the current staff member on the chosen day
    /// that has not yet started. The result adds the client's street, zip code and city, for
    /// example for travelling to the next visit.
    /// </summary>
    public async Task<Service?> NextOperationItem()
    {
        List<Service?> services;

        int currentStaffId = await GetCurrentStaffId();
        DateTime choosenDate = await GetChoosenDateForDataBase();
        // Taken in UTC for the same reason as in CurrentOperationItem: the stored times are
        // compared before conversion.
        DateTime currentTime = DateTime.Now.ToUniversalTime();

        var servicesTable = GetTable<Service>();
        var clientsTable = GetTable<Client>();
        var addedServices = await GetTable<AddedService>()
            .Where(addedService =>
                (addedService.ServiceType == (int)ServiceData.ServiceType.Planning || addedService.ServiceType == (int)ServiceData.ServiceType.Telephone) &&
                addedService.StaffId == currentStaffId
            )
            .ToListAsync();

        // The test is strictly later, so an entry starting at this exact instant counts as
        // current, not next.
        addedServices = addedServices.Where(addedService => addedService.Date.Date == choosenDate.Date && addedService.StartTime > currentTime).ToList();

        var planningKkPosNumbers = addedServices.Select(addedService => addedService.KkPosNr);
        var planningServices = await servicesTable
            .Where(service => planningKkPosNumbers.Contains(service.KkPos))
            .ToListAsync();

        var planningPatientIds = addedServices.Select(addedService => addedService.PatientId);
        // The result is joined and projected like CurrentOperationItem, and the address fields are
        // added from the client row. The ascending StartTime order makes the first element the
        // soonest upcoming entry.
        services = (await clientsTable.Where(client => planningPatientIds.Contains(client.PatientId)).ToListAsync())
            .Join(
            addedServices,
            client => client.PatientId,
            addedService => addedService.PatientId,
            (client, addedService) => new { client, addedService })
            .Join(
            planningServices,
                a => a.addedService.KkPosNr,
                service => service.KkPos,
                (a, service) => new { a, service })
            .OrderBy(a => a.a.addedService.StartTime)
            .Select(a => new Service
            {
                PatientId = a.a.client.PatientId,
                Firstname = a.a.client.Firstname,
                Lastname = a.a.client.Lastname,
                Street = a.a.client.Street,
                Zipcode = a.a.client.Zipcode,
                City = a.a.client.City,
                StartTime = a.a.addedService.StartTime,
                EndTime = a.a.addedService.EndTime,
                Date = a.a.addedService.Date,
                Name = a.service.Name,
                Id = a.a.addedService.Id,
                Ext1 = a.a.addedService.Ext1,
                Ext2 = a.a.addedService.Ext2,
                Ext3 = a.a.addedService.Ext3,
                Ext4 = a.a.addedService.Ext4
            })
            .ToList();

        if (services != null && services.Count > 0)
        {
            // The first element is the soonest start. Only that element is converted to local
            // time.
            Service? service = services.FirstOrDefault();
            service?.DeepConvertFromUtc(TimeZoneInfo.Local);
            return service;
        }

        return null;
    }

    /// <summary>
    /// Builds the full daily plan for the current staff member: planning and telephone entries on
    /// the chosen day, both with and without a patient, sorted by start time. Any exception is
    /// logged and the list is returned in whatever state it had reached, which may be empty, partly
    /// filled or unsorted.
    /// </summary>
    public async Task<List<Service>> GetOperationalplanList()
    {
        List<Service> result = new List<Service>();
        try
        {
            // These lookups sit inside the try block, so a failure here also ends in the logged,
            // empty result.
            int currentStaffId = await GetCurrentStaffId();
            DateTime choosenDate = await GetChoosenDateForDataBase();

            var servicesTable = GetTable<Service>();
            var clientsTable = GetTable<Client>();
            var addedServices = await GetTable<AddedService>()
                .Where(addedService =>
                    (addedService.ServiceType == (int)ServiceData.ServiceType.Planning || addedService.ServiceType == (int)ServiceData.ServiceType.Telephone) &&
                    addedService.StaffId == currentStaffId
                )
                .ToListAsync();

            // filter by date
            addedServices = addedServices.Where(addedService => addedService.Date.Date == choosenDate.Date).ToList();

            // Get patient services
            var planningKkPosNumbers = addedServices.Select(addedService => addedService.KkPosNr);
            // Each catalogue row is fetched once here and reused by both the patient join and the
            // join for entries without a patient.
            var planningServices = await servicesTable
                .Where(service => planningKkPosNumbers.Contains(service.KkPos))
                .ToListAsync();

            var planningPatientIds = addedServices.Select(addedService => addedService.PatientId);
            // Unlike the single-item lookups, Id here is the entry's RefId, and the plan fields
            // Done, PlanId, IsNew, HasChildren and ServerId are carried along. The join is only
            // enumerated when AddRange consumes it.
            var services = (await clientsTable.Where(client => planningPatientIds.Contains(client.PatientId)).ToListAsync())
                .Join(
                    addedServices,
                    client => client.PatientId,
                    addedService => addedService.PatientId,
                    (client, addedService) => new { client, addedService })
                .Join(
                    planningServices,
                    a => a.addedService.KkPosNr,
                    service => service.KkPos,
                    (a, service) => new Service
                    {
                        ServerId = a.addedService.ServerId,
                        PatientId = a.client.PatientId,
                        Firstname = a.client.Firstname,
                        Lastname = a.client.Lastname,
                        Street = a.client.Street,
                        Zipcode = a.client.Zipcode,
                        City = a.client.City,
                        StartTime = a.addedService.StartTime,
                        EndTime = a.addedService.EndTime,
                        Done = a.addedService.Done,
                        Comment = a.addedService.Comment,
                        HasChildren = a.addedService.HasChildren,
                        KkPos = service.KkPos,
                        Date = a.addedService.Date,
                        Name = service.Name,
                        Id = a.addedService.RefId,
                        IsNew = a.addedService.IsNew,
                        PlanId = a.addedService.PlanId,
                        ServiceType = a.addedService.ServiceType,
                        Ext1 = a.addedService.Ext1,
                        Ext2 = a.addedService.Ext2,
                        Ext3 = a.addedService.Ext3,
                        Ext4 = a.addedService.Ext4
                    });

            // The patient rows are added first. Their position in the list does not matter,
            // because the whole list is re-sorted at the end.
            result.AddRange(services);

            // Get additional services (without patient)
            var servicesWithoutPatient = addedServices
                .Where(a => a.PatientId == 0)
                .Join(
                    planningServices,
                    addedService => addedService.KkPosNr,
                    service => service.KkPos,
                    (addedService, service) => new { addedService, service })
                .Select(a => new Service
                {
                    StartTime = a.addedService.StartTime,
                    EndTime = a.addedService.EndTime,
                    Done = a.addedService.Done,
                    Date = a.addedService.Date,
                    ServiceType = a.addedService.ServiceType,
                    Firstname = a.service.Name,
                    Id = a.addedService.RefId,
                    Comment = a.addedService.Comment,
                    IsNew = a.addedService.IsNew,
                    PlanId = a.addedService.PlanId,
                    HasChildren = a.addedService.HasChildren,
                    KkPos = a.service.KkPos,
                    Ext1 = a.addedService.Ext1,
                    Ext2 = a.addedService.Ext2,
                    Ext3 = a.addedService.Ext3,
                    Ext4 = a.addedService.Ext4
                })
                .ToList();

            // Entries with PatientId 0 carry the catalogue name in Firstname, so they show a label
            // where a patient name would otherwise be.
            result.AddRange(servicesWithoutPatient);

            // Each item is converted on its own, so running in parallel does not affect the
            // result. The final order comes from the sort that follows.
            result.AsParallel().ForAll(service =>
            {
                service.DeepConvertFromUtc(TimeZoneInfo.Local);
            });

            // PlanId breaks ties between entries that share a StartTime. For example, two 08:00
            // entries with PlanId 3 and 7 appear in that order.
            result = result
            .OrderBy(x => x.StartTime)
            .ThenBy(x => x.PlanId)
            .ToList();
        }
        catch (Exception e)
        {
            // The exception goes to the base class logger and is not rethrown. Callers cannot tell
            // a failure apart from an empty day.
            base.Log.LogException("GetOperationalplanList error", e);
        }

        return result;
    }

    /// <summary>
    /// Lists the chosen day's planning and telephone entries for one patient of the current staff
    /// member, joined with catalogue names and sorted by start time.
    /// </summary>
    public async Task<List<Service>> PlanningListByClientId(int patientId)
    {
        List<Service?> result;

        int currentStaffId = await GetCurrentStaffId();
        DateTime choosenDate = await GetChoosenDateForDataBase();

        var servicesTable = GetTable<Service>();
        // The patient is filtered in the database query, so no Client join is needed and no
        // address or name fields are filled.
        var addedServices = await GetTable<AddedService>()
            .Where(addedService =>
                (addedService.ServiceType == (int)ServiceData.ServiceType.Planning || addedService.ServiceType == (int)ServiceData.ServiceType.Telephone) &&
                addedService.PatientId == patientId && addedService.StaffId == currentStaffId
            )
            .ToListAsync();

        // filter by date
        addedServices = addedServices.Where(addedService => addedService.Date.Date == choosenDate.Date).ToList();

        // Get patient services
        var planningKkPosNumbers = addedServices.Select(addedService => addedService.KkPosNr);
        var planningServices = await servicesTable
            .Where(service => planningKkPosNumbers.Contains(service.KkPos))
            .ToListAsync();

        // Id is the entry's RefId, as in GetOperationalplanList. An entry whose KkPosNr has no
        // catalogue row is left out.
        result = addedServices
        .Join(
            planningServices,
            addedService => addedService.KkPosNr,
            service => service.KkPos,
            (addedService, service) => new { addedService, service })
        .OrderBy(a => a.addedService.StartTime)
        .Select(a => new Service
        {
            Id = a.addedService.RefId,
            HasChildren = a.addedService.HasChildren,
            Name = a.service.Name,
            StartTime = a.addedService.StartTime,
            EndTime = a.addedService.EndTime,
            Date = a.addedService.Date,
            Comment = a.addedService.Comment,
            Ext1 = a.addedService.Ext1,
            Ext2 = a.addedService.Ext2,
            Ext3 = a.addedService.Ext3,
            Ext4 = a.addedService.Ext4
        })
        .ToList();

        // The conversion runs after sorting. Each element is converted independently, so the
        // StartTime order set above stays in place.
        result.AsParallel().ForAll(service =>
        {
            service.DeepConvertFromUtc(TimeZoneInfo.Local);
        });

        return result;
    }

    /// <summary>
    /// Searches the billable part of the catalogue through the shared SQL builder.
    /// GetAdminServiceList searches the non-billable part.
    /// </summary>
    public async Task<List<Service>> GetAdditionalServiceList(int key, string filter, bool filterByFunction)
    {
        return await GetServices(key, filter, filterByFunction, true);
    }

    /// <summary>
    /// Lists the additional and telephone-additional entries for one patient of the current staff
    /// member on the chosen day. Only entries that are both new and done are included.
    /// </summary>
    public async Task<List<Service>> GetAdditionalServiceListByClientId(int patientId)
    {
        List<Service?> result;

        int currentStaffId = await GetCurrentStaffId();
        DateTime choosenDate = await GetChoosenDateForDataBase();

        var servicesTable = GetTable<Service>();
        // Unlike the planning lists, this query requires IsNew and Done, so it only returns
        // additional services that have already been recorded.
        var addedServices = await GetTable<AddedService>()
            .Where(addedService =>
                (addedService.ServiceType == (int)ServiceData.ServiceType.Additional || addedService.ServiceType == (int)ServiceData.ServiceType.TelephoneAdditional) &&
                addedService.PatientId == patientId && addedService.StaffId == currentStaffId && addedService.IsNew && addedService.Done
            )
            .ToListAsync();

        // filter by date
        addedServices = addedServices.Where(addedService => addedService.Date.Date == choosenDate.Date).ToList();

        // Get patient services
        var planningKkPosNumbers = addedServices.Select(addedService => addedService.KkPosNr);
        var planningServices = await servicesTable
            .Where(service => planningKkPosNumbers.Contains(service.KkPos))
            .ToListAsync();

        // Id here is the entry's local Id rather than its RefId, and KkPos is included.
        result = addedServices
        .Join(
            planningServices,
            addedService => addedService.KkPosNr,
            service => service.KkPos,
            (addedService, service) => new { addedService, service })
        .OrderBy(a => a.addedService.StartTime)
        .Select(a => new Service
        {
            Id = a.addedService.Id,
            HasChildren = a.addedService.HasChildren,
            Name = a.service.Name,
            StartTime = a.addedService.StartTime,
            EndTime = a.addedService.EndTime,
            Date = a.addedService.Date,
            Comment = a.addedService.Comment,
            KkPos = a.service.KkPos,
            Ext1 = a.addedService.Ext1,
            Ext2 = a.addedService.Ext2,
            Ext3 = a.addedService.Ext3,
            Ext4 = a.addedService.Ext4
        })
        .ToList();

        result.AsParallel().ForAll(service =>
        {
            service.DeepConvertFromUtc(TimeZoneInfo.Local);
        });

        return result;
    }

    /// <summary>
    /// The parameter is matched against the catalogue row's ServerId, not its local Id.
    /// </summary>
    public async Task<Service?> GetServiceById(int id)
    {
        Service? entry = await GetTableQuery<Service>().FirstOrDefaultAsync(x => x.ServerId == id);

        entry?.DeepConvertFromUtc(TimeZoneInfo.Local);

        return entry;
    }

    /// <summary>
    /// Finds an entry by its ServerId and joins it with its catalogue row. It returns null if the
    /// entry is missing or its KkPosNr has no catalogue match.
    /// </summary>
    public async Task<Service?> GetPlanningById(int id)
    {
        var servicesTable = GetTable<Service>();
        var addedServices = await GetTable<AddedService>()
            .Where(addedService => addedService.ServerId == id)
            .ToListAsync();

        var planningKkPosNumbers = addedServices.Select(addedService => addedService.KkPosNr);
        var planningServices = await servicesTable
            .Where(service => planningKkPosNumbers.Contains(service.KkPos))
            .ToListAsync();

        // If several rows share the ServerId, or several catalogue rows share the KkPos, only the
        // first pair the join produces is returned.
        var result = addedServices
        .Join(
            planningServices,
            addedService => addedService.KkPosNr,
            service => service.KkPos,
            (addedService, service) => new Service
            {
                Id = addedService.Id,
                ServerId = addedService.ServerId,
                HasChildren = addedService.HasChildren,
                Name = service.Name,
                StartTime = addedService.StartTime,
                EndTime = addedService.EndTime,
                Date = addedService.Date,
                Comment = addedService.Comment,
                KkPos = service.KkPos,
                Ext1 = addedService.Ext1,
                Ext2 = addedService.Ext2,
                Ext3 = addedService.Ext3,
                Ext4 = addedService.Ext4
            })
        .FirstOrDefault();

        result?.DeepConvertFromUtc(TimeZoneInfo.Local);

        return result;
    }

    /// <summary>
    /// Reads the unit from the first catalogue row found. An empty table gives an empty string,
    /// while a row without a unit can still give null.
    /// </summary>
    public async Task<string?> GetMaterialUnit()
    {
        Service? entry = await GetTableQuery<Service>().FirstOrDefaultAsync();

        return entry != null ? entry?.MaterialUnit : string.Empty;
    }

    public async Task<string?> GetMaterialUnitByKkpos(int kkpos)
    {
        Service? entry = await GetTableQuery<Service>().FirstOrDefaultAsync(x => x.KkPos == kkpos);

        // An unknown kkpos leaves entry null here, and null is returned.
        return entry?.MaterialUnit;
    }

    /// <summary>
    /// Used to check whether a catalogue position has sub-entries.
    /// </summary>
    public async Task<bool> GetHasChildrenBykkpos(int kkpos)
    {
        Service? entry = await GetTableQuery<Service>().FirstOrDefaultAsync(x => x.KkPos == kkpos);

        // A position missing from the catalogue reports no children.
        return entry?.HasChildren ?? false;
    }

    /// <summary>
    /// Returns the first catalogue row with this KkPos, converted to local time, or null if there
    /// is none.
    /// </summary>
    public async Task<Service?> GetServiceByKkPos(int kkpos)
    {
        Service? entry = await GetTableQuery<Service>().FirstOrDefaultAsync(x => x.KkPos == kkpos);

        entry?.DeepConvertFromUtc(TimeZoneInfo.Local);

        return entry;
    }

    /// <summary>
    /// Lists every entry that is new and done for the current staff member, on all days rather than
    /// only the chosen one. It combines entries with a patient and entries without one.
    /// </summary>
    public async Task<List<Service>> GetServicesDoneList()
    {
        int currentStaffId = await GetCurrentStaffId();

        var servicesTable = GetTable<Service>();
        var clientsTable = GetTable<Client>();
        // No date filter is applied, so this returns everything new and done for this staff
        // member.
        var addedServices = await GetTable<AddedService>()
            .Where(addedService => addedService.StaffId == currentStaffId && addedService.IsNew == true && addedService.Done == true)
            .ToListAsync();

        // Get patient services
        var planningKkPosNumbers = addedServices.Select(addedService => addedService.KkPosNr);
        var planningServices = await servicesTable
            .Where(service => planningKkPosNumbers.Contains(service.KkPos))
            .ToListAsync();

        // The joined rows carry Count and the catalogue TimePickerType in addition to the names
        // and times.
        var planningPatientIds = addedServices.Select(addedService => addedService.PatientId);
        var servicesDone = (await clientsTable.Where(client => planningPatientIds.Contains(client.PatientId)).ToListAsync())
            .Join(addedServices, client => client.PatientId, addedService => addedService.PatientId, (client, addedService) => new { client, addedService })
            .Join(
                planningServices,
                a => a.addedService.KkPosNr,
                service => service.KkPos,
                (a, service) => new Service
                {
                    Id = a.addedService.Id,
                    ServerId = a.addedService.ServerId,
                    Firstname = a.client.Firstname,
                    Lastname = a.client.Lastname,
                    StartTime = a.addedService.StartTime,
                    EndTime = a.addedService.EndTime,
                    Done = a.addedService.Done,
                    ServiceType = a.addedService.ServiceType,
                    Date = a.addedService.Date,
                    Name = service.Name,
                    KkPos = service.KkPos,
                    TimePickerType = service.TimePickerType,
                    HasChildren = a.addedService.HasChildren,
                    Count = a.addedService.Count,
                    Ext1 = a.addedService.Ext1,
                    Ext2 = a.addedService.Ext2,
                    Ext3 = a.addedService.Ext3,
                    Ext4 = a.addedService.Ext4
                })
            .ToList();

        // Get additional services (without patient)
        var servicesWithoutPatient = addedServices
            .Where(a => a.PatientId == 0)
            .Join(
                planningServices,
                addedService => addedService.KkPosNr,
                service => service.KkPos,
                (addedService, service) => new { addedService, service })
            .Select(a => new Service
            {
                Id = a.addedService.Id,
                StartTime = a.addedService.StartTime,
                EndTime = a.addedService.EndTime,
                Done = a.addedService.Done,
                ServiceType = a.addedService.ServiceType,
                Date = a.addedService.Date,
                KkPos = a.service.KkPos,
                TimePickerType = a.service.TimePickerType,
                HasChildren = a.addedService.HasChildren,
                Count = a.addedService.Count,
                Firstname = a.service.Name,
                Ext1 = a.addedService.Ext1,
                Ext2 = a.addedService.Ext2,
                Ext3 = a.addedService.Ext3,
                Ext4 = a.addedService.Ext4
            })
            .ToList();

        // Combine the results
        servicesDone.AddRange(servicesWithoutPatient);

        // Conversion happens before sorting, so both the date grouping and the times use local
        // values. An entry just after midnight UTC can land on a different local day.
        foreach (Service? service in servicesDone)
        {
            service.DeepConvertFromUtc(TimeZoneInfo.Local);
        }

        // The result is ordered by local calendar day, then start, then end. For example, two
        // entries on the same day starting at 09:00 are ordered by which one ends first.
        return servicesDone
        .OrderBy(x => x.Date.Date)
        .ThenBy(x => x.StartTime)
        .ThenBy(x => x.EndTime)
        .ToList();
    }

    /// <summary>
    /// filterByFunction defaults to false here. Unless a caller opts in, the admin list is not
    /// limited to the staff member's function.
    /// </summary>
    public async Task<List<Service>> GetAdminServiceList(int key, string filter, bool filterByFunction = false)
    {
        return await GetServices(key, filter, filterByFunction, false);
    }

    /// <summary>
    /// Runs a text search over catalogue rows that have no patient attached, optionally limited by
    /// the key's time-picker group and by the staff member's function. It returns an empty list
    /// when there is no current staff member.
    /// </summary>
    private async Task<List<Service>> GetServices(int key, string filter, bool filterByFunction, bool billable)
    {
        Staff? staff = await GetCurrentStaff();
        List<Service?> services = [];

        if (staff != null)
        {
            // Wrapping the filter in percent signs makes LIKE match it anywhere in the name or
            // KkPos. An empty filter becomes %% and matches any non-null value.
            filter = "%" + filter + "%";

            // Each fragment starts with a tab so that the concatenated pieces stay separated by
            // whitespace.
            string? joinServiceStaffMapping = filterByFunction ? "\tINNER JOIN ServiceStaffMapping mapping ON s.KkPos = mapping.KkPos" : "";
            string? condition = filterByFunction ? "\tAND mapping.Function = ?3" : "";

            // The function value is always passed as the third argument. When filterByFunction is
            // false, no ?3 appears in the query and the value has no effect.
            int function = filterByFunction ? staff.Function : 0;

            string? keyCondition = GetAdminServiceListKeyCondition(key);

            // The parameters are positional: ?1 is the filter, ?2 the billable flag and ?3 the
            // function. GROUP BY s.Name returns one row per distinct name. With key 1, the
            // time-picker condition follows the Billable test.
            var query = "SELECT s.*" +
                    "\tFROM Service s" + joinServiceStaffMapping +
                    "\tWHERE (s.Name LIKE ?1 OR s.KkPos LIKE ?1)" +
                    "\tAND s.PatientId = 0" +
                    "\tAND s.Billable = ?2" + keyCondition + condition +
                    "\tGROUP BY s.Name" +
                    "\tORDER BY s.Name";

            services = await ExecuteQueryAsync<Service>(query, filter, billable, function);

            // These rows get plain ToLocalTime on three fields instead of DeepConvertFromUtc. Each
            // row is changed on its own, and the ORDER BY from the query is kept.
            services.AsParallel().ForAll(service =>
            {
                service.StartTime = service.StartTime.ToLocalTime();
                service.EndTime = service.EndTime.ToLocalTime();
                service.Date = service.Date.ToLocalTime();
            });
        }

        return services;
    }

    /// <summary>
    /// Key 1 keeps rows whose TimePickerType is one of 01, 10 or 11. Key 2 keeps every other value.
    /// Any other key adds no condition. Under SQL comparison rules, a NULL TimePickerType matches
    /// neither key 1 nor key 2.
    /// </summary>
    private static string GetAdminServiceListKeyCondition(int key)
    {
        switch (key)
        {
            case 1:
                return "\tAND (s.TimePickerType == 01 OR s.TimePickerType == 10 OR s.TimePickerType == 11)";
            case 2:
                return "\tAND (s.TimePickerType != 01 AND s.TimePickerType != 10 AND s.TimePickerType != 11)";
            default:
                return string.Empty;
        }
    }
}
