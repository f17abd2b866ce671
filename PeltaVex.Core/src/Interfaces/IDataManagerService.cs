using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Base;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Core.Interfaces;
/// <summary>
/// Writes the care documentation and the planning into the database and hands new and changed
/// entries on for upload.
/// </summary>
public interface IDataManagerService : IBaseMobileDataService
{
    Task<bool> InsertAddedService(AddedService service);
    Task<int> UpdateAddedService(AddedService service);
    Task<bool> DeleteAddedService(AddedService service);
    Task<bool> InsertAddedRaiServiceCode(AddedRaiServiceCode raiServiceCode);
    Task<bool> DeleteAddedRaiServiceCode(AddedRaiServiceCode raiServiceCode);
    Task<SyncResult> AddNewMedication(Medication medication);
    Task<SyncResult> AddNewMedication(Client currentClient, Staff currentStaff, DateTime beginDate, DateTime stopDate, string drug, string morning, string noon, string afternoon, string night, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday, bool sunday, string ext1, string ext3, string ext4);
    Task<ImageDocument> AddNewImage(ImageDocument imageDocument);
    Task<SyncResult> AddNewProgress(Progress newProgress, bool needToUpload = true);
    Task<SyncResult> AddNewVitalValues(Client currentClient, Staff currentStaff, DateTime date, string pulse, string pulseBem, string temperature, string temperatureBem, string bloodpressureSys, string bloodpressureDia, string bloodpressureBem, string bloodsugar, string bloodsugarBem, string weight, string weightBem, string height, int bowelMovementId, int vitalReserve1Id, int vitalReserve2Id, int vitalReserve3Id, string vitalReserveBem, string ext1, string ext2, string ext3);
    Task<SyncResult> AddNewVitalValues(VitalValues vitalValues);
    Task<SyncResult> AddNewWounddocu(WoundDocu woundDocu, Progress progress, bool needToUpload = true);
    Task<int> GetNextWoundNumber();
    Task SaveProgressForWounddocu(WoundDocu woundDocu, Progress progress);
    Task<int> AddNewProgressPicture(ProgressPicture progressPicture);
    Task<T> GetLastInsertedItem<T>() where T : BaseItem, new();
    Task<SyncResult> AddNewFallprotocol(Client currentClient, Staff currentStaff, DateTime falltime, string fallsite, string fallsiteComment, string fallart, string fallartComment, string fallcause, string fallcauseComment, string injurytype, string injurytypeComment, string medicalreport, string footwear, string falldescription, string ext1, string ext2, string ext3, string bedrail, string roll, string injurysite, string injurysiteComment, int doctorinfo, int measures, string footwearComment, string precautions, string precautionsComment, string aid, string aidComment, int familyDoc, int emergencydoc, int hospitalization, int hospital, int relatives, string relativesComment, int witnesses, string witnessesComment);
    Task<SyncResult> AddNewFallprotocol(FallProtocol fallProtocol);
    Task<SyncResult> AddNewPainProtocol(PainProtocol painProtocol);
    Task<SyncResult> AddNewPainprotocol(Client currentClient, Staff currentStaff, DateTime date, int item1, int item2, int item3, int item4, int item5, int item6, int item7, int item8, int item9, int item10, int item11, string verbal, string medication, string medicationComment, string resMedication, string resMedicationComment, string sideEffects, string ext1, string ext2, string ext3, string medicationText);
    Task<SyncResult> AddNewUrinetest(Urinetest urinetest);
    Task<SyncResult> AddNewUrinetest(Client currentClient, Staff currentStaff, DateTime testdate, int expert, string lc, string nitrit, string ph, string glucose, string ketone, string protein, string urobilinogen, string bilirubin, string blood, string hemoglobin, string designation, string deletetoken, string ext1, string ext2, string ext3);
    Task<SyncResult> AddNewImportExport(ImportExport importExport);
    Task<SyncResult> AddNewImportExport(Client currentClient, Staff currentStaff, DateTime date, double import, double export, string importtype, string exporttype, string importComment, string exportComment, string ext1, string ext2, string ext3, double currentneed);
    Task<SyncResult> AddNewCarePlanning(CarePlanning carePlanning);
    Task<SyncResult> AddNewCarePlanning(Client currentClient, Staff currentStaff, DateTime date, string coreProblem1, string coreGoal, string servicePlanning, string interventionPlanning1, string missionPlan, string missionBy, string closingEvaluation);
    Task<SyncResult> UpdateCarePlanningAsync(CarePlanning carePlanning);
    Task<SyncResult> UpdateWoundDocuAsync(WoundDocu woundDocu, Progress progress, bool needToUpload = true);
    Task<SyncResult> UpdateProgressAsync(Progress progress);
    Task<bool> AddNewService(Service oldService, int patientId, DateTime date, DateTime startTime, DateTime endTime, string count, string comment, bool additionalService, bool done, List<AddedRaiServiceCode> raiList, int serviceType);
    Task DeleteOldRecords();
    Task UpdateServiceTable();
    Task UpdateAdditionalServiceTable();
    Task<int> UpdateImageDocument(ImageDocument imageDocument);
    Task<int> UpdateProgress(Progress progress);
    Task<int> UpdateVitalValues(VitalValues vitalvalues);
    Task<int> UpdateMedication(Medication medication);
    Task<SyncResult> UpdateMedicationAsync(Medication medication);
    Task<SyncResult> UpdateCarePlanning(CarePlanning carePlanning);
    Task<int> RemoveStoppedCarePlanningItems();
    Task<int> UpdateWounddocu(WoundDocu woundDocu, bool fireUpdateMessages = true);
    Task<int> UpdateFallProtocoll(FallProtocol fallProtocol);
    Task<int> UpdatePainProtocoll(PainProtocol painProtocol);
    Task<int> UpdateUrineTest(Urinetest urinetest);
    Task<int> UpdateImportExport(ImportExport importExport);
    Task UpdatePlanningById(Service operationalService);
    Task UpdatePlanningById(int planningServerId, DateTime date, DateTime startTime, DateTime endTime, string comment, bool done, string loggingShownDuration, string loggingCalculatedDuration, int serviceType, string count);
    Task DeselectPlanningChildren(int planningId);
    Task UpdatePlanningChildrenListByPlanningId(int planningId, List<AddedRaiServiceCode> addedRaiService);
    Task<SyncResult> UpdateBiography(Biography biography, Staff currentStaff);

