/*
 * Creates and updates locally held care records, and merges batches of downloaded records into the
 * local SQLite database. The create and update methods write the row first, then await
 * UploadAddedData and return its SyncResult. Most create methods also fire a list-changed message.
 * AddNewService builds a new service from an existing one, stores it with any child codes, and may
 * adjust the gapless plan. The FilterAndWrite methods run in two passes. The first pass uses the
 * incoming list to delete local rows with the same patient id and date, in batches bound by
 * SQLITE_MAX_VARIABLE_NUMBER; the second writes back every incoming entry whose CodeTrans is not
 * 3.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.MvvmCross.Plugins.Localisation;
using MvvmCross;
using MvvmCross.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace PeltaVex.Core.Services
{
    public partial class ProcessDataService
    {
        /// <summary>
        /// Both currentClient and currentStaff are dereferenced, so neither may be null. The
        /// testdate argument goes to Testdate, while Date and Staffdate both take the current local
        /// time.
        /// </summary>
        public async Task<SyncResult> AddNewUrinetest(Client currentClient, Staff currentStaff, DateTime testdate,
            int expert, string lc, string nitrit, string ph, string glucose,
            string ketone, string protein, string urobilinogen, string bilirubin, string blood, string hemoglobin,
            string designation,
            string deletetoken, string ext1, string ext2, string ext3)
        {
            var urinetest = new Urinetest
            {
                PatientId = currentClient.PatientId,
                Testdate = testdate,
                ExpertId = expert,
                Lc = lc,
                Nitrit = nitrit,
                Ph = ph,
                Protein = protein,
                Glucose = glucose,
                Ketone = ketone,
                Urobilinogen = urobilinogen,
                Bilirubin = bilirubin,
                Blood = blood,
                Hemoglobin = hemoglobin,
                Designation = designation,
                Deletetoken = deletetoken,
                Ext1 = ext1,
                Ext2 = ext2,
                Ext3 = ext3,
                Date = DateTime.Now,
                Staffdate = DateTime.Now,
                StaffId = currentStaff.Id,
                Initials = currentStaff.Nickname,
                IsNew = true,
                EntryHasBeenRead = true
            };
            // The row is inserted before the upload runs, so a failed upload still leaves it
            // stored locally.
            _sqliteConnection.Insert(urinetest);

            var uploadResult = await UploadAddedData();

            // The message fires after the upload whatever SyncResult comes back; only an exception
            // from the upload stops it.
            FireMessage(new UrinetestlistChangedMessage(this));
            return uploadResult;
        }

        /// <summary>
        /// Works like AddNewUrinetest: date is the caller's entry date, while CurrentDate and
        /// StaffDate are stamped with the current time. currentneed is stored as CurrentNeeds.
        /// </summary>
        public async Task<SyncResult> AddNewImportExport(Client currentClient, Staff currentStaff, DateTime date,
            double import, double export, string importtype, string exporttype, string importComment,
            string exportComment, string ext1, string ext2, string ext3, double currentneed)
        {
            var importExport = new ImportExport
            {
                PatientId = currentClient.PatientId,
                Date = date,
                Import = import,
                Export = export,
                ImportType = importtype,
                ExportType = exporttype,
                ImportComment = importComment,
                ExportComment = exportComment,
                Ext1 = ext1,
                Ext2 = ext2,
                Ext3 = ext3,
                CurrentDate = DateTime.Now,
                StaffDate = DateTime.Now,
                StaffId = currentStaff.Id,
                Initials = currentStaff.Nickname,
                IsNew = true,
                CurrentNeeds = currentneed,
                EntryHasBeenRead = true
            };
            _sqliteConnection.Insert(importExport);
            var uploadResult = await UploadAddedData();

            FireMessage(new ImportExportlistChangedMessage(this));
            return uploadResult;
        }

        /// <summary>
        /// Unlike the other create methods, this sets no StaffId or creation time; only the staff
        /// nickname is copied. IsChanged starts false, which UpdateCarePlanningAsync later flips to
        /// true.
        /// </summary>
        public async Task<SyncResult> AddNewCarePlanning(Client currentClient, Staff currentStaff, DateTime date,
            string coreProblem1, string coreGoal, string servicePlanning, string interventionPlanning1,
            string missionPlan, string missionBy, string closingEvaluation)
        {
                var carePlanning = new CarePlanning
                {
                    PatientId = currentClient.PatientId,
                    Date = date,
                    CoreProblem1 = coreProblem1,
                    CoreGoal = coreGoal,
                    ServicePlanning = servicePlanning,
                    InterventionPlanning1 = interventionPlanning1,
                    MissionPlan = missionPlan,
                    MissionBy = missionBy,
                    ClosingEvaluation = closingEvaluation,
                    Initials = currentStaff.Nickname,
                    IsNew = true,
                    IsChanged = false,
                    EntryHasBeenRead = true
                };
                _sqliteConnection.Insert(carePlanning);
                var uploadResult = await UploadAddedData();

                FireMessage(new CarePlanningListChangedMessage(this));
                return uploadResult;
        }

        /// <summary>
        /// The flags are set on the object before it is passed to UpdateCarePlanning, so the update
        /// receives them. Unlike the Add methods, no list-changed message is fired.
        /// </summary>
        public async Task<SyncResult> UpdateCarePlanningAsync(CarePlanning carePlanning)
        {
            carePlanning.IsChanged = true;
            carePlanning.EntryHasBeenRead = true;
            UpdateCarePlanning(carePlanning);

            var uploadResult = await UploadAddedData();
            return uploadResult;
        }

        /// <summary>
        /// Follows the same pattern as UpdateCarePlanningAsync: mark the object changed and read,
        /// save it, then upload.
        /// </summary>
        public async Task<SyncResult> UpdateWoundDocuAsync(WoundDocu woundDocu)
        {
            woundDocu.IsChanged = true;
            woundDocu.EntryHasBeenRead = true;

            UpdateWounddocu(woundDocu, true);
            var uploadResult = await UploadAddedData();
            return uploadResult;
        }


        /// <summary>
        /// UpdateWithChildren from SQLiteNetExtensions saves the row together with its relationship
        /// data. Unlike the other update methods, no IsChanged or EntryHasBeenRead flags are set
        /// here.
        /// </summary>
        public async Task<SyncResult> UpdateProgressAsync(Progress progress)
        {
            _sqliteConnection.UpdateWithChildren(progress);
            var uploadResult = await UploadAddedData();
            return uploadResult;
        }


        /// <summary>
        /// Declared async void, so callers cannot await it or see when it finishes. An exception
        /// rethrown from the catch goes to the synchronization context, not to the caller.
        /// oldService is dereferenced and must not be null; raiList may be null or empty.
        /// </summary>
        public async void AddNewService(Service oldService, int patientId, DateTime date, DateTime startTime,
            DateTime endTime, string count, string comment, bool additionalService, bool done, List<AddedRaiServiceCode> raiList, int serviceType)
        {
            try
            {
                // The crash keys record which inputs were null before they are used, so a crash
                // report shows the state at failure. The DateTime parameters are value types and
                // can never be null, so those keys are fixed to false.
                var _tallevioCrashlyticsService = Mvx.IoCProvider.Resolve<ITallevioCrashlyticsService>();
                _tallevioCrashlyticsService.LogMessage("AddNewService");
                _tallevioCrashlyticsService.SetCustomKey("AddNewService.oldService.isNull", oldService == null);
                _tallevioCrashlyticsService.SetCustomKey("AddNewService.raiList.isNull", raiList == null);
                _tallevioCrashlyticsService.SetCustomKey("AddNewService.startTime.isNull", false);
                _tallevioCrashlyticsService.SetCustomKey("AddNewService.endTime.isNull", false);
                _tallevioCrashlyticsService.SetCustomKey("AddNewService.date.isNull", false);

                _tallevioCrashlyticsService.SetCustomKey("AddNewService._settingsService.isNull", _settingsService == null);

                // Settings are fetched only so their nullness can be logged; the returned object
                // is not used further.
                var currentSettings = await _settingsService.GetSettings(true);

                _tallevioCrashlyticsService.SetCustomKey("AddNewService.currentSettings.isNull", currentSettings == null);

                // This flag is used twice: it is stored on the service and it decides whether
                // child codes are inserted below.
                var hasChildren = raiList != null && raiList.Any();

                // Seconds and fractions are dropped but the clock fields are kept. For example,
                // 08:15:42.300 becomes 08:15:00. The kind is relabelled Local without converting,
                // so a UTC input keeps its numbers.
                startTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour,
                    startTime.Minute, 0, DateTimeKind.Local);
                endTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute, 0,
                    DateTimeKind.Local);

                var staffId = await _settingsService.GetCurrentStaffId();

                // Reference data comes from oldService: RefId, KkPosNr and both logging durations.
                // Date keeps only the day part of date.
                var service = new AddedService
                {
                    RefId = oldService.Id,
                    KkPosNr = oldService.KkPos,
                    PatientId = patientId,
                    Date = date.Date,
                    StartTime = startTime,
                    EndTime = endTime,
                    LoggingShownDuration = oldService.LoggingShownDuration,
                    LoggingCalculatedDuration = oldService.LoggingCalculatedDuration,
                    Count = count,
                    Comment = comment,
                    ServiceType = serviceType,
                    StaffId = staffId,
                    HasChildren = hasChildren,
                    Done = done,
                    IsNew = true
                };

                // This must run before the loop below, because each child code is linked through
                // service.Id, which is read after this insert.
                InsertAddedService(service);

                if (hasChildren)
                {
                    foreach (var raiServiceCode in raiList)
                    {
                        // The caller's AddedRaiServiceCode objects are modified in place before
                        // they are inserted.
                        raiServiceCode.RefServiceId = service.Id;
                        InsertAddedRaiServiceCode(raiServiceCode);
                    }
                }

                // Gapless-plan maintenance runs only when the setting is on and the service is not
                // marked as additional.
                if (_settingsService.GaplessPlanning && !additionalService)
                {
                    MaintainGaplessPlanningNewAdmin(service);
                }

                // Both messages fire only after the service and all its child codes have been
                // stored.
                FireMessage(new AdditionalServicelistChangedMessage(this));
                FireMessage(new OperationalPlanChangedMessage(this));
            }
            catch (Exception e)
            {
                // Pauses here when a debugger is attached; the exception is then rethrown
                // unchanged.
                Debugger.Break();
                throw e;
            }
        }

        /// <summary>
        /// Null or empty input returns at once, so nothing is deleted or written.
        /// </summary>
        private void FilterAndWriteProgress(List<Progress> progressListNew)
        {
            if (progressListNew == null || !progressListNew.Any())
            {
                return;
            }

            // Two parameters, patient id and progress date, for each, so two places to be filled.
            int parameterCount = 2;

            // A full copy is taken because the delete loop below empties progressListNew by
            // removing items from its front.
            List<Progress> progressesList = new List<Progress>(progressListNew.Count);
            progressesList.AddRange(progressListNew);

            // Delete old entries here.
            UpdateLoadingProgress(0, progressesList.Count, _textSource.GetText("dialog_progressmessage_write_progress"));
            // Each pass of the loop consumes one batch of items through GetProgressDuplicates. The
            // loop ends when the list is empty, so every incoming entry is used exactly once as a
            // delete key.
            while (progressListNew.Any())
            {
                // Reports half the number of items processed so far. For example, with 400 items
                // and 100 still left, (400 - 100) * 0.5 = 150.
                UpdateLoadingProgress((int)((progressesList.Count - progressListNew.Count) * 0.5));
                DeleteProgressDuplicates(parameterCount, progressListNew);
            }

            // The list is rebuilt from the copy, so it holds the same instances; the Remove calls
            // below find them by reference.
            progressListNew = new List<Progress>(progressesList.Count);
            progressListNew.AddRange(progressesList);

            // The loop iterates the copy while removing from the other list, which avoids changing
            // the collection being enumerated. Entries with CodeTrans 3 still removed their
            // matching local rows in the first pass, but they are not written back.
            foreach (var progress in progressesList.Where(progress => progress.CodeTrans == 3))
            {
                progressListNew.Remove(progress);
            }

            WriteItemsToDb(progressListNew);
        }

        /// <summary>
        /// Requires an open connection. Each call consumes one batch from the front of
        /// newProgressesList and deletes the matching stored rows.
        /// </summary>
        private void DeleteProgressDuplicates(int parameterCount, List<Progress> newProgressesList)
        {
            SimpleContracts.RequiresNotNull(_sqliteConnection, "_sqliteConnection");

            // Besides returning the stored rows that match, this call shortens newProgressesList
            // by the batch it used.
            List<Progress> progressDuplicates = GetProgressDuplicates(parameterCount, newProgressesList);

            // delete the existing rows in the DB
            DoDeleteProgressDuplicates(parameterCount, progressDuplicates);
        }

        /// <summary>
        /// We accept that we will get no more than the maximum number of variables that SQLite accepts.
        /// SQLite limits the number of variables that you can use in a query to the value of the constant SQLITE_MAX_VARIABLE_NUMBER, which defaults to 999. 
        /// When you are using SQLLite with SQLAlchemy, you need to take this limit into account when constructing bulk insert and delete
        /// </summary>
        /// <param name="parameterCount">entries per row in parameter</param>
        /// <param name="newProgressesList">number of rows in parameter</param>
        /// <returns></returns>
        private List<Progress> GetProgressDuplicates(int parameterCount, List<Progress> newProgressesList)
        {
            // A copy is taken before the batch is consumed. It is used only by the comparer-based
            // intersection further down.
            List<Progress> localProgressList = newProgressesList.ToList();
            var progressDuplicates = new List<Progress>();
            var mySw = new Stopwatch();
            mySw.Start();
            string commandString = "SELECT * FROM Progress WHERE ";
            string whereString = "";

            // An empty list skips the query, and an empty result is returned.
            if (newProgressesList.Any())
            {
                // The WHERE clause gets one OR term per item, using two placeholders each. For
                // example, 3 items give the terms for @p0/@p1, @p2/@p3 and @p4/@p5. The loop stops
                // early at SQLITE_MAX_VARIABLE_NUMBER, and the rest of the list is left for the
                // next pass.
                for (int index = 0; index < newProgressesList.Count * parameterCount && index < SQLITE_MAX_VARIABLE_NUMBER; index += parameterCount)
                {
                    if (whereString.Length > 0)
                    {
                        whereString += " OR ";
                    }
                    whereString += $"(Progress.PatientId = @p{index} AND Progress.Date = @p{index + 1})";
                }
                commandString += whereString;

                SQLiteCommand queryCommand = _sqliteConnection.CreateCommand(commandString);

                int maxCount = newProgressesList.Count * parameterCount;
                // This loop has the same bounds as the one that built the clause, so each
                // placeholder created above gets exactly one value.
                for (int index = 0; index < maxCount && index < SQLITE_MAX_VARIABLE_NUMBER; index += parameterCount)
                {
                    // Always reads index 0 and then removes it, so the items are bound in list
                    // order. Removing them also moves the caller's loop forward.
                    Progress progress = newProgressesList[0];
                    queryCommand.Bind("@p" + index, progress.PatientId);
                    queryCommand.Bind("@p" + (index + 1), progress.Date);
                    if (newProgressesList.Any())
                    {
                        newProgressesList.RemoveAt(0);
                    }
                }

                // The result may hold several stored rows for one patient id and date, since the
                // query matches on those two fields only.
                progressDuplicates = queryCommand.ExecuteQuery<Progress>().ToList();
            }

            mySw.Stop();
            mySw.Restart();

            // extracted from request of LINQ //intersect
            var progressDuplicates2 = _sqliteConnection.Table<Progress>().ToList().Intersect(
                            localProgressList,
                            new ProgressComparer()).ToList();

            mySw.Stop();

            return progressDuplicates;
        }

        /// <summary>
        /// Deletes every stored row whose patient id and date equal those of a found duplicate. A
        /// null or empty list does nothing.
        /// </summary>
        private void DoDeleteProgressDuplicates(int parameterCount, List<Progress> progressDuplicates)
        {
            if (progressDuplicates == null || !progressDuplicates.Any())
            {
                return;
            }

            // Delete old entries.

            string commandString = "DELETE FROM Progress WHERE ";
            string whereString = "";
            // One OR term is added per duplicate row. If two rows share a key, the term simply
            // appears twice, which matches the same rows.
            for (int index = 0; index < progressDuplicates.Count * parameterCount; index += parameterCount)
            {
                if (whereString.Length > 0)
                {
                    whereString += " OR ";
                }
                whereString += $"(Progress.PatientId = @p{index} AND Progress.Date = @p{index + 1})";
            }
            commandString += whereString;

            SQLiteCommand queryCommand = _sqliteConnection.CreateCommand(commandString);

            int progressListCounter = 0;
            // progressListCounter moves one row at a time while index moves by parameterCount, so
            // row k is bound to @p(2k) and @p(2k+1).
            for (int index = 0; index < progressDuplicates.Count * parameterCount; index += parameterCount)
            {
                Progress progress = progressDuplicates[progressListCounter];
                queryCommand.Bind("@p" + index, progress.PatientId);
                queryCommand.Bind("@p" + (index + 1), progress.Date);
                progressListCounter++;
            }

            queryCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Follows the same two-pass flow as FilterAndWriteProgress, for vital values. The select
        /// and the delete are both done inside DeleteVitalvaluesDuplicates.
        /// </summary>
        private void FilterAndWriteVitalvalues(List<Vitalvalues> vitalvaluesListNew)
        {
            // Two parameters, patient id and transmitted date, for each, so two places to be filled.
            int parameterCount = 2;

            if (vitalvaluesListNew == null || !vitalvaluesListNew.Any())
            {
                return;
            }
            // This copy survives the delete loop, which empties vitalvaluesListNew.
            List<Vitalvalues> vitalvaluesList = vitalvaluesListNew.ToList();
            // Delete old entries here.
            UpdateLoadingProgress(0, vitalvaluesList.Count, _textSource.GetText("dialog_progressmessage_write_vitalvalues"));
            // Each call removes up to one batch from the front of vitalvaluesListNew, so the loop
            // always ends.
            while (vitalvaluesListNew.Count > 0)
            {
                UpdateLoadingProgress((int)((vitalvaluesList.Count - vitalvaluesListNew.Count) * 0.5));
                DeleteVitalvaluesDuplicates(parameterCount, vitalvaluesListNew);
            }

            // The list is rebuilt from the copy with the same instances. Entries with CodeTrans 3
            // are then removed by reference, so they cause deletes but are never written.
            vitalvaluesListNew = vitalvaluesList.ToList();
            foreach (var vitalvalues in vitalvaluesList.Where(
                vitalvalues => vitalvalues.CodeTrans == 3))
            {
                vitalvaluesListNew.Remove(vitalvalues);
            }
            WriteItemsToDb(vitalvaluesListNew);
        }

        /// <summary>
        /// Consumes one batch from the front of the list and looks up stored rows with the same
        /// patient id and date. It then deletes all of them in a second command.
        /// </summary>
        private void DeleteVitalvaluesDuplicates(int parameterCount, List<Vitalvalues> newVitalvaluesList)
        {
            // We accept that we will get no more than the maximum number of variables that SQLite accepts.
            // SQLite limits the number of variables that you can use in a query to the value of the constant SQLITE_MAX_VARIABLE_NUMBER, 
            // which defaults to 999. When you are using SQLLite with SQLAlchemy, you need to take this limit into account when 
            // constructing bulk insert and delete

            var query = "SELECT * FROM Vitalvalues WHERE ";
            var whereStr = "";
            // Builds one OR term per item, bounded by SQLITE_MAX_VARIABLE_NUMBER in the same way
            // as the bind loop below.
            for (var d = 0; d < newVitalvaluesList.Count * parameterCount && d < SQLITE_MAX_VARIABLE_NUMBER; d += parameterCount)
            {
                if (whereStr.Length > 0)
                {
                    whereStr += " OR ";
                }
                whereStr += $"(Vitalvalues.PatientId = @p{d} AND Vitalvalues.Date = @p{d + 1})";
            }
            query += whereStr;

            SQLiteCommand queryCommand = _sqliteConnection.CreateCommand(query);

            int maxCount = newVitalvaluesList.Count * parameterCount;
            // Binds items in list order and removes each one after binding. This consumes the
            // batch before the query runs, even when nothing matches.
            for (int index = 0; index < maxCount && index < SQLITE_MAX_VARIABLE_NUMBER; index += parameterCount)
            {
                if (newVitalvaluesList.Any())
                {
                    Vitalvalues vitalvalues = newVitalvaluesList[0];
                    queryCommand.Bind("@p" + index, vitalvalues.PatientId);
                    queryCommand.Bind("@p" + (index + 1), vitalvalues.Date);
                    newVitalvaluesList.RemoveAt(0);
                }
            }
            // When no stored rows match, the method returns early. The batch has already been
            // removed, so the caller's loop still moves forward.
            var vitaldoubles = queryCommand.ExecuteQuery<Vitalvalues>().ToList();
            if (vitaldoubles == null || vitaldoubles.Count == 0)
                return;

            // Delete old entries.
            query = "DELETE FROM Vitalvalues WHERE ";
            whereStr = "";
            // The delete clause is built from the found rows, not from the incoming ones. Every
            // stored copy of a key is therefore removed.
            for (var d = 0; d < vitaldoubles.Count * parameterCount; d += parameterCount)
            {
                if (whereStr.Length > 0)
                {
                    whereStr += " OR ";
                }
                whereStr += $"(Vitalvalues.PatientId = @p{d} AND Vitalvalues.Date = @p{d + 1})";
            }
            query += whereStr;
            queryCommand = _sqliteConnection.CreateCommand(query);
            var cnt = 0;
            for (var index = 0; index < vitaldoubles.Count * parameterCount; index += parameterCount)
            {
                // cnt goes from 0 to Count - 1 while index steps by parameterCount, so each found
                // row fills the next placeholder pair.
                if (vitaldoubles != null && cnt < vitaldoubles.Count())
                {
                    Vitalvalues vitalvalues = vitaldoubles[cnt];
                    queryCommand.Bind("@p" + index, vitalvalues.PatientId);
                    queryCommand.Bind("@p" + (index + 1), vitalvalues.Date);
                    cnt++;
                }
            }
            queryCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Follows the same two-pass flow as the vital-value merge, for wound documentation: delete
        /// matching stored rows batch by batch, then write the entries whose CodeTrans is not 3.
        /// </summary>
        private void FilterAndWriteWounddoku(List<WoundDocu> woundDocuListNew)
        {
            // Two parameters, patient id and transmitted date, for each, so two places to be filled.
            int parameterCount = 2;

            if (woundDocuListNew == null || !woundDocuListNew.Any())
            {
                return;
            }
            List<WoundDocu> woundDocuList = woundDocuListNew.ToList();
            // Delete old entries here.
            UpdateLoadingProgress(0, woundDocuList.Count, _textSource.GetText("dialog_progressmessage_write_wounddocu"));
            // DeleteWoundDocuDuplicates removes each batch from woundDocuListNew, so the loop ends
            // once every entry has been used as a key.
            while (woundDocuListNew.Count > 0)
            {
                UpdateLoadingProgress((int)((woundDocuList.Count - woundDocuListNew.Count) * 0.5));
                DeleteWoundDocuDuplicates(parameterCount, woundDocuListNew);
            }
            woundDocuListNew = woundDocuList.ToList();
            foreach (var woundDocu in woundDocuList.Where(
                woundDocu => woundDocu.CodeTrans == 3))
            {
                woundDocuListNew.Remove(woundDocu);
            }
            WriteItemsToDb(woundDocuListNew);
        }

        /// <summary>
        /// Selects stored wound entries matching a batch from the front of the list, consumes that
        /// batch, and deletes the matches.
        /// </summary>
        private void DeleteWoundDocuDuplicates(int parameterCount, List<WoundDocu> woundDocuListNew)
        {

            // We accept that we will get no more than the maximum number of variables that SQLite accepts.
            // SQLite limits the number of variables that you can use in a query to the value of the constant SQLITE_MAX_VARIABLE_NUMBER, which defaults to 999. When you are using SQLLite with SQLAlchemy, you need to take this limit into account when constructing bulk insert and delete

            var query = "SELECT * FROM WoundDocu WHERE ";
            var whereStr = "";
            for (var d = 0; d < woundDocuListNew.Count * parameterCount && d < SQLITE_MAX_VARIABLE_NUMBER; d += parameterCount)
            {
                if (whereStr.Length > 0)
                {
                    whereStr += " OR ";
                }
                whereStr += $"(WoundDocu.PatientId = @p{d} AND WoundDocu.Date = @p{d + 1})";
            }
            query += whereStr;

            SQLiteCommand queryCommand = _sqliteConnection.CreateCommand(query);

            int maxCount = woundDocuListNew.Count * parameterCount;
            for (int index = 0; index < maxCount && index < SQLITE_MAX_VARIABLE_NUMBER; index += parameterCount)
            {
                // The bind loop never runs past the list's current length, so index 0 always
                // exists here.
                WoundDocu woundDocu = woundDocuListNew[0];
                queryCommand.Bind("@p" + index, woundDocu.PatientId);
                queryCommand.Bind("@p" + (index + 1), woundDocu.Date);
                woundDocuListNew.RemoveAt(0);
            }
            var wounddoubles = queryCommand.ExecuteQuery<WoundDocu>().ToList();
            // The query result is a list and is never null, so checking the count is enough to
            // return early.
            if (wounddoubles.Count == 0)
                return;

            // Delete old entries.
            query = "DELETE FROM WoundDocu WHERE ";
            whereStr = "";
            for (var d = 0; d < wounddoubles.Count * parameterCount; d += parameterCount)
            {
                if (whereStr.Length > 0)
                {
                    whereStr += " OR ";
                }
                whereStr += $"(WoundDocu.PatientId = @p{d} AND WoundDocu.Date = @p{d + 1})";
            }
            query += whereStr;
            queryCommand = _sqliteConnection.CreateCommand(query);
            var cnt = 0;
            for (var index = 0; index < wounddoubles.Count * parameterCount; index += parameterCount)
            {
                WoundDocu woundDocu = wounddoubles[cnt];
                queryCommand.Bind("@p" + index, woundDocu.PatientId);
                queryCommand.Bind("@p" + (index + 1), woundDocu.Date);
                cnt++;
            }
            queryCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Follows the same delete-then-write flow, for biographies. DeleteBiographyDuplicates is
        /// expected to shorten biographiesListNew on each call; otherwise the while loop would not
        /// end.
        /// </summary>
        private void FilterAndWriteBiographies(List<Biography> biographiesListNew)
        {
            // Two parameters, patient id and progress date, for each, so two places to be filled.
            int parameterCount = 2;

            if (biographiesListNew == null || !biographiesListNew.Any())
            {
                return;
            }

            // The copy is taken before deletion empties the incoming list. It is later used to
            // restore the entries for writing.
            List<Biography> biographiesList = biographiesListNew.ToList();

            // Delete old entries here.
            UpdateLoadingProgress(0, biographiesListNew.Count, _textSource.GetText("dialog_progressmessage_write_biography"));
            while (biographiesListNew.Count > 0)
            {
                UpdateLoadingProgress((int)((biographiesList.Count - biographiesListNew.Count) * 0.5));
                DeleteBiographyDuplicates(parameterCount, biographiesListNew);
            }

            // Restores the full set, then removes entries with CodeTrans 3 by reference before the
            // write.
            biographiesListNew = biographiesList.ToList();
            foreach (var biography in biographiesList.Where(
                biography => biography.CodeTrans == 3))
            {
                biographiesListNew.Remove(biography);
            }
            WriteItemsToDb(biographiesListNew);
        }
    }
}
