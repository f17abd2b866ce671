/*
 * Reads the app's local SQLite data and returns it as model objects: schedule rows for a staff
 * member, per-client records such as medication, progress notes, vital values and protocols, value
 * lists for selection fields, and push messages. Almost every query runs on a synchronous
 * connection taken from the base class's asynchronous one; only CleanDataBase uses the
 * asynchronous connection. ChoosenDate, CurrentStaff and CurrentClient are shared mutable state
 * that many parameterless methods read, so a caller must select a staff member and a client first,
 * through GetStaffByShortId, GetClientById or the setters. Date and time fields of loaded objects
 * are converted with ToLocalTime before they are returned. All value lists live in one
 * SpinnerModel table, kept apart by the SpinnerTable number in its Type column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common.Sqlite.Services;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using PeltaVex.Core.Models;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;
using MvvmCross;

namespace PeltaVex.Core.Services
{
    /// <summary>
    /// Gets MainConnection from DatabaseAware through the connection service passed to the
    /// constructor. No results are cached, so every call reads the database again.
    /// </summary>
    public class ProvideDataService : DatabaseAware, IProvideDataService
    {
        /// <summary>
        /// Synchronous view of MainConnection, used by every query method except CleanDataBase.
        /// </summary>
        readonly SQLite.SQLiteConnection _sqliteConnection;

        /// <summary>
        /// Crash reporter resolved once in the constructor. GetOperationalplanList and
        /// CarePlanningByCarePlanningId report through it, while GetAdditionalServiceListByClientId
        /// resolves its own instance.
        /// </summary>
        ITallevioCrashlyticsService _crashLogger { get; set; }

        /// <summary>
        /// Day whose data the schedule, medication and service queries return. It starts as today's
        /// date with no time part, and the queries compare against its .Date, so any time part set
        /// later is ignored.
        /// </summary>
        public DateTime ChoosenDate { get; set; }
        /// <summary>
        /// Client whose records the parameterless per-client methods read. It is null until
        /// GetClientById or the setter assigns it, and those methods dereference it without a
        /// check.
        /// </summary>
        public Client CurrentClient { get; set; }
        /// <summary>
        /// Staff member the schedule queries filter on. GetStaffByShortId overwrites it, even with
        /// null when the id is not found, and a null value makes the operation-item methods return
        /// their placeholders.
        /// </summary>
        public Staff CurrentStaff { get; set; }

        public ProvideDataService(IDatabaseConnectionService connectionService)
            : base(connectionService)
        {
            // The cast requires MainConnection to be a SQLiteAsyncConnectionExt. Any other
            // connection type throws InvalidCastException here, and the service is never built.
            _sqliteConnection = ((SQLiteAsyncConnectionExt)MainConnection).SynchronousConnection;
            // DateTime.Now.Date gives midnight of the current local day; for example, 14:35
            // becomes 00:00 of the same day.
            ChoosenDate = DateTime.Now.Date;
            // Resolving from the MvvmCross container here means the crash service must be
            // registered before this constructor runs.
            _crashLogger = Mvx.IoCProvider.Resolve<ITallevioCrashlyticsService>();
        }

        /// <summary>
        /// Empties each table in tablesToRemove in turn, awaiting each delete before the next
        /// starts. A type also listed in tablesExcept is kept, and a null tablesExcept means every
        /// listed table is emptied. Example: removing [A, B, C] except [B] clears A and C. Only
        /// rows are deleted; the tables themselves remain.
        /// </summary>
        public async System.Threading.Tasks.Task CleanDataBase(IList<Type> tablesToRemove, IList<Type> tablesExcept = null)
        {
            foreach (var type in tablesToRemove)
            {
                // Contains compares Type objects by equality, so the exception list must hold
                // exactly the same types, not base or derived ones.
                if (tablesExcept == null || !tablesExcept.Contains(type))
                    await MainConnection.DeleteAllAsync(type);
            }
        }

        public Staff GetStaffByShortId(int id)
        {
            // FirstOrDefault yields null when no Staff has this Id, and that null replaces any
            // earlier CurrentStaff.
            CurrentStaff = _sqliteConnection.Table<Staff>().FirstOrDefault(x => x.Id == id);
            return CurrentStaff;
        }

        /// <summary>
        /// Returns the staff member's Nickname, or an empty string when the row is missing or the
        /// lookup throws. Exceptions are swallowed here; the result is null only if the stored
        /// Nickname itself is null.
        /// </summary>
        public string GetInitialsByStaffId(int id)
        {
            Staff staffmodel = null;
            try
            {
                staffmodel = _sqliteConnection.Table<Staff>().FirstOrDefault(x => x.Id == id);
            }
            catch (Exception)
            { }
            if (staffmodel != null)
                return staffmodel.Nickname;
            return string.Empty;
        }

        public Client GetClientById(int id)
        {
            // First throws InvalidOperationException when no client has this PatientId. The throw
            // happens before the assignment, so CurrentClient keeps its previous value in that
            // case.
            CurrentClient = _sqliteConnection.Table<Client>().First(x => x.PatientId == id);
            return CurrentClient;
        }

        /// <summary>
        /// Finds the CurrentStaff service running at this moment on ChoosenDate. It requires
        /// StartTime &lt;= now &lt;= EndTime and ServiceType 1 or 2, and joins to Client by
        /// PatientId and to Service by KkPosNr = KkPos. When several services overlap, the earliest
        /// start wins. With no staff or no match it returns a placeholder whose PatientId is -1 and
        /// whose Firstname is emptyText.
        /// </summary>
        public Service CurrentOperationItem(string emptyText)
        {
            if (CurrentStaff != null)
            {
                var now = DateTime.Now;
                // Positional ? placeholders bind to the array in order: the date, now twice, the
                // staff id, then the two service types. Reordering the conditions means reordering
                // the array to match.
                List<Service> serviceTemp = _sqliteConnection.Query<Service>("SELECT Client.PatientId, Client.Firstname, Client.Lastname, AddedService.StartTime, AddedService.EndTime, AddedService.Date, Service.Name, AddedService.Id FROM AddedService, Service, Client WHERE Client.PatientId = AddedService.PatientId AND AddedService.Date = ? AND AddedService.StartTime <= ? AND AddedService.EndTime >= ? AND AddedService.StaffId = ? AND (AddedService.ServiceType = ? OR AddedService.ServiceType = ?) AND AddedService.KkPosNr = Service.KkPos ORDER BY AddedService.StartTime", new object[] { ChoosenDate.Date, now, now, CurrentStaff.Id, 1, 2 });
                if (serviceTemp.Count > 0)
                {
                    var first = serviceTemp.First();
                    // Only the returned row is converted to local time, because the rest of the
                    // list is discarded.
                    first.StartTime = first.StartTime.ToLocalTime();
                    first.EndTime = first.EndTime.ToLocalTime();
                    first.Date = first.Date.ToLocalTime();

                    return first;
                }
            }
            // In the placeholder, Done is true and all three times equal midnight today, giving an
            // empty span.
            return new Service { PatientId = -1, Firstname = emptyText, Lastname = "", Name = "", Date = DateTime.Today, StartTime = DateTime.Today, Done = true, EndTime = DateTime.Today };
        }

        /// <summary>
        /// Works like CurrentOperationItem, but picks the first service starting strictly after now
        /// and also returns the client's Street, Zipcode and City. A service already running is
        /// excluded, because the condition is StartTime &gt; now.
        /// </summary>
        public Service NextOperationItem(string emptyText)
        {
            if (CurrentStaff != null)
            {
                var now = DateTime.Now;
                var serviceTemp = _sqliteConnection.Query<Service>("SELECT Client.PatientId, Client.Firstname, Client.Lastname, Client.Street, Client.Zipcode, Client.City, AddedService.StartTime,AddedService.EndTime, AddedService.Date, Service.Name, AddedService.Id FROM AddedService, Service, Client WHERE Client.PatientId = AddedService.PatientId AND AddedService.Date = ? AND AddedService.StartTime > ? AND AddedService.StaffId = ? AND (AddedService.ServiceType = ? OR AddedService.ServiceType = ?) AND AddedService.KkPosNr = Service.KkPos ORDER BY AddedService.StartTime", new object[] { ChoosenDate.Date, now, CurrentStaff.Id, 1, 2 });
                if (serviceTemp.Count > 0)
                {
                    var first = serviceTemp.First();
                    first.StartTime = first.StartTime.ToLocalTime();
                    first.EndTime = first.EndTime.ToLocalTime();
                    first.Date = first.Date.ToLocalTime();

                    return first;
                }
            }
            // The address fields are set to empty strings so that none of them is null in the
            // placeholder.
            return new Service { PatientId = -1, Firstname = emptyText, Lastname = "", Name = "", Date = DateTime.Today, StartTime = DateTime.Today, Street = "", Zipcode = "", City = "", Done = true, EndTime = DateTime.Today };
        }

        /// <summary>
        /// sqlite-net turns Contains into a LIKE '%…%' test, which SQLite applies
        /// case-insensitively for ASCII letters. A client matches when either name contains filter,
        /// and results are sorted by last name. An empty filter matches every client whose names
        /// are not null.
        /// </summary>
        public List<Client> ClientMatchingLastnameList(string filter)
        {
            return (_sqliteConnection.Table<Client>().Where(x => x.Lastname.Contains(filter) || x.Firstname.Contains(filter)).OrderBy(x => x.Lastname)).ToList();
        }

        /// <summary>
        /// Builds the day plan for CurrentStaff on ChoosenDate from two queries merged into one
        /// list. The first returns services tied to a client; the second returns services with
        /// PatientId 0 and no client, where Service.Name is returned in the Firstname column so
        /// both kinds carry text in Firstname. Any exception, including one from a null
        /// CurrentStaff, is reported to the crash logger and yields an empty list instead of
        /// propagating.
        /// </summary>
        public List<Service> GetOperationalplanList()
        {
            var clientList = new List<Service>();
            try
            {
                // The breadcrumb and custom keys are recorded before the queries, so a report
                // raised by a later failure carries them.
                _crashLogger.LogMessage("GetOperationalplanList error");

                _crashLogger.SetCustomKey("GetOperationalplanList.CurrentProgress.isNull", _sqliteConnection == null);
                _crashLogger.SetCustomKey("GetOperationalplanList.ChoosenDate.isNull", ChoosenDate == null);

                // Here the service-type values come before the date and staff id because the
                // ServiceType test is written first in the WHERE clause, and the array must follow
                // that order.
                List<Service> clientTemp = _sqliteConnection.Query<Service>("SELECT Client.PatientId, Client.Firstname, Client.Lastname, Client.Street, Client.Zipcode, Client.City, AddedService.StartTime,AddedService.EndTime, AddedService.Done, AddedService.Comment, AddedService.HasChildren, Service.KkPos, AddedService.Date, Service.Name, AddedService.Id, AddedService.IsNew, AddedService.PlanId, AddedService.ServiceType FROM Client, Service, AddedService WHERE Client.PatientId = AddedService.PatientId AND (AddedService.ServiceType = ? OR AddedService.ServiceType = ?) AND AddedService.Date = ? AND AddedService.StaffId = ? AND AddedService.KkPosNr = Service.KkPos ORDER BY AddedService.StartTime", new object[] { 1, 2, ChoosenDate.Date, CurrentStaff.Id });
                // This query has no Client table, so Lastname and the address fields keep their
                // model defaults. Only Firstname gets a value, the service name, through the
                // alias.
                List<Service> clientTemp2 = _sqliteConnection.Query<Service>("SELECT AddedService.StartTime,AddedService.EndTime, AddedService.Done, AddedService.Date, AddedService.ServiceType, Service.Name as 'Firstname', AddedService.Id, AddedService.Comment, AddedService.IsNew, AddedService.PlanId, AddedService.HasChildren, Service.KkPos FROM Service, AddedService WHERE AddedService.PatientId = 0 AND (AddedService.ServiceType = ? OR AddedService.ServiceType = ?) AND AddedService.Date = ? AND AddedService.StaffId = ? AND AddedService.KkPosNr = Service.KkPos ORDER BY AddedService.StartTime", new object[] { 1, 2, ChoosenDate.Date, CurrentStaff.Id });
                // The merged list is re-sorted below, because each query was ordered only within
                // itself.
                clientTemp.AddRange(clientTemp2);
                foreach (var service in clientTemp)
                {
                    service.StartTime = service.StartTime.ToLocalTime();
                    service.EndTime = service.EndTime.ToLocalTime();
                    service.Date = service.Date.ToLocalTime();
                }
                _crashLogger.SetCustomKey("GetOperationalplanList.planning.isNull", clientTemp == null);
                // Sorting by StartTime, then PlanId, interleaves both groups by time. Example: a
                // client row at 08:00 with PlanId 5 and a no-client row at 08:00 with PlanId 2
                // come out with the no-client row first.
                clientList = clientTemp.OrderBy(x => x.StartTime).ThenBy(x => x.PlanId).ToList();
            }
            catch (Exception ex)
            {
                _crashLogger.LogException("GetOperationalplanList error", ex);

            }
            return clientList;
        }

        /// <summary>
        /// Lists the services of CurrentClient handled by CurrentStaff on ChoosenDate with
        /// ServiceType 1 or 2, earliest first. Only Id, HasChildren, Name, the times, Date and
        /// Comment are filled; other Service fields keep their defaults. Both CurrentClient and
        /// CurrentStaff must be set, because they are dereferenced without checks.
        /// </summary>
        public List<Service> PlanningListByClientId()
        {
            var serviceList = _sqliteConnection.Query<Service>("SELECT AddedService.Id, AddedService.HasChildren, Service.Name, AddedService.StartTime, AddedService.EndTime, AddedService.Date, AddedService.Comment FROM Service, AddedService WHERE AddedService.PatientId = ? AND (AddedService.ServiceType = ? OR AddedService.ServiceType = ?) AND AddedService.Date = ? AND AddedService.StaffId = ? AND AddedService.KkPosNr = Service.KkPos ORDER BY AddedService.StartTime", new object[] { CurrentClient.PatientId, 1, 2, ChoosenDate.Date, CurrentStaff.Id });
            foreach (var serviceTemp in serviceList)
            {
                serviceTemp.StartTime = serviceTemp.StartTime.ToLocalTime();
                serviceTemp.EndTime = serviceTemp.EndTime.ToLocalTime();
                serviceTemp.Date = serviceTemp.Date.ToLocalTime();
            }
            return serviceList;
        }

        /// <summary>
        /// Returns the RaiServiceCode rows linked to one added service through AddedRaiServiceCode,
        /// matching planningId against RefServiceId. An id with no links gives an empty list.
        /// </summary>
        public List<RaiServiceCode> GetPlanningChildrenListByPlanningId(int planningId)
        {
            return _sqliteConnection.Query<RaiServiceCode>("SELECT RaiServiceCode.* FROM RaiServiceCode, AddedRaiServiceCode WHERE AddedRaiServiceCode.RefRaiId = RaiServiceCode.Id AND AddedRaiServiceCode.RefServiceId = ?", new object[] { planningId });

        }

        /// <summary>
        /// Returns medications of CurrentClient whose StopDate is on or after ChoosenDate, sorted
        /// by Drug. StopDate is compared as stored and is not converted; only BeginDate is
        /// converted to local time.
        /// </summary>
        public List<Medication> MedicationListByClientId()
        {
            var medicationList = (_sqliteConnection.Table<Medication>().Where(x => x.PatientId == CurrentClient.PatientId && x.StopDate >= ChoosenDate.Date).OrderBy(x => x.Drug)).ToList();
            foreach (var medication in medicationList)
            {
                medication.BeginDate = medication.BeginDate.ToLocalTime();
            }
            return medicationList;
        }

        public Medication GetMedicationById(int id)
        {
            // First throws InvalidOperationException when the id does not exist.
            var medication = _sqliteConnection.Table<Medication>().First(x => x.Id == id);
            medication.BeginDate = medication.BeginDate.ToLocalTime();
            return medication;
        }

        /// <summary>
        /// Returns all care-planning rows of CurrentClient, with ordering requested on Point and
        /// Date; each Date is converted to local time.
        /// </summary>
        public List<CarePlanning> CarePlanningListByClientId()
        {
            var CarePlanningList = (_sqliteConnection.Table<CarePlanning>().Where(x => x.PatientId == CurrentClient.PatientId).OrderBy(x => x.Point).OrderBy(x => x.Date)).ToList();
            foreach (var careplaning in CarePlanningList)
            {
                careplaning.Date = careplaning.Date.ToLocalTime();
            }
            return CarePlanningList;
        }

        /// <summary>
        /// Returns null both when the id is missing and when the lookup throws. Only the exception
        /// case is logged.
        /// </summary>
        public CarePlanning CarePlanningByCarePlanningId(int id)
        {
            try
            {
                var careplaning = _sqliteConnection.Table<CarePlanning>().FirstOrDefault(x => x.Id == id);
                if (careplaning != null)
                    careplaning.Date = careplaning.Date.ToLocalTime();
                return careplaning;
            }
            catch (Exception ex)
            {
                _crashLogger.LogException("CarePlanningByCarePlanningId error", ex);
                return null;
            }
        }

        /// <summary>
        /// Searches Service rows with Billable set to true. GetServices explains how key, filter
        /// and filterByFunction narrow the result.
        /// </summary>
        public List<Service> GetAdditionalServiceList(int key, string filter, bool filterByFunction)
        {
            return GetServices(key, filter, filterByFunction, true);
        }

        /// <summary>
        /// Lists the ServiceType 3 or 4 entries of CurrentClient recorded for CurrentStaff on
        /// ChoosenDate that are both IsNew and Done. It returns all AddedService columns plus
        /// Service.Name and Service.KkPos. The crash keys are set first, so if a null CurrentClient
        /// or CurrentStaff makes the query throw, the report shows which one was null. The
        /// exception itself is not caught here.
        /// </summary>
        public List<Service> GetAdditionalServiceListByClientId()
        {
            var crashService = Mvx.IoCProvider.Resolve<ITallevioCrashlyticsService>();

            crashService.LogMessage("GetAdditionalServiceListByClientId");

            crashService.SetCustomKey("GetAdditionalServiceListByClientId.CurrentClient.isNull", CurrentClient == null);
            crashService.SetCustomKey("GetAdditionalServiceListByClientId.ChoosenDate.isNull", ChoosenDate == null);
            crashService.SetCustomKey("GetAdditionalServiceListByClientId.CurrentStaff.isNull", CurrentStaff == null);

            // In SQLite a bare column in WHERE is true when it is nonzero, so AddedService.IsNew
            // and AddedService.Done select rows where both flags are set.
            var serviceList = _sqliteConnection.Query<Service>("SELECT AddedService.*, Service.Name, Service.KkPos FROM Service, AddedService WHERE AddedService.PatientId = ? AND (AddedService.ServiceType = ? OR AddedService.ServiceType = ?) AND AddedService.Date = ? AND AddedService.StaffId = ? AND AddedService.KkPosNr = Service.KkPos AND AddedService.IsNew AND AddedService.Done ORDER BY AddedService.StartTime", new object[] { CurrentClient.PatientId, 3, 4, ChoosenDate.Date, CurrentStaff.Id });

            foreach (var service in serviceList)
            {
                service.StartTime = service.StartTime.ToLocalTime();
                service.EndTime = service.EndTime.ToLocalTime();
                service.Date = service.Date.ToLocalTime();
            }
            return serviceList;
        }

        /// <summary>
        /// Returns the RaiServiceCode rows mapped to itemKkPos through RaiSpitexServiceCode and
        /// allowed for CurrentStaff's Function through RaiCodeFunction, sorted by Designation. With
        /// no CurrentStaff it returns an empty list without querying.
        /// </summary>
        public List<RaiServiceCode> GetAdditionalServiceChildrenList(int itemKkPos)
        {
            var raiServiceList = new List<RaiServiceCode>();
            if (CurrentStaff != null)
                raiServiceList = _sqliteConnection.Query<RaiServiceCode>("SELECT RaiServiceCode.* FROM RaiServiceCode, RaiSpitexServiceCode, RaiCodeFunction WHERE RaiSpitexServiceCode.KkPos == ? AND RaiSpitexServiceCode.RaiId == RaiServiceCode.Id AND RaiServiceCode.Id == RaiCodeFunction.RaiId AND RaiCodeFunction.Function == ? ORDER BY RaiServiceCode.Designation", new object[] { itemKkPos, CurrentStaff.Function });
            return raiServiceList;
        }

        public List<RaiServiceCode> GetAdditionalServiceChildrenListWithoutRaiFunction(int itemKkPos)
        {
            // Uses the same KkPos mapping without the function filter. GROUP BY Designation keeps
            // one row per designation, so codes sharing a designation collapse into one row whose
            // other columns SQLite takes from any one of them.
            return _sqliteConnection.Query<RaiServiceCode>("SELECT RaiServiceCode.* FROM RaiServiceCode, RaiSpitexServiceCode WHERE RaiSpitexServiceCode.KkPos == ? AND RaiSpitexServiceCode.RaiId == RaiServiceCode.Id GROUP BY RaiServiceCode.Designation ORDER BY RaiServiceCode.Designation", new object[] { itemKkPos });
        }

        /// <summary>
        /// Returns the codes recorded for one added service (RefServiceId = serviceId) that also
        /// map to itemKkPos. The AddedRaiServiceCode columns are read into RaiServiceCode by
        /// matching column names, and Designation comes from RaiServiceCode. A code mapped to the
        /// KkPos by more than one row appears once per mapping row.
        /// </summary>
        public List<RaiServiceCode> GetAdditionalServiceChildrenListByClientId(int serviceId, int itemKkPos)
        {
            return _sqliteConnection.Query<RaiServiceCode>("SELECT RaiServiceCode.Designation, AddedRaiServiceCode.* FROM RaiServiceCode, AddedRaiServiceCode, RaiSpitexServiceCode WHERE AddedRaiServiceCode.RefServiceId = ? AND AddedRaiServiceCode.RefRaiId = RaiServiceCode.Id AND RaiServiceCode.Id = RaiSpitexServiceCode.RaiId AND RaiSpitexServiceCode.KkPos = ? ORDER BY RaiServiceCode.Designation", new object[] { serviceId, itemKkPos });
        }

        /// <summary>
        /// The id must exist: the result is dereferenced with no null check, so a missing row ends
        /// in NullReferenceException.
        /// </summary>
        public Service GetServiceById(int id)
        {
            Service service = _sqliteConnection.Table<Service>().FirstOrDefault(x => x.Id == id);
            service.StartTime = service.StartTime.ToLocalTime();
            service.EndTime = service.EndTime.ToLocalTime();
            service.Date = service.Date.ToLocalTime();
            return service;
        }

        /// <summary>
        /// Reads one AddedService row together with its Service name, exposing AddedService.KkPosNr
        /// under the name KkPos so it fills the model's KkPos field. As with GetServiceById, the id
        /// must exist.
        /// </summary>
        public Service GetPlanningById(int id)
        {
            Service service = _sqliteConnection.Query<Service>("SELECT AddedService.*, Service.Name, AddedService.KkPosNr AS 'KkPos'FROM Service, AddedService WHERE Service.KkPos = AddedService.KkPosNr AND AddedService.Id = ?", new object[] { id }).FirstOrDefault();
            service.StartTime = service.StartTime.ToLocalTime();
            service.EndTime = service.EndTime.ToLocalTime();
            service.Date = service.Date.ToLocalTime();
            return service;
        }

        /// <summary>
        /// Takes the first Service with this KkPos. A KkPos with no row raises
        /// NullReferenceException on the property read.
        /// </summary>
        public string GetMaterialUnitByKkpos(int kkpos)
        {
            var service = _sqliteConnection.Table<Service>().FirstOrDefault(x => x.KkPos == kkpos);
            return service.MaterialUnit;
        }

        /// <summary>
        /// Uses the same lookup as GetMaterialUnitByKkpos but returns the HasChildren flag of the
        /// first match.
        /// </summary>
        public bool GetHasChildrenBykkpos(int kkpos)
        {
            var service = _sqliteConnection.Table<Service>().FirstOrDefault(x => x.KkPos == kkpos);
            return service.HasChildren;
        }

        /// <summary>
        /// Several Service rows can share a KkPos; the first one the table returns is used, and it
        /// must exist.
        /// </summary>
        public Service GetServiceByKkPos(int kkpos)
        {
            Service service = _sqliteConnection.Table<Service>().FirstOrDefault(x => x.KkPos == kkpos);
            service.StartTime = service.StartTime.ToLocalTime();
            service.EndTime = service.EndTime.ToLocalTime();
            service.Date = service.Date.ToLocalTime();
            return service;
        }

        /// <summary>
        /// The id must exist in AddedService; its three time fields are converted to local time
        /// before it is returned.
        /// </summary>
        public AddedService GetAddedServiceById(int id)
        {
            var addedService = _sqliteConnection.Table<AddedService>().FirstOrDefault(x => x.Id == id);
            addedService.StartTime = addedService.StartTime.ToLocalTime();
            addedService.EndTime = addedService.EndTime.ToLocalTime();
            addedService.Date = addedService.Date.ToLocalTime();
            return addedService;
        }

        /// <summary>
        /// Returns null both for an empty AddedRaiServiceCode table and for an id that is not
        /// present.
        /// </summary>
        public AddedRaiServiceCode GetAddedRaiServiceCodeById(int id)
        {
            var addedRaiService = _sqliteConnection.Table<AddedRaiServiceCode>();
            if (addedRaiService.Any())
            {
                return addedRaiService.FirstOrDefault(x => x.Id == id);
            }
            return null;
        }

        /// <summary>
        /// Requires CurrentClient to be set; the work is done in GetProgressListForClientId.
        /// </summary>
        public List<Progress> GetProgressListForCurrentClient()
        {
            return GetProgressListForClientId(CurrentClient.PatientId);
        }

        /// <summary>
        /// Loads a client's progress entries newest first, by Date and then by Id for equal dates.
        /// Each entry is joined to its Catchphrase through Ext1 = Catchphrase.Id, so an entry whose
        /// Ext1 matches no catchphrase is left out. Catchphrase.Designation is returned in the
        /// Catchphrase field and Ext2 in CpColor, with an empty Ext2 replaced by '1'. Each entry
        /// gets an empty Images list and an ImageCount from GetImageCountForProgress, which runs
        /// two count queries per entry.
        /// </summary>
        List<Progress> GetProgressListForClientId(int patientId)
        {
            List<Progress> progressList = _sqliteConnection.Query<Progress>("SELECT Progress.*, Catchphrase.Designation AS 'Catchphrase', (case when Catchphrase.Ext2 = '' THEN '1'  ELSE Catchphrase.Ext2 END) AS 'CpColor' FROM Progress, Catchphrase WHERE Progress.PatientId = ? AND Progress.Ext1 == Catchphrase.Id ORDER BY Progress.Date DESC, Progress.Id DESC", new object[] { patientId });
            foreach (var progressList_item in progressList)
            {
                progressList_item.Images = new List<Image>();
                progressList_item.ImageCount = GetImageCountForProgress(progressList_item);
                progressList_item.Date = progressList_item.Date.ToLocalTime();
            }
            return progressList;
        }

        public List<Image> GetImagesforProgess(Progress progress)
        {
            return GetImagesforProgress(progress.Id);
        }

        /// <summary>
        /// GetAllWithChildren from SQLiteNetExtensions loads every Image with its relationships,
        /// and the ProgressId filter runs afterwards in memory. Cost therefore grows with the whole
        /// Image table, not with one progress entry.
        /// </summary>
        public List<Image> GetImagesforProgress(int progressId)
        {
            return _sqliteConnection.GetAllWithChildren<Image>().Where(x => x.ProgressId == progressId).ToList();
        }

        public Progress GetProgress(int progressId)
        {
            // Follows the same pattern: all Progress rows load with their children before the Id
            // filter runs. The result is null when the id is absent.
            return _sqliteConnection.GetAllWithChildren<Progress>().Where(x => x.Id == progressId).FirstOrDefault();
        }

        /// <summary>
        /// Adds the Image rows stored for the entry to the ProgressPicture rows with IsDownloaded
        /// '0'. Example: 2 Image rows and 3 such ProgressPicture rows give 5.
        /// </summary>
        public int GetImageCountForProgress(Progress progress)
        {
            var noDownloadedQuery = "select count(*) from Image where ProgressId = ?";
            int imageCountNoDownload = _sqliteConnection.CreateCommand(noDownloadedQuery, progress.Id).ExecuteScalar<int>();

            var downloadedQuery = "select count(*) from ProgressPicture where ProgressId = ? AND IsDownloaded = '0'";//Images not yet downloaded
            int imageCountDownloaded = _sqliteConnection.CreateCommand(downloadedQuery, progress.Id).ExecuteScalar<int>();
            var sum = imageCountNoDownload + imageCountDownloaded;
            return sum;
        }

        /// <summary>
        /// Returns text bricks sorted by TextBrick in the SQL query.
        /// </summary>
        public List<ProgressBricks> GetProgressBricksList()
        {
            return (_sqliteConnection.Table<ProgressBricks>().OrderBy(x => x.TextBrick)).ToList();
        }

        public List<Catchphrase> GetCatchpraseList()
        {
            return (_sqliteConnection.Table<Catchphrase>().OrderBy(x => x.Designation)).ToList();
        }

        /// <summary>
        /// Runs a case-insensitive substring search over catchphrases in Designation order: the
        /// first one containing designation wins, and 0 means none matched. Example: with
        /// "Mobility" and "Pain" stored, "ain" returns Pain's Id, while "i" returns Mobility's Id
        /// because it sorts first. ToLower uses the current culture.
        /// </summary>
        public int GetCatchpraseId(string designation)
        {
            var list = GetCatchpraseList();
            var catchphrase = list.FirstOrDefault(catchphrase => catchphrase.Designation.ToLower().Contains(designation.ToLower()));
            if (catchphrase == null)
                return 0;
            return catchphrase.Id;
        }

        /// <summary>
        /// Lists every entry for CurrentStaff that is both new and done, on all dates rather than
        /// only ChoosenDate. It merges a client-joined query with a PatientId 0 query in which
        /// Service.Name fills Firstname. The merged list is converted to local time, then sorted by
        /// Date, StartTime and EndTime.
        /// </summary>
        public List<Service> GetServicesDoneList()
        {
            List<Service> serviceList = _sqliteConnection.Query<Service>("SELECT Client.Firstname, Client.Lastname, AddedService.StartTime, AddedService.EndTime, AddedService.Done, AddedService.ServiceType, AddedService.Date, Service.Name, Service.KkPos, AddedService.Id, AddedService.HasChildren, AddedService.Count FROM Client, Service, AddedService WHERE Client.PatientId = AddedService.PatientId AND AddedService.KkPosNr = Service.KkPos AND AddedService.StaffId = ? AND AddedService.IsNew AND AddedService.Done", new object[] { CurrentStaff.Id });
            // The column is written KkposNr here; SQLite matches column names case-insensitively,
            // so this refers to the same KkPosNr column.
            List<Service> serviceList2 = _sqliteConnection.Query<Service>("SELECT AddedService.StartTime, AddedService.EndTime, AddedService.Done, AddedService.ServiceType, AddedService.Date, Service.KkPos, AddedService.Id, AddedService.HasChildren, AddedService.Count, Service.Name as 'Firstname' FROM Service, AddedService WHERE AddedService.PatientId = 0 AND AddedService.KkposNr = Service.KkPos AND AddedService.StaffId = ? AND AddedService.IsNew AND AddedService.Done", new object[] { CurrentStaff.Id });


            serviceList.AddRange(serviceList2);
            foreach (var service in serviceList)
            {
                service.StartTime = service.StartTime.ToLocalTime();
                service.EndTime = service.EndTime.ToLocalTime();
                service.Date = service.Date.ToLocalTime();
            }
            return serviceList.OrderBy(x => x.Date).ThenBy(x => x.StartTime).ThenBy(x => x.EndTime).ToList();
        }

        /// <summary>
        /// Runs the same query as GetAdditionalServiceChildrenListByClientId.
        /// </summary>
        public List<RaiServiceCode> GetServicesDoneChildrenList(int serviceId, int itemKkPos)
        {
            return _sqliteConnection.Query<RaiServiceCode>("SELECT RaiServiceCode.Designation, AddedRaiServiceCode.* FROM RaiServiceCode, AddedRaiServiceCode, RaiSpitexServiceCode WHERE AddedRaiServiceCode.RefServiceId = ? AND AddedRaiServiceCode.RefRaiId = RaiServiceCode.Id AND RaiServiceCode.Id = RaiSpitexServiceCode.RaiId AND RaiSpitexServiceCode.KkPos = ? ORDER BY RaiServiceCode.Designation", new object[] { serviceId, itemKkPos });
        }

        public List<RaiServiceCode> GetCarePlanningServices()
        {
            // Returns the whole RaiServiceCode table, unsorted.
            return _sqliteConnection.Table<RaiServiceCode>().ToList();
        }

        /// <summary>
        /// Parses the leading number of a description as a RaiServiceCode Id. "42 Wound care"
        /// splits into "42", "Wound" and "care", so Id 42 is looked up. A non-numeric first word
        /// returns null. An empty or all-space string leaves no word, so str[0] throws
        /// IndexOutOfRangeException.
        /// </summary>
        public RaiServiceCode GetServiceDescriptionById(string servicePlanningDescription)
        {
            var str = servicePlanningDescription.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var id = 0;
            var parsesuccess = Int32.TryParse(str[0], out id);
            if (parsesuccess)
            {
                return _sqliteConnection.Table<RaiServiceCode>().FirstOrDefault(el => el.Id == id);
            }
            return null;
        }

        public List<Service> GetAdminServiceList(int key, string filter, bool filterByFunction = false)
        {
            return GetServices(key, filter, filterByFunction, false);
        }

        /// <summary>
        /// Searches Service rows with PatientId 0 and the given Billable flag whose Name or KkPos
        /// contains filter. The key optionally narrows them by TimePickerType, and filterByFunction
        /// narrows them by CurrentStaff's Function through ServiceStaffMapping. GROUP BY s.Name
        /// keeps one row per name, sorted by name.
        /// </summary>
        List<Service> GetServices(int key, string filter, bool filterByFunction, bool billable)
        {
            // Wrapping in % turns the text into a LIKE pattern for a substring match; any % or _
            // in the input also acts as a wildcard.
            filter = $"%{filter}%";

            // Each fragment starts with a tab, which keeps the concatenated pieces separated in
            // the SQL text.
            var join = filterByFunction ? "	INNER JOIN ServiceStaffMapping mapping ON s.KkPos = mapping.KkPos" : "";
            var functionCondition = filterByFunction ? "	AND mapping.Function = ?3" : "";
            // CurrentStaff is read only when filtering by function. Otherwise 0 fills the third
            // parameter slot, which the query then does not reference.
            var function = filterByFunction ? CurrentStaff.Function : 0;
            var keyCondition = GetAdminServiceListKeyCondition(key);

            var query =
                  "SELECT s.*"
                + "	FROM Service s"
                + join
                + "	WHERE (s.Name LIKE ?1 OR s.KkPos LIKE ?1)"
                + "	AND s.PatientId = 0"
                + "	AND s.Billable = ?2"
                + keyCondition
                + functionCondition
                + "	GROUP BY s.Name"
                + "	ORDER BY s.Name";
            // Numbered parameters ?1, ?2 and ?3 map to array positions 1, 2 and 3, which lets ?1
            // appear twice with one value. Example: filter "bath", billable true and
            // filterByFunction true with staff Function 3 bind ?1 = "%bath%", ?2 = true and ?3 =
            // 3.
            var serviceList = _sqliteConnection.Query<Service>(query, new object[] { filter, billable, function });
            foreach (var service in serviceList)
            {
                service.StartTime = service.StartTime.ToLocalTime();
                service.EndTime = service.EndTime.ToLocalTime();
                service.Date = service.Date.ToLocalTime();
            }
            return serviceList;
        }

        /// <summary>
        /// Key 1 keeps services whose TimePickerType is 1, 10 or 11 (01 is the integer 1 in SQL),
        /// key 2 keeps all others, and any other key adds no condition. A NULL TimePickerType fails
        /// both the == and != tests, so such rows appear only when no key condition is added.
        /// </summary>
        private static string GetAdminServiceListKeyCondition(int key)
        {
            switch (key)
            {
                case 1:
                    return "	AND (s.TimePickerType == 01 OR s.TimePickerType == 10 OR s.TimePickerType == 11)";

                case 2:
                    return "	AND (s.TimePickerType != 01 AND s.TimePickerType != 10 AND s.TimePickerType != 11)";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the CurrentStaff AddedService that is Done and IsNew, has an empty Count, and
        /// ends last on or before ChoosenDate. The SQL filter on Date narrows the rows first. The
        /// local date of EndTime is then checked again in memory, so a row whose local end lands
        /// after ChoosenDate is dropped even if its Date passes. When there are no matching rows,
        /// Last throws, as does a null CurrentStaff earlier; both end in a placeholder whose
        /// EndTime is now and whose Done is false.
        /// </summary>
        public AddedService GetLastDoneAndNewServiceOfTheDay()
        {
            try
            {
                var serviceList = _sqliteConnection.Table<AddedService>().Where(x => x.Date <= ChoosenDate.Date && x.StaffId == CurrentStaff.Id && x.Count == "" && x.Done == true && x.IsNew == true).ToList()
                    .Select(addedService => new
                    {
                        addedService,
                        localEndTime = addedService.EndTime.ToLocalTime().Date
                    }).Where(b => b.localEndTime <= ChoosenDate.Date).Select(b => b.addedService).ToList();

                foreach (var service in serviceList)
                {
                    service.StartTime = service.StartTime.ToLocalTime();
                    service.EndTime = service.EndTime.ToLocalTime();
                    service.Date = service.Date.ToLocalTime();
                }
                // OrderBy followed by Last picks the latest EndTime, with ties broken by the later
                // StartTime. Example: rows ending 10:00, 12:30 and 12:30 with the last two
                // starting 11:00 and 12:00 yield the 12:00 to 12:30 row.
                var last = serviceList.OrderBy(x => x.EndTime).ThenBy(x => x.StartTime).Last();
                return last;
            }
            catch (Exception)
            {
                return new AddedService { EndTime = DateTime.Now, Done = false };
            }
        }

        /// <summary>
        /// Returns vital values of CurrentClient newest first; equal dates fall back to the higher
        /// Id first.
        /// </summary>
        public List<Vitalvalues> GetVitalvalueListByClientId()
        {
            var vitalvalueList = (_sqliteConnection.Table<Vitalvalues>().Where(x => x.PatientId == CurrentClient.PatientId).OrderByDescending(x => x.Date).ThenByDescending(x => x.Id)).ToList();
            foreach (var vitalvalue in vitalvalueList)
            {
                vitalvalue.Date = vitalvalue.Date.ToLocalTime();
            }
            return vitalvalueList;
        }

        /// <summary>
        /// LastOrDefault with a predicate runs over the enumerated rows rather than in SQL. It
        /// reads the Biography table and keeps the last matching row in the order the table
        /// returns, or null when the patient has none.
        /// </summary>
        Biography GetActualBiographyRecord(int patientId)
        {
            return _sqliteConnection.Table<Biography>().LastOrDefault(x => x.PatientId == patientId);
        }

        /// <summary>
        /// Returns the latest biography of CurrentClient. If none exists and the staff rights allow
        /// biography editing, an empty record dated now with IsNew set is inserted and then read
        /// back, so the returned object is the stored row. Without those rights and without a
        /// record, it returns null.
        /// </summary>
        public Biography GetBiographyByClientId()
        {
            var biography = GetActualBiographyRecord(CurrentClient.PatientId);
            
            var canEditBiography = CanEditBiography();

            if (biography == null && canEditBiography)
            {
                var newBiographyRecord = new Biography
                {
                    Date = DateTime.Now,
                    PatientId = CurrentClient.PatientId,
                    StaffId = CurrentStaff.Id,
                    IsNew = true
                };
                _sqliteConnection.Insert(newBiographyRecord);
                biography = GetActualBiographyRecord(CurrentClient.PatientId);
            }

            if (biography != null)
            {
                biography.Date = biography.Date.ToLocalTime();

                // The death dates are nullable; ?. leaves a null date as null instead of
                // converting it.
                biography.FatherDeathDate = biography.FatherDeathDate?.ToLocalTime();
                biography.MotherDeathDate = biography.MotherDeathDate?.ToLocalTime();
                biography.Child1DeathDate = biography.Child1DeathDate?.ToLocalTime();
                biography.Child2DeathDate = biography.Child2DeathDate?.ToLocalTime();
                biography.Child3DeathDate = biography.Child3DeathDate?.ToLocalTime();
                biography.Sibling1DeathDate = biography.Sibling1DeathDate?.ToLocalTime();
                biography.Sibling2DeathDate = biography.Sibling2DeathDate?.ToLocalTime();
                biography.Sibling3DeathDate = biography.Sibling3DeathDate?.ToLocalTime();
            }
            return biography;
        }

        /// <summary>
        /// Reads a permission digit from the decimal text of CurrentStaff.BarmanId: the character
        /// at position must be '4'. Example: BarmanId 443 gives "443", so positions 0 and 1 allow
        /// editing and position 2 does not. A position past the end, such as 3 here, returns false.
        /// CurrentStaff must be set.
        /// </summary>
        bool CanEdit(int position)
        {
            var editMode = CurrentStaff.BarmanId.ToString();         
   
            if (string.IsNullOrEmpty(editMode) || editMode.Length < position +1)
            {
                return false;
            }

            var edit = editMode[position];
            return edit == '4';
        }
        
        /// <summary>
        /// Position 2 of the BarmanId digits governs biography editing, position 0 care planning,
        /// and position 1 medication.
        /// </summary>
        public bool CanEditBiography()
        { 
            return CanEdit(2);
        }

        public bool CanEditCarePlanning()
        {
            return CanEdit(0);
        }

        public bool CanEditMedication()
        {
            return CanEdit(1);
        }

        /// <summary>
        /// First throws InvalidOperationException when no row has this Id.
        /// </summary>
        public Vitalvalues GetVitalvaluesById(int vitalvaluesId)
        {
            var vitalvalue = _sqliteConnection.Table<Vitalvalues>().First(x => x.Id == vitalvaluesId);
            vitalvalue.Date = vitalvalue.Date.ToLocalTime();
            return vitalvalue;
        }

        /// <summary>
        /// Returns the values of one SpinnerTable type sorted case-insensitively by Designation;
        /// the Reserve lists below differ only in the type.
        /// </summary>
        public List<SpinnerModel> GetBowelmovementVitalvalues()
        {
            return OrderListByStringOfTable(SpinnerTable.VvsBowelmovement);
        }

        public List<SpinnerModel> GetReserve1Vitalvalues()
        {
            return OrderListByStringOfTable(SpinnerTable.VvsReserve1);
        }

        public List<SpinnerModel> GetReserve2Vitalvalues()
        {
            return OrderListByStringOfTable(SpinnerTable.VvsReserve2);
        }

        public List<SpinnerModel> GetReserve3Vitalvalues()
        {
            return OrderListByStringOfTable(SpinnerTable.VvsReserve3);
        }

        /// <summary>
        /// Behaves like FindValueById: a missing id yields a placeholder with an empty Designation
        /// instead of null or an exception.
        /// </summary>
        public SpinnerModel GetBowelmovementVitalvalueById(int id)
        {
            try
            {
                return _sqliteConnection.Table<SpinnerModel>().First(x => x.Type == SpinnerTable.VvsBowelmovement && x.Id == id);
            }
            catch (InvalidOperationException)
            {
                return new SpinnerModel { Designation = "" };
            }

        }

        public SpinnerModel GetVitalReserve1VitalvalueById(int id)
        {
            try
            {
                return _sqliteConnection.Table<SpinnerModel>().First(x => x.Type == SpinnerTable.VvsReserve1 && x.Id == id);
            }
            catch (InvalidOperationException)
            {
                return new SpinnerModel { Designation = "" };
            }
        }

        public SpinnerModel GetVitalReserve2VitalvalueById(int id)
        {
            try
            {
                return _sqliteConnection.Table<SpinnerModel>().First(x => x.Type == SpinnerTable.VvsReserve2 && x.Id == id);
            }
            catch (InvalidOperationException)
            {
                return new SpinnerModel { Designation = "" };
            }
        }

        public SpinnerModel GetVitalReserve3VitalvalueById(int id)
        {
            try
            {
                return _sqliteConnection.Table<SpinnerModel>().First(x => x.Type == SpinnerTable.VvsReserve3 && x.Id == id);
            }
            catch (InvalidOperationException)
            {
                return new SpinnerModel { Designation = "" };
            }
        }

        /// <summary>
        /// Returns wound records of CurrentClient ordered by DateFrom newest first, then WoundNr,
        /// Localisation, and Date newest first. Six date fields are converted to local time.
        /// </summary>
        public List<WoundDocu> GetWounddocuListByClientId()
        {
            var wounddocuList = (_sqliteConnection.Table<WoundDocu>().Where(x => x.PatientId == CurrentClient.PatientId).OrderByDescending(x => x.DateFrom).ThenBy(x => x.WoundNr).ThenBy(x => x.Localisation).ThenByDescending(x => x.Date)).ToList();
            foreach (var wounddocu in wounddocuList)
            {
                wounddocu.Date = wounddocu.Date.ToLocalTime();
                wounddocu.DateFrom = wounddocu.DateFrom.ToLocalTime();
                wounddocu.DateTo = wounddocu.DateTo.ToLocalTime();
                wounddocu.WoundHealDate = wounddocu.WoundHealDate.ToLocalTime();
                wounddocu.CurrentDate = wounddocu.CurrentDate.ToLocalTime();
                wounddocu.StaffDate = wounddocu.StaffDate.ToLocalTime();
            }
            return wounddocuList;
        }

        public WoundDocu GetWoundDocuById(int woundDocuId)
        {
            // First throws InvalidOperationException for an unknown id.
            var wounddocu = _sqliteConnection.Table<WoundDocu>().First(x => x.Id == woundDocuId);
            wounddocu.Date = wounddocu.Date.ToLocalTime();
            wounddocu.DateFrom = wounddocu.DateFrom.ToLocalTime();
            wounddocu.DateTo = wounddocu.DateTo.ToLocalTime();
            wounddocu.WoundHealDate = wounddocu.WoundHealDate.ToLocalTime();
            wounddocu.CurrentDate = wounddocu.CurrentDate.ToLocalTime();
            wounddocu.StaffDate = wounddocu.StaffDate.ToLocalTime();
            return wounddocu;
        }

        public List<SpinnerModel> GetWounddocuOriginList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdOrigin);
        }

        /// <summary>
        /// Localisation values are kept in Id order, not the case-insensitive Designation order
        /// that OrderListByStringOfTable gives.
        /// </summary>
        public List<SpinnerModel> GetWounddocuLocalisationList()
        {
            return _sqliteConnection.Table<SpinnerModel>().Where(x => x.Type == SpinnerTable.WdLocalisation).OrderBy(x => x.Id).ToList();
        }

        public List<SpinnerModel> GetWounddocuWoundartList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdWoundart);
        }

        public List<SpinnerModel> GetWounddocuStadiumList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdStadium);
        }

        public List<SpinnerModel> GetWounddocuClassificationList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdClassification);
        }

        public List<SpinnerModel> GetWounddocuExsudationList()
        {
            // Rows with a null or empty Designation are filtered out in SQL before sorting, which
            // OrderListByStringOfTable does not do.
            return _sqliteConnection.Table<SpinnerModel>().Where(x => x.Type == SpinnerTable.WdExsudation && x.Designation != null && x.Designation != string.Empty).OrderBy(x => x.Designation, StringComparer.CurrentCultureIgnoreCase) .ToList();
        }

        public List<SpinnerModel> GetWounddocuExsudatList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdExsudat);
        }

        public List<SpinnerModel> GetWounddocuWoundodorList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdWoundodor);
        }

        public List<SpinnerModel> GetWounddocuPeriwoundList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdPeriwound);
        }

        public List<SpinnerModel> GetWounddocuWoundedgeList()
        {
            // Applies the same empty-designation filter and case-insensitive sort as the
            // exsudation list.
            return _sqliteConnection.Table<SpinnerModel>().Where(x => x.Type == SpinnerTable.WdWoundedge && x.Designation != null && x.Designation != string.Empty).OrderBy(x => x.Designation, StringComparer.CurrentCultureIgnoreCase) .ToList();
        }

        public List<SpinnerModel> GetWounddocuWoundcleaningList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdWoundcleaning);

        }

        public List<SpinnerModel> GetWounddocuSkinprotectionList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdSkinprotection);
        }

        public List<SpinnerModel> GetWounddocuWoundfillerList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdWoundfiller);
        }

        public List<SpinnerModel> GetWounddocuWoundareaList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdWoundarea);
        }

        public List<SpinnerModel> GetWounddocuWounddressingList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdWounddressing);
        }

        public List<SpinnerModel> GetWounddocuBandageList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdBandage);
        }

        public List<SpinnerModel> GetWounddocuVacuumList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdVacuum);
        }

        public List<SpinnerModel> GetWounddocuNutritionalcounselingList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdNutritionalcounseling);
        }

        public List<SpinnerModel> GetScaleList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdScale);
        }

        public List<SpinnerModel> GetPainValueList()
        {
            // The alphabetical list is re-sorted by Id, so callers receive values in Id order.
            return OrderListByStringOfTable(SpinnerTable.WdPainValue).OrderBy(pv => pv.Id).ToList();
        }

        public List<SpinnerModel> GetExudateAmountList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdExudateAmount);
        }

        public List<SpinnerModel> GetWoundMoisteningList()
        {
            return OrderListByStringOfTable(SpinnerTable.WdWoundMoistening);
        }


        /// <summary>
        /// The ById and ByName lookups in this class never return null: an unknown id or name gives
        /// a SpinnerModel with an empty Designation.
        /// </summary>
        public SpinnerModel GetWounddocuOriginById(int id)
        {
            return FindValueById(id, SpinnerTable.WdOrigin);
        }

        public SpinnerModel GetWounddocuLocalisationById(int id)
        {
            return FindValueById(id, SpinnerTable.WdLocalisation);
        }

        /// <summary>
        /// ByName lookups need the stored Designation exactly, because the query tests equality,
        /// not substrings.
        /// </summary>
        public SpinnerModel GetWounddocuWoundArtByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdWoundart);
        }

        public SpinnerModel GetWounddocuWoundStadiumByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdStadium);
        }

        public SpinnerModel GetWounddocuExsudationByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdExsudation);
        }

        public SpinnerModel GetWounddocuExsudatByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdExsudat);
        }

        public SpinnerModel GetWounddocuWoundOdorByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdWoundodor);
        }

        public SpinnerModel GetWounddocuPeriwoundByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdPeriwound);
        }

        public SpinnerModel GetWounddocuWoundEdgeByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdWoundedge);
        }

        public SpinnerModel GetWounddocuWoundCleaningByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdWoundcleaning);
        }

        public SpinnerModel GetWounddocuSkinProtectionByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdSkinprotection);
        }

        public SpinnerModel GetWounddocuWoundFillerByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdWoundfiller);
        }

        public SpinnerModel GetWounddocuWoundAreaByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdWoundarea);
        }

        public SpinnerModel GetWounddocuWoundDressingByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdWounddressing);
        }

        public SpinnerModel GetWounddocuBandageByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdBandage);
        }

        public SpinnerModel GetWounddocuVacuumByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdVacuum);
        }

        public SpinnerModel GetWounddocuNutritionalCounselingByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdNutritionalcounseling);
        }

        public SpinnerModel GetWounddocuWoundClassificationByName(string name)
        {
            return FindValueByName(name, SpinnerTable.WdClassification);
        }

        /// <summary>
        /// Returns fall records with the newest FallTime first, with ties ordered by Id descending.
        /// </summary>
        public List<FallProtocol> GetFallprotocolListByClientId()
        {
            var fallProtocolList = (_sqliteConnection.Table<FallProtocol>().Where(x => x.PatientId == CurrentClient.PatientId).OrderByDescending(x => x.FallTime).ThenByDescending(x => x.Id)).ToList();
            foreach (var fallProtocol in fallProtocolList)
            {
                fallProtocol.Date = fallProtocol.Date.ToLocalTime();
                fallProtocol.FallTime = fallProtocol.FallTime.ToLocalTime();
                fallProtocol.StaffDate = fallProtocol.StaffDate.ToLocalTime();
            }
            return fallProtocolList;
        }

        public FallProtocol GetFallprotocolById(int fallprotocolId)
        {
            // First throws InvalidOperationException for an unknown id; three date fields are
            // converted to local time.
            var fallProtocol = _sqliteConnection.Table<FallProtocol>().First(x => x.Id == fallprotocolId);
            fallProtocol.Date = fallProtocol.Date.ToLocalTime();
            fallProtocol.FallTime = fallProtocol.FallTime.ToLocalTime();
            fallProtocol.StaffDate = fallProtocol.StaffDate.ToLocalTime();
            return fallProtocol;
        }

        public List<SpinnerModel> GetFallprotocolFallsiteList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpFallsite);
        }

        public List<SpinnerModel> GetFallprotocolFallartList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpFallart);
        }

        public List<SpinnerModel> GetFallprotocolFallcauseList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpFallcause);
        }

        public List<SpinnerModel> GetFallprotocolInjurytypeList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpInjurytype);
        }

        public List<SpinnerModel> GetFallprotocolSituationAfterList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpSituationAfter);
        }

        public List<SpinnerModel> GetFallprotocolFootwearList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpFootwear);
        }

        public List<SpinnerModel> GetFallprotocolPrecautionsList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpPrecautions);
        }

        public List<SpinnerModel> GetFallprotocolAidList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpAid);
        }

        public List<SpinnerModel> GetFallprotocolInjurysiteList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpInjurysite);
        }

        public List<SpinnerModel> GetFallprotocolDoctorList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpDoctor);
        }

        public List<SpinnerModel> GetFallprotocolHospitalList()
        {
            return OrderListByStringOfTable(SpinnerTable.FpHospital);
        }

        public SpinnerModel GetFallprotocolDoctorById(int id)
        {
            return FindValueById(id, SpinnerTable.FpDoctor);
        }

        public SpinnerModel GetFallprotocolHospitalById(int id)
        {
            return FindValueById(id, SpinnerTable.FpHospital);
        }

        /// <summary>
        /// Returns pain records with the newest Time first, with ties ordered by Id descending;
        /// four date fields are converted to local time.
        /// </summary>
        public List<PainProtocol> GetPainprotocolListByClientId()
        {
            var painProtocolList = (_sqliteConnection.Table<PainProtocol>().Where(x => x.PatientId == CurrentClient.PatientId).OrderByDescending(x => x.Time).ThenByDescending(x => x.Id)).ToList();
            foreach (var painProtocol in painProtocolList)
            {
                painProtocol.Time = painProtocol.Time.ToLocalTime();
                painProtocol.Date = painProtocol.Date.ToLocalTime();
                painProtocol.StaffDate = painProtocol.StaffDate.ToLocalTime();
                painProtocol.ErDate = painProtocol.ErDate.ToLocalTime();
            }
            return painProtocolList;
        }

        public PainProtocol GetPainprotocolById(int painprotocolId)
        {
            var painProtocol = _sqliteConnection.Table<PainProtocol>().First(x => x.Id == painprotocolId);
            painProtocol.Time = painProtocol.Time.ToLocalTime();
            painProtocol.Date = painProtocol.Date.ToLocalTime();
            painProtocol.StaffDate = painProtocol.StaffDate.ToLocalTime();
            painProtocol.ErDate = painProtocol.ErDate.ToLocalTime();
            return painProtocol;
        }

        public List<SpinnerModel> GetPainprotocolItem1List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem1);
        }

        public List<SpinnerModel> GetPainprotocolItem2List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem2);
        }

        public List<SpinnerModel> GetPainprotocolItem3List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem3);
        }

        public List<SpinnerModel> GetPainprotocolItem4List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem4);
        }

        public List<SpinnerModel> GetPainprotocolItem5List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem5);
        }

        public List<SpinnerModel> GetPainprotocolItem6List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem6);
        }

        public List<SpinnerModel> GetPainprotocolItem7List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem7);
        }

        public List<SpinnerModel> GetPainprotocolItem8List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem8);
        }

        public List<SpinnerModel> GetPainprotocolItem9List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem9);
        }

        public List<SpinnerModel> GetPainprotocolItem10List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem10);
        }

        public List<SpinnerModel> GetPainprotocolItem11List()
        {
            return OrderListByStringOfTable(SpinnerTable.PpItem11);
        }

        public SpinnerModel GetPainprotocolItem1ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem1);
        }

        public SpinnerModel GetPainprotocolItem2ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem2);
        }

        public SpinnerModel GetPainprotocolItem3ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem3);
        }

        public SpinnerModel GetPainprotocolItem4ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem4);
        }

        public SpinnerModel GetPainprotocolItem5ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem5);
        }

        public SpinnerModel GetPainprotocolItem6ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem6);
        }

        public SpinnerModel GetPainprotocolItem7ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem7);
        }

        public SpinnerModel GetPainprotocolItem8ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem8);
        }

        public SpinnerModel GetPainprotocolItem9ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem9);
        }

        public SpinnerModel GetPainprotocolItem10ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem10);
        }

        public SpinnerModel GetPainprotocolItem11ById(int id)
        {
            return FindValueById(id, SpinnerTable.PpItem11);
        }

        /// <summary>
        /// Returns urine tests with the newest Testdate first, with ties ordered by Id descending.
        /// </summary>
        public List<Urinetest> GetUrinetestListByClientId()
        {
            var urinetestList = (_sqliteConnection.Table<Urinetest>().Where(x => x.PatientId == CurrentClient.PatientId).OrderByDescending(x => x.Testdate).ThenByDescending(x => x.Id)).ToList();
            foreach (var urinetest in urinetestList)
            {
                urinetest.Testdate = urinetest.Testdate.ToLocalTime();
                urinetest.Date = urinetest.Date.ToLocalTime();
                urinetest.Staffdate = urinetest.Staffdate.ToLocalTime();
            }
            return urinetestList;
        }

        public Urinetest GetUrinetestById(int urinetestId)
        {
            var urinetest = _sqliteConnection.Table<Urinetest>().First(x => x.Id == urinetestId);
            urinetest.Testdate = urinetest.Testdate.ToLocalTime();
            urinetest.Date = urinetest.Date.ToLocalTime();
            urinetest.Staffdate = urinetest.Staffdate.ToLocalTime();
            return urinetest;
        }

        public List<SpinnerModel> GetUrinetestExpertList()
        {
            return OrderListByStringOfTable(SpinnerTable.Utexpert);
        }

        public List<SpinnerModel> GetUrinetestLcList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtLc);
        }

        public List<SpinnerModel> GetUrinetestNitritList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtNitrit);
        }

        public List<SpinnerModel> GetUrinetestPhList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtPh);
        }

        public List<SpinnerModel> GetUrinetestProteinList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtProtein);
        }

        public List<SpinnerModel> GetUrinetestGlucoseList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtGlucose);
        }

        public List<SpinnerModel> GetUrinetestKetoneList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtKeton);
        }

        public List<SpinnerModel> GetUrinetestUrobilinogenList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtUrobilinogen);
        }

        public List<SpinnerModel> GetUrinetestBilirubinList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtBilirubin);
        }

        public List<SpinnerModel> GetUrinetestBloodList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtBlood);
        }

        public List<SpinnerModel> GetUrinetestHemoglobinList()
        {
            return OrderListByStringOfTable(SpinnerTable.UtHemoglobin);
        }

        public SpinnerModel GetUrinetestExpertById(int id)
        {
            return FindValueById(id, SpinnerTable.Utexpert);
        }

        /// <summary>
        /// Returns import and export records with the newest Date first, with ties ordered by Id
        /// descending.
        /// </summary>
        public List<ImportExport> GetImportExportListByClientId()
        {
            var importexportList = (_sqliteConnection.Table<ImportExport>().Where(x => x.PatientId == CurrentClient.PatientId).OrderByDescending(x => x.Date).ThenByDescending(x => x.Id)).ToList();
            foreach (var importexport in importexportList)
            {
                importexport.Date = importexport.Date.ToLocalTime();
                importexport.StaffDate = importexport.StaffDate.ToLocalTime();
                importexport.CurrentDate = importexport.CurrentDate.ToLocalTime();
            }
            return importexportList;
        }

        public ImportExport GetImportExportById(int importexportId)
        {
            var importexport = _sqliteConnection.Table<ImportExport>().First(x => x.Id == importexportId);
            importexport.Date = importexport.Date.ToLocalTime();
            importexport.StaffDate = importexport.StaffDate.ToLocalTime();
            importexport.CurrentDate = importexport.CurrentDate.ToLocalTime();
            return importexport;
        }

        public List<SpinnerModel> GetImportExportImporttypeList()
        {
            return OrderListByStringOfTable(SpinnerTable.IeImporttype);
        }

        public List<SpinnerModel> GetImportExportExporttypeList()
        {
            return OrderListByStringOfTable(SpinnerTable.IeExporttype);
        }

        /// <summary>
        /// First raises InvalidOperationException when no row has both this type and this id.
        /// Catching it turns a missing value into a placeholder with an empty Designation, so
        /// callers can read Designation without a null check.
        /// </summary>
        SpinnerModel FindValueById(int id, SpinnerTable table)
        {
            try
            {
                return _sqliteConnection.Table<SpinnerModel>().First(x => x.Type == table && x.Id == id);
            }
            catch (InvalidOperationException)
            {
                return new SpinnerModel { Designation = "" };
            }
        }

        /// <summary>
        /// Works like FindValueById but matches Designation exactly. If one type holds several
        /// equal designations, the first row returned wins.
        /// </summary>
        SpinnerModel FindValueByName(string name, SpinnerTable table)
        {
            try
            {
                return _sqliteConnection.Table<SpinnerModel>().First(x => x.Type == table && x.Designation == name);
            }
            catch (InvalidOperationException)
            {
                return new SpinnerModel { Designation = "" };
            }
        }

        /// <summary>
        /// The comparer overload is not translated to SQL. The type filter runs in the query, and
        /// the culture-aware, case-insensitive sort runs in memory on the loaded rows. Example:
        /// "apple", "Banana" and "cherry" stay in that order, where a case-sensitive ordinal sort
        /// would put "Banana" first.
        /// </summary>
        List<SpinnerModel> OrderListByStringOfTable(SpinnerTable table)
        {
            return _sqliteConnection.Table<SpinnerModel>().Where(x => x.Type == table).OrderBy(x => x.Designation, StringComparer.CurrentCultureIgnoreCase) .ToList();
        }

        /// <summary>
        /// Returns messages with Read false, oldest first, with dates converted to local time.
        /// </summary>
        public List<Message> GetAllUnreadMessages()
        {
            List<Message> unreadMessages = (_sqliteConnection.Table<Message>().Where(m => m.Read == false).OrderBy(m => m.Date)).ToList();
            foreach (var message in unreadMessages)
            {
                message.Date = message.Date.ToLocalTime();
            }
            return unreadMessages;
        }

        /// <summary>
        /// Returns messages with Read true, oldest first, converted the same way.
        /// </summary>
        public List<Message> GetAllReadMessages()
        {
            List<Message> readMessages = (_sqliteConnection.Table<Message>().Where(m => m.Read == true).OrderBy(m => m.Date)).ToList();
            foreach (var message in readMessages)
            {
                message.Date = message.Date.ToLocalTime();
            }
            return readMessages;
        }

        /// <summary>
        /// First throws when PushSettings is empty, so the settings row must exist before this is
        /// called.
        /// </summary>
        public int GetLoginStatus()
        {
            return _sqliteConnection.Table<PushSettings>().First().Login;
        }

        public List<PushMessage> GetMessageList()
        {
            return _sqliteConnection.Table<PushMessage>().ToList();
        }

        /// <summary>
        /// Counts PushMessage rows with Sync 0 whose SID is not staffID.
        /// </summary>
        public int CountUnreadMessages(int staffID)
        {
            return _sqliteConnection.Table<PushMessage>().Where(x => x.SID != staffID && x.Sync == 0).Count();
        }

        public List<Staff> StaffMatchingLastnameList(string filter)
        {
            return (_sqliteConnection.Table<Staff>().Where(x => x.Lastname.Contains(filter) || x.Firstname.Contains(filter)).OrderBy(x => x.Lastname)).ToList();
        }

        /// <summary>
        /// Returns staff matching filter for whom at least one PushMessage with Sync 0 has SID
        /// equal to their Id. Staff with Id staffID never appear, because only messages whose SID
        /// differs from staffID are scanned. Each staff member is added once per message, and
        /// Distinct then drops repeats of the same object. The result therefore follows the order
        /// of each member's first such message, not last name; messages from staff 7, 3 and 7 yield
        /// [7, 3].
        /// </summary>
        public List<Staff> StaffMatchingLastnameListForUnreadMessages(string filter, int staffID)
        {
            List<Staff> listWithNewMessage = new List<Staff>();
            var staffList = (_sqliteConnection.Table<Staff>().Where(x => x.Lastname.Contains(filter) || x.Firstname.Contains(filter) && x.Id != staffID).OrderBy(x => x.Lastname)).ToList();
            foreach (PushMessage messageTmp in (_sqliteConnection.Table<PushMessage>().Where(x => x.SID != staffID && x.Sync == 0)).ToList())
            {
                foreach (Staff staffTmp in staffList)
                {
                    if (messageTmp.SID == staffTmp.Id)
                    {
                        listWithNewMessage.Add(staffTmp);
                    }
                }
            }
            return (listWithNewMessage.Distinct()).ToList();
        }

        /// <summary>
        /// Returns staff other than staffId whose first or last name contains filter, ordered by
        /// NewMessage descending, then LastMessageDate newest first, then last name.
        /// </summary>
        public List<Staff> StaffMatchingLastnameListSorted(int staffId, string filter)
        {
            return _sqliteConnection.Table<Staff>()
                .Where(x => x.Id != staffId && (x.Lastname.Contains(filter) || x.Firstname.Contains(filter)))
                .OrderByDescending(x => x.NewMessage)
                .ThenByDescending(x => x.LastMessageDate)
                .ThenBy(x => x.Lastname)
                .ToList();
        }

        /// <summary>
        /// Returns all messages whose SID or EID equals id, in ID order.
        /// </summary>
        public List<PushMessage> GetMessageListById(int id)
        {
            return (_sqliteConnection.Table<PushMessage>().Where(x => x.SID == id || x.EID == id).OrderBy(m => m.ID)).ToList();
        }

        /// <summary>
        /// Returns messages whose Transfer value is 1; GetMessageListWithTransferCodeTwo does the
        /// same for 2.
        /// </summary>
        public List<PushMessage> GetMessageListWithTransferCodeOne()
        {
            return (_sqliteConnection.Table<PushMessage>().Where(x => x.Transfer.Equals(1))).ToList();
        }

        public List<PushMessage> GetMessageListWithTransferCodeTwo()
        {
            return (_sqliteConnection.Table<PushMessage>().Where(x => x.Transfer.Equals(2))).ToList();
        }

        /// <summary>
        /// Counts Sync 0 messages whose SID equals staffID, the counterpart of CountUnreadMessages,
        /// which counts every other SID.
        /// </summary>
        public int CountUnreadMessagesByStaff(int staffID)
        {
            return _sqliteConnection.Table<PushMessage>().Where(x => x.SID == staffID && x.Sync == 0).Count();
        }

        /// <summary>
        /// Groups every message with Sync 0 by SID. The Sync filter runs in SQL, and the grouping
        /// runs in memory on the loaded rows.
        /// </summary>
        public List<IGrouping<int, PushMessage>> GetStaffListForUnreadMessages(int staffID)
        {
            return _sqliteConnection.Table<PushMessage>().Where(x => x.Sync == 0).GroupBy(x => x.SID).ToList();
        }

        /// <summary>
        /// First throws InvalidOperationException when no message has this MID.
        /// </summary>
        public PushMessage GetMessage(string mid)
        {
            return _sqliteConnection.Table<PushMessage>().Where(x => x.MID.Equals(mid)).First();
        }

        /// <summary>
        /// These numbers are stored in SpinnerModel.Type and separate the value lists sharing that
        /// table, and every lookup compares Type against them. Each member must keep its number
        /// even where the numbering breaks declaration order, as with WdScale = 58 or
        /// FpSituationAfter = 56.
        /// </summary>
        public enum SpinnerTable
        {
            VvsBowelmovement = 0,
            VvsReserve1 = 1, VvsReserve2 = 2, VvsReserve3 = 3,
            WdOrigin = 4, WdLocalisation = 5, WdWoundart = 6, WdStadium = 7, WdClassification = 8, WdExsudation = 9, WdExsudat = 10, WdWoundodor = 11, WdPeriwound = 12, WdWoundedge = 13,
            WdWoundcleaning = 14, WdSkinprotection = 15, WdWoundfiller = 16, WdWoundarea = 17, WdWounddressing = 18, WdBandage = 19, WdVacuum = 20, WdNutritionalcounseling = 21, WdScale = 58, WdPainValue = 57, WdExudateAmount = 59, WdWoundMoistening = 60,
            FpHospital = 22, FpDoctor = 23, FpInjurysite = 24, FpAid = 25, FpPrecautions = 26, FpFootwear = 27, FpInjurytype = 28, FpFallcause = 29, FpFallart = 30, FpFallsite = 31, FpSituationAfter = 56,
            PpItem1 = 32, PpItem2 = 33, PpItem3 = 34, PpItem4 = 35, PpItem5 = 36, PpItem6 = 37, PpItem7 = 38, PpItem8 = 39, PpItem9 = 40, PpItem10 = 41, PpItem11 = 42,
            Utexpert = 43, UtLc = 44, UtNitrit = 45, UtPh = 46, UtProtein = 47, UtGlucose = 48, UtKeton = 49, UtUrobilinogen = 50, UtBilirubin = 51, UtBlood = 52, UtHemoglobin = 53,
            IeImporttype = 54, IeExporttype = 55
        };
    }
}