    /// <summary>
    /// Writes one pick-list entry: codeTrans "3" deletes it, any other numeric code inserts or
    /// replaces it (the code is kept as its Type), a missing or non-numeric code changes nothing.
    /// </summary>
    Task CreateSpinnerTable(string codeTrans, int id, string designation, SpinnerTableType spinnerTableType);

    /// <summary>
    /// Imports a download of the server (sync or sync&amp;full) into the tables: rows with codtr "3"
    /// are deleted, other rows are inserted or, when a row with the same ServerId exists, updated in
    /// place. isInitialSync marks every written row as read. Runs UpdateServiceTable,
    /// UpdateAdditionalServiceTable and DeleteOldRecords afterwards.
    /// </summary>
    Task WriteServerData(Models.Api.Import.ServerData data, bool isInitialSync);

    /// <summary>
    /// As WriteServerData(data, isInitialSync); reports one step per table group to progress
    /// (Value of MaxValue, with the group's name as Message).
    /// </summary>
    Task WriteServerData(Models.Api.Import.ServerData data, bool isInitialSync, IProgress<ProgressPopupInfo> progress);

    /// <summary>
    /// The server's messages (get_push_all), all the user's: a message not yet held is inserted, a
    /// held one takes the server's read state, and the device's own copy of a sent message (id "0")
    /// takes the server's id instead of being stored twice. Held messages the server does not list
    /// are removed, except the user's own not yet sent; each colleague's count of new messages is
    /// counted again.
    /// </summary>
    Task WriteAllMessagesToDb(List<PushMessage> messageList);

    /// <summary>
    /// Stores a message written by the user, as distinct from received ones.
    /// </summary>
    Task WriteOwnMessageToDb(PushMessage pushMessage);

    Task MarkMessagesFromMessageTreeAsRead(string mid);

    /// <summary>
    /// Transfer 2: the server does not know yet that the message was read.
    /// </summary>
    Task MarkMessagesFromMessageTreeAsNotTransferedByMessageId(string mid);

    Task UpdateStaffNewDate(int staffId, DateTime datum);

    Task UpdateStaffSetAsRead(int staffId);
}
