/*
 * Contract for the local data layer: checking and recreating the database, writing sync payloads,
 * and creating, updating and copying care records such as progress notes, vital values,
 * medication, wound documentation, fall and pain protocols, urine tests, import/export entries,
 * care planning and biography. It also stores push messages and staff message dates. Create
 * methods and the Async updates return a SyncResult, synchronous updates return an int, and
 * service and planning changes return nothing. Sync data comes in two forms: file content turned
 * into rows by PrepareDataForWriting and stored by WriteDataToSqLite, or a REST Rootobject written
 * by WriteRestData.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.Rest;

namespace PeltaVex.Core.Services
{
    public interface IProcessDataService
    {
        /// <summary>
        /// Event for reporting loading progress; its payload is defined by
        /// LoadingProgressChangedEventHandler.
        /// </summary>
        event LoadingProgressChangedEventHandler OnLoadingProgressChanged;

        /// <summary>
        /// Shared flag for whether the current sync is the first one;
        /// ICarePlanningWithSyncDate.SetEntryHasBeenRead takes the same notion as a parameter.
        /// </summary>
        bool IsInitialSync { get; set; }

        void ValidateDataBase();

        /// <summary>
        /// Returns a Task, unlike ValidateDataBase, so callers must await it to know it has
        /// finished.
        /// </summary>
        Task RecreateDatabase();

        void InsertAddedService(AddedService service);

        void DeleteAddedService(AddedService service);

        void InsertAddedRaiServiceCode(AddedRaiServiceCode raiServiceCode);

        void DeleteAddedRaiServiceCode(AddedRaiServiceCode raiServiceCode);

        void UpdateServiceTable();

        void UpdateAdditionalServiceTable();

        void UpdateStaffPassword(int staffId, string password);

        void UpdateImage(Image image);

        /// <summary>
        /// Limited to BaseItem types with a parameterless constructor, which SQLite-net needs in
        /// order to build rows of T.
        /// </summary>
        T GetLastInsertedItem<T>() where T : BaseItem, new();

        Task<Image> AddNewImage(Image image);

        Task<SyncResult> AddNewProgress(Progress newProgress);

        /// <summary>
        /// All readings and their paired ...Bem remarks are strings; only the bowel movement and
        /// the three reserve fields are ints.
        /// </summary>
        Task<SyncResult> AddNewVitalvalues(Client currentClient, Staff currentStaff, DateTime date,
            string pulse, string pulseBem, string temperature, string temperatureBem,
            string bloodpressureSys, string bloodpressureDia, string bloodpressureBem,
            string bloodsugar, string bloodsugarBem, string weight, string weightBem,
            string height, int bowelMovementId, int vitalReserve1Id, int vitalReserve2Id, int vitalReserve3Id,
            string vitalReserveBem, string ext1, string ext2, string ext3);

        Task<SyncResult> AddNewWounddocu(WoundDocu woundDocu, Progress progress);

        /// <summary>
        /// Returns an int rather than a SyncResult; IProgressImagesService declares the same
        /// method.
        /// </summary>
        Task<int> AddNewProgressPicture(ProgressPicture progressPicture);

        /// <summary>
        /// Most entries pass a value plus a ...Comment string; doctorinfo, measures, familyDoc,
        /// emergencydoc, hospitalization, hospital, relatives and witnesses are ints.
        /// </summary>
        Task<SyncResult> AddNewFallprotocol(Client currentClient, Staff currentStaff, DateTime falltime, string fallsite,
            string fallsiteComment, string fallart, string fallartComment, string fallcause, string fallcauseComment,
            string injurytype, string injurytypeComment,
            string medicalreport, string footwear, string falldescription, string ext1, string ext2, string ext3,
            string bedrail, string roll, string injurysite, string injurysiteComment, int doctorinfo, int measures,
            string footwearComment, string precautions,
            string precautionsComment, string aid, string aidComment, int familyDoc, int emergencydoc,
            int hospitalization, int hospital, int relatives, string relativesComment, int witnesses,
            string witnessesComment);

        /// <summary>
        /// Eleven int items, item1 to item11, are followed by string fields; medicationText comes
        /// last, after the ext fields.
        /// </summary>
        Task<SyncResult> AddNewPainprotocol(Client currentClient, Staff currentStaff, DateTime date, int item1,
            int item2, int item3, int item4, int item5, int item6, int item7, int item8, int item9, int item10,
            int item11,
            string verbal, string medication, string medicationComment, string resMedication,
            string resMedicationComment, string sideEffects, string ext1, string ext2, string ext3, string medicationText);

        /// <summary>
        /// Unlike the other create methods this returns nothing; count is a string, and raiList
        /// carries the attached AddedRaiServiceCode items.
        /// </summary>
        void AddNewService(Service oldService, int patientId, DateTime date, DateTime startTime, DateTime endTime,
            string count, string comment, bool additionalService, bool done, List<AddedRaiServiceCode> raiList,
            int serviceType);

        Task<SyncResult> AddNewUrinetest(Client currentClient, Staff currentStaff, DateTime testdate, int expert,
            string lc, string nitrit, string ph, string glucose, string ketone, string protein, string urobilinogen,
            string bilirubin, string blood, string hemoglobin,
            string designation, string deletetoken, string ext1, string ext2, string ext3);

        /// <summary>
        /// import, export and currentneed are doubles; the types and comments are strings.
        /// </summary>
        Task<SyncResult> AddNewImportExport(Client currentClient, Staff currentStaff, DateTime date, double import,
            double export, string importtype,
            string exporttype, string importComment, string exportComment, string ext1, string ext2, string ext3, double currentneed);

        Task<SyncResult> AddNewCarePlanning(Client currentClient, Staff currentStaff, DateTime date,
            string coreProblem1,
            string coreGoal, string servicePlanning, string interventionPlanning1,
            string missionPlan,
            string missionBy, string closingEvaluation);

        /// <summary>
        /// Async counterparts of UpdateCarePlanning and UpdateWounddocu, returning a SyncResult
        /// instead of an int.
        /// </summary>
        Task<SyncResult> UpdateCarePlanningAsync(CarePlanning carePlanning);

        Task<SyncResult> UpdateWoundDocuAsync(WoundDocu woundDocu);

        void SaveProgressForWounddocu(WoundDocu woundDocu, Progress progress);

        void UpdatePlanningById(int planningId, DateTime date, DateTime startTime, DateTime endTime, string comment,
            bool done, string loggingShownDuration, string loggingCalculatedDuration, int serviceType);

        /// <summary>
        /// Planning children are updated from a list of AddedRaiServiceCode items or deselected,
        /// both keyed by planning id.
        /// </summary>
        void UpdatePlanningChildrenListByPlanningId(int planningId, List<AddedRaiServiceCode> raiList);

        void DeselectPlanningChildren(int planningId);

        /// <summary>
        /// The result maps a string key to rows given as string arrays; that map, plus a sync date,
        /// is what WriteDataToSqLite takes.
        /// </summary>
        Dictionary<string, List<string[]>> PrepareDataForWriting(string fileContent);

        void WriteDataToSqLite(Dictionary<string, List<string[]>> insertValues, DateTime syncDate);

        void WriteRestData(Rootobject result);

        /// <summary>
        /// Takes a Staff but no Client; the death dates and mobilityFactor are nullable.
        /// </summary>
        Task<SyncResult> UpdateBiography(Staff currentStaff, DateTime date, string father, DateTime? fatherDeathDate,
            string fatherProfession,
            string mother, DateTime? motherDeathDate, string motherProfession, string sibling1, string sibling2,
            string sibling3, DateTime? sibling1DeathDate, DateTime? sibling2DeathDate, DateTime? sibling3DeathDate,
            string child1, string child2, string child3, DateTime? child1DeathDate, DateTime? child2DeathDate,
            DateTime? child3DeathDate, string childhood,
            string schoolEducation, string formativeContemporaryEvents, string marriage, string houseMovings,
            string specialEvents, string livingConditions, string relatedPeople, string hobby, string diets,
            string miscellaneous, string notes,
            bool anticoagulate, string allergies, int? mobilityFactor);

        /// <summary>
        /// Each synchronous update returns an int; UpdateWounddocu fires update messages unless
        /// fireUpdateMessages is false.
        /// </summary>
        int UpdateProgress(Progress progress);

        Task<SyncResult> UpdateProgressAsync(Progress progress);

        int UpdateVitalValues(Vitalvalues vitalvalues);

        int UpdateMedication(Medication medication);

        Task<SyncResult> UpdateMedicationAsync(Medication medication);

        int UpdateCarePlanning(CarePlanning carePlanning);

        int UpdateWounddocu(WoundDocu woundDocu, bool fireUpdateMessages = true);

        int UpdateFallProtocoll(FallProtocol fallProtocol);

        int UpdatePainProtocoll(PainProtocol painProtocol);

        int UpdateUrineTest(Urinetest urinetest);

        int UpdateImportExport(ImportExport importExport);

        void WriteItemsToDb<T>(List<T> insertList, bool trackLoadingState = false);

        /// <summary>
        /// Takes the old and new entry and returns a single CarePlanningItemWithSyncDate, with an
        /// int codeTrans like one SetEntryHasBeenRead overload.
        /// </summary>
        CarePlanningItemWithSyncDate CheckEntryHasBeenRead(CarePlanningItemWithSyncDate oldProgress,
            CarePlanningItemWithSyncDate newProgress, int codeTrans);

        Task InitPushSettingsTable();

        Task ReInitPushDB();

        void SetLoginLogout(int flag);

        void WriteMessageToDb(PushMessage pushMessage);

        void WriteAllMessagesToDb(List<PushMessage> messageList);

        void WriteOwnMessageToDb(PushMessage pushMessage);

        /// <summary>
        /// Message-tree marks are keyed by a string mid for the read mark and for one
        /// not-transferred variant, and by an int id otherwise.
        /// </summary>
        void MarkMessagesFromMessageTreeAsRead(string mid);

        void UpdateStaffLastMessageDate(List<PushMessage> _messageList, int currentStaff);

        void UpdateStaffNewDate(int staffId, DateTime datum);

        void UpdateStaffNewMessage(int staffId, string datum);

        void UpdateStaffSetAsRead(int staffId);

        void UpdateMessageDirection(int staffId);

        void MarkMessagesFromMessageTreeAsTransfered(int id);

        void MarkMessagesFromMessageTreeAsNotTransfered(int id);

        void MarkMessagesFromMessageTreeAsNotTransferedByMessageId(string mid);

        /// <summary>
        /// Dose times are strings, the seven weekdays are bools, and the extra fields are ext1,
        /// ext3 and ext4.
        /// </summary>
        Task<SyncResult> AddNewMedication(Client currentClient, Staff currentStaff, DateTime beginDate,
            DateTime stopDate,
            string drug, string morning, string noon, string afternoon, string night, bool monday,
            bool tuesday,
            bool wednesday, bool thursday, bool friday, bool saturday, bool sunday, string ext1, string ext3,
            string ext4);

        Medication CopyMedication(Medication item);

        CarePlanning CopyCarePlanning(CarePlanning item);

        WoundDocu CopyWoundDocu(WoundDocu item, int staffid, string nickname);

        WoundDocu SaveWoundDocuCopy(WoundDocu woundDocu);

        void DeleteOldRecords();
    }
}
