/*
 * Stores patient records and service planning in the local database through the inherited
 * base-service helpers, and many create and update methods then push pending rows to the server
 * through the export service and return its SyncResult. Most record types come in two forms: one
 * overload stores an entity the caller built, and the other builds it from loose arguments,
 * stamping patient, staff, timestamps, IsNew and EntryHasBeenRead. IsNew and IsChanged are the
 * shared flags that mark a row as created or edited on the device. Planning methods round
 * AddedService times to whole minutes and, when the gapless setting is on, shift the same day's
 * services so each one starts where the one before it ends. A cleanup method prunes older records
 * per patient.
 */
#nullable disable
using System.Diagnostics;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.DbMigration.ExtensionMethods;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Services.Data;

public partial class DataManagerService(
	IExportDataService exportDataService,
	ISettingsService settingsService,
	IDatabaseService databaseService,
	ITallevioCrashlyticsService tallevioCrashlyticsService) : BaseMobileDataService(settingsService, databaseService, tallevioCrashlyticsService), IDataManagerService
{
	/// <summary>
	/// Upload entry point for every method that ends in UploadAddedData. The local write is always
	/// awaited first, so if the upload fails or throws, the row is still stored on the device.
	/// </summary>
	IExportDataService _exportDataService = exportDataService;

	/// <summary>
	/// If codeTrans equals TransferCode.Delete, the row is removed under the key
	/// SpinnerModel.CreateKey builds from the table type and id. Any other code must parse as an
	/// int, which becomes the row's type. A null or empty code, or a non-numeric one, matches
	/// neither branch and changes nothing.
	/// </summary>
	public async Task CreateSpinnerTable(string codeTrans, int id, string designation, SpinnerTableType spinnerTableType)
	{
		// 2025-07-29: If codeTrans = 3 delete the entry, else insert or replace with id, designation, codeTrans and type
		if (!string.IsNullOrEmpty(codeTrans) && codeTrans.Equals(TransferCode.Delete))
		{
			await DeleteItemByKeyAsync<SpinnerModel>(SpinnerModel.CreateKey(spinnerTableType, id));
		}
		else if (int.TryParse(codeTrans, out var type))
		{
			await InsertOrReplaceAsync(new SpinnerModel(id, designation, type, spinnerTableType));
		}
	}
	#region AddedService

	public async Task<bool> InsertAddedService(AddedService service)
	{
		// Writes the row as given. Unlike UpdateAddedService, it does not convert dates to UTC
		// first.
		return await AddItemAsync(service);
	}

	public async Task<int> UpdateAddedService(AddedService service)
	{
		// The entity's dates are converted from local time to UTC before the row is written.
		service.DeepConvertToUtc(TimeZoneInfo.Local);
		return await UpdateAsync(service);
	}

	public async Task<bool> DeleteAddedService(AddedService service)
	{
		return await DeleteItemAsync(service);
	}

	#endregion

	#region AddedRaiServiceCode

	public async Task<bool> InsertAddedRaiServiceCode(AddedRaiServiceCode raiServiceCode)
	{
		return await AddItemAsync(raiServiceCode);
	}

	public async Task<bool> DeleteAddedRaiServiceCode(AddedRaiServiceCode raiServiceCode)
	{
		return await DeleteItemAsync(raiServiceCode);
	}

	#endregion

	#region Medication

	public async Task<SyncResult> AddNewMedication(Medication medication)
	{
		// Reuses Ext4 from the first stored medication, so new entries carry the same value as
		// rows that are already stored. If the table is empty or that field is blank, a fixed
		// default string is used instead.
		var cachedMedication = await GetTableQuery<Medication>().FirstOrDefaultAsync();
		var compendiumId = cachedMedication != null && !string.IsNullOrEmpty(cachedMedication.Ext4)
			? cachedMedication.Ext4
			: "https://www.compendium.ch/";

		medication.Ext4 = compendiumId;
		await AddItemAsync(medication);
		return await _exportDataService.UploadAddedData();
	}


	/// <summary>
	/// Builds a row flagged IsNew and already read, choosing Ext4 the same way as the other
	/// overload, then stores it and uploads. A null currentClient throws before anything is
	/// written.
	/// </summary>
	public async Task<SyncResult> AddNewMedication(Client currentClient, Staff currentStaff, DateTime beginDate, DateTime stopDate, string drug, string morning, string noon, string afternoon, string night, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday, bool sunday, string ext1, string ext3, string ext4)
	{
		var cachedMedication = await GetTableQuery<Medication>().FirstOrDefaultAsync();
		var compendiumId = cachedMedication != null && !string.IsNullOrEmpty(cachedMedication.Ext4)
			? cachedMedication.Ext4
			: "https://www.compendium.ch/";

		var medication = new Medication
		{
			PatientId = currentClient.PatientId,
			EntryHasBeenRead = true,
			Drug = drug,
			BeginDate = beginDate,
			StopDate = stopDate,
			Morning = morning,
			Noon = noon,
			Afternoon = afternoon,
			Night = night,
			Ext1 = ext1,
			Ext3 = ext3,
			Ext4 = compendiumId,
			Monday = monday,
			Tuesday = tuesday,
			Wednesday = wednesday,
			Thursday = thursday,
			Friday = friday,
			Saturday = saturday,
			Sunday = sunday,
			IsNew = true
		};

		await AddItemAsync(medication);
		return await _exportDataService.UploadAddedData();
	}

	#endregion

	#region ImageDocument 
	public async Task<ImageDocument> AddNewImage(ImageDocument imageDocument)
	{
		await AddItemAsync(imageDocument);
		// The row is re-read by the last inserted rowid, so the returned object carries the Id the
		// database assigned. FirstAsync throws if no ImageDocument has that id.
		var lastId = await GetLastInsertRowId();
		var insertedItem = await GetTableQuery<ImageDocument>().FirstAsync(x => x.Id == lastId);

		// The caller's ImageBytes are copied onto the re-read instance before the update with
		// children, so the bytes travel with the stored row. The upload result is ignored and the
		// reloaded item is returned.
		insertedItem.ImageBytes = imageDocument.ImageBytes;
		await UpdateWithChildrenAsync(insertedItem);
		await _exportDataService.UploadAddedData();

		return insertedItem;
	}
	#endregion

	#region Progress

	/// <summary>
	/// Image dates are converted to UTC before the insert with children. If needToUpload is false,
	/// the caller gets Ok without any upload, which lets several writes share one later upload.
	/// </summary>
	public async Task<SyncResult> AddNewProgress(Progress newProgress, bool needToUpload = true)
	{
		// 2025-07-29: Convert the date to utc
		foreach (var imageDocument in newProgress.Images)
		{
			imageDocument.DeepConvertToUtc(TimeZoneInfo.Local);
		}
		await InsertWithChildrenAsync(newProgress, true);

		if (needToUpload)
		{
			return await _exportDataService.UploadAddedData();
		}
		return SyncResult.Ok;
	}

	#endregion

	#region VitalValues

	public async Task<SyncResult> AddNewVitalValues(Client currentClient, Staff currentStaff, DateTime date, string pulse, string pulseBem, string temperature, string temperatureBem, string bloodpressureSys, string bloodpressureDia, string bloodpressureBem, string bloodsugar, string bloodsugarBem, string weight, string weightBem, string height, int bowelMovementId, int vitalReserve1Id, int vitalReserve2Id, int vitalReserve3Id, string vitalReserveBem, string ext1, string ext2, string ext3)
	{
		var vitalValues = new VitalValues
		{
			PatientId = currentClient.PatientId,
			Date = date,
			Pulse = pulse,
			PulseBem = pulseBem,
			Temperature = temperature,
			TemperatureBem = temperatureBem,
			BloodpressureSys = bloodpressureSys,
			BloodpressureDia = bloodpressureDia,
			BloodpressureBem = bloodpressureBem,
			Bloodsugar = bloodsugar,
			BloodsugarBem = bloodsugarBem,
			Weight = weight,
			WeightBem = weightBem,
			Height = height,
			BowelMovement = bowelMovementId,
			VitalReserve1 = vitalReserve1Id,
			VitalReserve2 = vitalReserve2Id,
			VitalReserve3 = vitalReserve3Id,
			VitalReserveBem = vitalReserveBem,
			Ext1 = ext1,
			Ext2 = ext2,
			Ext3 = ext3,
			Initials = currentStaff.Nickname,
			StaffId = currentStaff.Id,
			IsNew = true,
			EntryHasBeenRead = true
		};

		await AddItemAsync(vitalValues);
		return await _exportDataService.UploadAddedData();
	}

	public async Task<SyncResult> AddNewVitalValues(VitalValues vitalValues)
	{
		await AddItemAsync(vitalValues);
		return await _exportDataService.UploadAddedData();
	}

	#endregion

	#region Woundedocu

	/// <summary>
	/// The order matters. The row is inserted first, then numbered, then updated. After that the
	/// progress is saved so its Point can hold the new WoundNr. With needToUpload false, Ok is
	/// returned without sending anything.
	/// </summary>
	public async Task<SyncResult> AddNewWounddocu(WoundDocu woundDocu, Progress progress, bool needToUpload = true)
	{
		await AddItemAsync(woundDocu);
		woundDocu.WoundNr = await GetNextWoundNumber();
		await UpdateAsync(woundDocu);
		
		// Save progress after woundDocu is created to make sure we have the woundNr
		await SaveProgressForWounddocu(woundDocu, progress);
		if (needToUpload)
		{
			return await _exportDataService.UploadAddedData();
		}
		return SyncResult.Ok;
	}

	/// <summary>
	/// Takes the larger of the highest ServerId and the highest local WoundNr and adds one. For
	/// example, a ServerId max of 12 and a WoundNr max of 15 give 16. In an empty table both MAX
	/// results are null, so the ?? 0 fallbacks yield 1.
	/// </summary>
	public async Task<int> GetNextWoundNumber()
	{
		var maxServerIdResult = await ExecuteScalarAsync<int?>("SELECT MAX(ServerId) FROM WoundDocu");
		var maxLocalIdResult = await ExecuteScalarAsync<int?>("SELECT MAX(WoundNr) FROM WoundDocu");
		int maxId = Math.Max(maxServerIdResult ?? 0, maxLocalIdResult ?? 0);
		return maxId + 1;
	}

	public async Task SaveProgressForWounddocu(WoundDocu woundDocu, Progress progress)
	{
		// A progress entry is saved only if it exists and has at least one image. A null progress,
		// or one with no images, is skipped silently.
		if (progress != null && progress.Images.Any())
		{
			// 2025-07-29: Convert the date to utc
			foreach (var imageDocument in progress.Images)
			{
				imageDocument.DeepConvertToUtc(TimeZoneInfo.Local);
			}
			
			// The progress is linked to the wound through Point, which holds the wound number as
			// text.
			progress.Point = woundDocu.WoundNr.ToString();
			await InsertWithChildrenAsync(progress, true);
		}
	}

	#endregion

	#region ProgressPicture

	public async Task<int> AddNewProgressPicture(ProgressPicture progressPicture)
	{
		// Returns the Id through GetLastInsertedItem, which looks the row up by the last inserted
		// rowid.
		await AddItemAsync(progressPicture);
		var lastItem = await GetLastInsertedItem<ProgressPicture>();
		return lastItem.Id;
	}

	public async Task<T> GetLastInsertedItem<T>() where T : BaseItem, new()
	{
		// Matches the last rowid against T's Id. FirstOrDefaultAsync returns null if T's table has
		// no row with that id.
		var lastId = await GetLastInsertRowId();
		return await GetTableQuery<T>().FirstOrDefaultAsync(x => x.Id == lastId);
	}

	#endregion

	#region FallProtocol

	public async Task<SyncResult> AddNewFallprotocol(Client currentClient, Staff currentStaff, DateTime falltime, string fallsite, string fallsiteComment, string fallart, string fallartComment, string fallcause, string fallcauseComment, string injurytype, string injurytypeComment, string medicalreport, string footwear, string falldescription, string ext1, string ext2, string ext3, string bedrail, string roll, string injurysite, string injurysiteComment, int doctorinfo, int measures, string footwearComment, string precautions, string precautionsComment, string aid, string aidComment, int familyDoc, int emergencydoc, int hospitalization, int hospital, int relatives, string relativesComment, int witnesses, string witnessesComment)
	{
		// Date and StaffDate record when the entry was made (now). FallTime holds when the fall
		// happened, as passed in.
		var fallProtocol = new FallProtocol
		{
			Date = DateTime.Now,
			StaffDate = DateTime.Now,
			PatientId = currentClient.PatientId,
			FallTime = falltime,
			Fallsite = fallsite,
			FallsiteComment = fallsiteComment,
			Fallart = fallart,
			FallartComment = fallartComment,
			Fallcause = fallcause,
			FallcauseComment = fallcauseComment,
			Injurytype = injurytype,
			InjurytypeComment = injurytypeComment,
			MedicalReport = medicalreport,
			Footwear = footwear,
			Falldescription = falldescription,
			Ext1 = ext1,
			Ext2 = ext2,
			Ext3 = ext3,
			Bedrail = bedrail,
			Roll = roll,
			StaffId = currentStaff.Id,
			Initials = currentStaff.Nickname,
			Injurysite = injurysite,
			InjurysiteComment = injurysiteComment,
			Doctorinfo = doctorinfo,
			Measures = measures,
			FootwearComment = footwearComment,
			Precautions = precautions,
			PrecautionsComment = precautionsComment,
			Aid = aid,
			AidComment = aidComment,
			Familydoctor = familyDoc,
			Emergencydoctor = emergencydoc,
			Hospitalization = hospitalization,
			Hospital = hospital,
			RelativesInform = relatives,
			RelativesInformComment = relativesComment,
			Witnesses = witnesses,
			WitnessesComment = witnessesComment,
			IsNew = true,
			EntryHasBeenRead = true
		};

		await AddItemAsync(fallProtocol);
		return await _exportDataService.UploadAddedData();
	}

	public async Task<SyncResult> AddNewFallprotocol(FallProtocol fallProtocol)
	{
		await AddItemAsync(fallProtocol);
		return await _exportDataService.UploadAddedData();
	}

	#endregion

	#region PainProtocol

	public async Task<SyncResult> AddNewPainProtocol(PainProtocol painProtocol)
	{
		await AddItemAsync(painProtocol);
		return await _exportDataService.UploadAddedData();
	}

	public async Task<SyncResult> AddNewPainprotocol(Client currentClient, Staff currentStaff, DateTime date, int item1, int item2, int item3, int item4, int item5, int item6, int item7, int item8, int item9, int item10, int item11, string verbal, string medication, string medicationComment, string resMedication, string resMedicationComment, string sideEffects, string ext1, string ext2, string ext3, string medicationText)
	{
		// Date keeps only the calendar day of the argument, and Time keeps the full value. ErDate
		// and StaffDate are stamped with the current time.
		var painProtocol = new PainProtocol
		{
			Date = date.Date,
			Time = date,
			PatientId = currentClient.PatientId,
			Item1 = item1,
			Item2 = item2,
			Item3 = item3,
			Item4 = item4,
			Item5 = item5,
			Item6 = item6,
			Item7 = item7,
			Item8 = item8,
			Item9 = item9,
			Item10 = item10,
			Item11 = item11,
			Verbal = verbal,
			Medication = medication,
			MadicationComment = medicationComment,
			MedicationRes = resMedication,
			MedicationResComment = resMedicationComment,
			Sideeffects = sideEffects,
			Ext1 = ext1,
			Ext2 = ext2,
			Ext3 = ext3,
			ErDate = DateTime.Now,
			StaffDate = DateTime.Now,
			StaffId = currentStaff.Id,
			Initials = currentStaff.Nickname,
			MedicationText = medicationText,
			IsNew = true,
			EntryHasBeenRead = true
		};

		await AddItemAsync(painProtocol);
		return await _exportDataService.UploadAddedData();
	}

	#endregion

	#region Urinetest

	public async Task<SyncResult> AddNewUrinetest(Urinetest urinetest)
	{
		await AddItemAsync(urinetest);
		return await _exportDataService.UploadAddedData();
	}

	public async Task<SyncResult> AddNewUrinetest(Client currentClient, Staff currentStaff, DateTime testdate, int expert, string lc, string nitrit, string ph, string glucose, string ketone, string protein, string urobilinogen, string bilirubin, string blood, string hemoglobin, string designation, string deletetoken, string ext1, string ext2, string ext3)
	{
		// Testdate comes from the caller, while Date and Staffdate record the moment of entry.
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

		await AddItemAsync(urinetest);
		return await _exportDataService.UploadAddedData();
	}

	#endregion

	#region ImportExport

	public async Task<SyncResult> AddNewImportExport(ImportExport importExport)
	{
		await AddItemAsync(importExport);
		return await _exportDataService.UploadAddedData();
	}

	public async Task<SyncResult> AddNewImportExport(Client currentClient, Staff currentStaff, DateTime date, double import, double export, string importtype, string exporttype, string importComment, string exportComment, string ext1, string ext2, string ext3, double currentneed)
	{
		// CurrentDate and StaffDate are stamped now. The measured date is the caller's date.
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

		await AddItemAsync(importExport);
		return await _exportDataService.UploadAddedData();
	}
	#endregion

	#region CarePlanning

	public async Task<SyncResult> AddNewCarePlanning(CarePlanning carePlanning)
	{
		// 2023-07-17: ALWAYS mark this care planning as new (and not changed)
		// from tblpflegeplanung.peplKomprimiert == 1 works only for NEW planning items 
		// since the server does not register planung item updates via peplKomprimiert == 1
		// NEW planning items are to be added as "new items on the microsoft sql side" 
		// because there is no update function for new items comming from the app. 
		carePlanning.IsNew = true;
		// These flags are forced no matter what the caller set, so a reused object is still stored
		// as a fresh item.
		carePlanning.IsChanged = false;
		carePlanning.EntryHasBeenRead = true;
		await AddItemAsync(carePlanning);
		return await _exportDataService.UploadAddedData();
	}

	public async Task<SyncResult> AddNewCarePlanning(Client currentClient, Staff currentStaff, DateTime date, string coreProblem1, string coreGoal, string servicePlanning, string interventionPlanning1, string missionPlan, string missionBy, string closingEvaluation)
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

		await AddItemAsync(carePlanning);
		return await _exportDataService.UploadAddedData();
	}

	public async Task<SyncResult> UpdateCarePlanningAsync(CarePlanning carePlanning)
	{
		// Save serverId as ext4 when not null
		if (carePlanning.ServerId.HasValue)
		{
			// Ext4 keeps a text copy of the server id whenever one exists.
			carePlanning.Ext4 = carePlanning.ServerId.ToString();
		}

		// IMPORTANT: We are no longer setting IsNew = true here, as we want to preserve the original value. Currently we are however setting IsChanged = true
		carePlanning.IsChanged = true;
		carePlanning.EntryHasBeenRead = true;

		await UpdateCarePlanning(carePlanning);
		return await _exportDataService.UploadAddedData();
	}
	#endregion

	#region Wounddocu

	public async Task<SyncResult> UpdateWoundDocuAsync(WoundDocu woundDocu, Progress progress, bool needToUpload = true)
	{
		// The progress is saved before the update, using the WoundNr the caller's object already
		// holds.
		await SaveProgressForWounddocu(woundDocu, progress);

		// IMPORTANT: We are no longer setting IsNew = true here, as we want to preserve the original value. Currently we are however setting IsChanged = true
		woundDocu.IsChanged = true;
		woundDocu.EntryHasBeenRead = true;
		// UpdateWounddocu converts the dates to UTC before writing.
		await UpdateWounddocu(woundDocu, true);
		if (needToUpload)
		{
			return await _exportDataService.UploadAddedData();
		}
		return SyncResult.Ok;
	}
	#endregion

	#region Progress

	public async Task<SyncResult> UpdateProgressAsync(Progress progress)
	{
		// Writes the progress together with its child rows, then uploads.
		await UpdateWithChildrenAsync(progress);
		return await _exportDataService.UploadAddedData();
	}
	#endregion

	#region Services

	public async Task<bool> AddNewService(Service oldService, int patientId, DateTime date, DateTime startTime, DateTime endTime, string count, string comment, bool additionalService, bool done, List<AddedRaiServiceCode> raiList, int serviceType)
	{
		try
		{
			// True only for a non-empty list. This decides both the HasChildren flag and whether
			// children are inserted.
			var hasChildren = raiList != null && raiList.Any();
			// Seconds and sub-seconds are dropped and the kind is set to Local. For example,
			// 08:17:42 becomes 08:17:00.
			startTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, 0, DateTimeKind.Local);
			endTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute, 0, DateTimeKind.Local);
			var staffId = await GetCurrentStaffId();
			// Copies reference data from the planned service. oldService.ServerId.Value throws if
			// ServerId is null, and the catch below turns that into false.
			var newService = new AddedService
			{
				RefId = oldService.ServerId.Value,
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
			// The parent must be inserted before its children, because each child is pointed at
			// newService.Id after the insert.
			await InsertAddedService(newService);

			if (hasChildren)
			{
				foreach (var child in raiList)
				{
					child.RefServiceId = newService.Id;
					await InsertAddedRaiServiceCode(child);
				}
			}

			// Rescheduling runs only when the gapless setting is on and the service is not an
			// additional one.
			if (await GetGapless() && !additionalService)
			{
				await MaintainGaplessPlanningNewAdmin(newService);
			}

			return true;
		}
		catch (Exception e)
		{
			Debugger.Break();
			// Any failure is logged through the crash-reporting singleton and reported as false.
			// Rows written before the failure stay in place.
			TallevioCrashlyticsService.Instance.LogException("DataManagerService.AddNewService", e);
			return false;
		}
	}

	#endregion

	public async Task DeleteOldRecords()
	{
		// For each record table, ROW_NUMBER numbers a patient's rows from newest to oldest,
		// counting only rows with IsNew = 0. A row is deleted only if it ranks after the 50 newest
		// and is older than 90 days, so each patient keeps at least 50 synced rows plus every
		// recent one. Date/10000000 - 62135596800 turns .NET ticks into Unix seconds:
		// 621355968000000000 ticks gives 0, which is 1970-01-01. Added services and their RAI
		// codes follow a plain 90-day rule. Read messages are kept for 180 days. PushMessage dates
		// are text, rebuilt from DD.MM.YYYY into YYYYMMDD so they compare as strings.
		string query =
			@"DELETE FROM VitalValues where Id in 
						(SELECT vitalwerte_grouped.Id
						FROM 
							(SELECT *, ROW_NUMBER() OVER (
										PARTITION BY PatientId
										ORDER BY Date desc
									) AS Sort
								FROM VitalValues where IsNew = 0) vitalwerte_grouped LEFT JOIN VitalValues ON vitalwerte_grouped.Id = VitalValues.Id
							WHERE vitalwerte_grouped.Sort > 50 and datetime(VitalValues.Date/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days')
							order by VitalValues.PatientId, VitalValues.Date desc);

						DELETE FROM Progress where Id in 
							(SELECT Progress_grouped.Id
							FROM 
								(SELECT *, ROW_NUMBER() OVER (
										PARTITION BY PatientId
										ORDER BY Date desc
									) AS Sort
								FROM Progress where IsNew = 0) Progress_grouped LEFT JOIN Progress ON Progress_grouped.Id = Progress.Id
							WHERE Progress_grouped.Sort > 50 and datetime(Progress.Date/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days')
							order by Progress.PatientId, Progress.Date desc);

						DELETE FROM WoundDocu where Id in 
							(SELECT WoundDocu_grouped.Id
							FROM 
								(SELECT *, ROW_NUMBER() OVER (
										PARTITION BY PatientId
										ORDER BY Date desc
									) AS Sort
								FROM WoundDocu where IsNew = 0) WoundDocu_grouped LEFT JOIN WoundDocu ON WoundDocu_grouped.Id = WoundDocu.Id
							WHERE WoundDocu_grouped.Sort > 50 and datetime(WoundDocu.Date/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days')
							order by WoundDocu.PatientId, WoundDocu.Date desc);
	
						DELETE FROM FallProtocol where Id in 
							(SELECT FallProtocol_grouped.Id
							FROM 
								(SELECT *, ROW_NUMBER() OVER (
										PARTITION BY PatientId
										ORDER BY FallTime desc
									) AS Sort
								FROM FallProtocol where IsNew = 0) FallProtocol_grouped LEFT JOIN FallProtocol ON FallProtocol_grouped.Id = FallProtocol.Id
							WHERE FallProtocol_grouped.Sort > 50 and datetime(FallProtocol.FallTime/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days')
							order by FallProtocol.PatientId, FallProtocol.FallTime desc);

						DELETE FROM PainProtocol where Id in 
							(SELECT PainProtocol_grouped.Id
							FROM 
								(SELECT *, ROW_NUMBER() OVER (
										PARTITION BY PatientId
										ORDER BY Date desc
									) AS Sort
								FROM PainProtocol where IsNew = 0) PainProtocol_grouped LEFT JOIN PainProtocol ON PainProtocol_grouped.Id = PainProtocol.Id
							WHERE PainProtocol_grouped.Sort > 50 and datetime(PainProtocol.Date/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days')
							order by PainProtocol.PatientId, PainProtocol.Date desc);

						DELETE FROM Urinetest where Id in 
							(SELECT Urinetest_grouped.Id
							FROM 
								(SELECT *, ROW_NUMBER() OVER (
										PARTITION BY PatientId
										ORDER BY Testdate desc
									) AS Sort
								FROM Urinetest where IsNew = 0) Urinetest_grouped LEFT JOIN Urinetest ON Urinetest_grouped.Id = Urinetest.Id
							WHERE Urinetest_grouped.Sort > 50 and datetime(Urinetest.Testdate/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days')
							order by Urinetest.PatientId, Urinetest.Testdate desc);

						DELETE FROM ImportExport where Id in 
							(SELECT ImportExport_grouped.Id
							FROM 
								(SELECT *, ROW_NUMBER() OVER (
										PARTITION BY PatientId
										ORDER BY Date desc
									) AS Sort
								FROM ImportExport where IsNew = 0) ImportExport_grouped LEFT JOIN ImportExport ON ImportExport_grouped.Id = ImportExport.Id
							WHERE ImportExport_grouped.Sort > 50 and datetime(ImportExport.Date/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days')
							order by ImportExport.PatientId, ImportExport.Date desc);

						-----Added Services
						delete from AddedRaiServiceCode
							where IsNew = 0 and AddedRaiServiceCode.RefServiceId in 
								(select AddedService.Id from AddedService
									where IsNew = 0 and datetime(AddedService.Date/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days'));
	
						delete from AddedService
							where IsNew = 0 and datetime(AddedService.Date/10000000 - 62135596800, 'unixepoch') < datetime('now', '-90 days');
	
						-----Messages
						delete from Message
							where Read = 1 and datetime(Message.Date/10000000 - 62135596800, 'unixepoch') < datetime('now', '-180 days');

						delete from PushMessage
							where IsViewed = 1 and substr(Date,7,4)||substr(Date,4,2)||substr(Date,1,2) < strftime('%Y%m%d',datetime('now', '-180 days'));
						";
		// sqlite-net runs one statement per call, so each DELETE is run on its own.
		foreach (var statement in query.Split(';').Where(s => !string.IsNullOrWhiteSpace(s)))
			await ExecuteNonQueryAsync(statement);
	}

	public async Task UpdateServiceTable()
	{
		// Selects added services flagged NewPlanning whose KkPosNr matches a Service KkPos. All
		// RAI codes flagged NewPlanningChild are loaded once and matched in memory by RefServiceId
		// against the service's RefId.
		var servicesWithChildren = await ExecuteQueryAsync<AddedService>("SELECT AddedService.* FROM AddedService, Service WHERE AddedService.KkPosNr = Service.KkPos AND AddedService.NewPlanning");
		var addedRaiServiceCodes = await GetTableQuery<AddedRaiServiceCode>().Where(x => x.NewPlanningChild).ToListAsync();

		foreach (var serviceWithChildren in servicesWithChildren)
		{
			// This clear is written back only inside the branch below, when matching children
			// exist.
			serviceWithChildren.NewPlanning = false;

			var children = addedRaiServiceCodes?.Where(x => x.RefServiceId == serviceWithChildren.RefId);
			if (children != null && children.Any())
			{
				serviceWithChildren.HasChildren = true;
				serviceWithChildren.DeepConvertToUtc(TimeZoneInfo.Utc); // the row was read as stored (UTC); marked so, UpdateAsync does not shift its times a second time
				await UpdateAsync(serviceWithChildren);

				foreach (var child in children)
				{
					// The children are re-pointed at RefId and their NewPlanningChild flag is
					// cleared, so a later run does not pick them up again.
					child.RefServiceId = serviceWithChildren.RefId;
					child.NewPlanningChild = false;
					await UpdateAsync(child);
				}
			}

			serviceWithChildren.HasChildren = true;
		}
	}

	public async Task UpdateAdditionalServiceTable()
	{
		// The join with GROUP BY Service.Id returns each Service once, even when several RAI codes
		// share its KkPos.
		var servicesWithChildren = await ExecuteQueryAsync<Service>("SELECT Service.* FROM Service, RaiSpitexServiceCode WHERE Service.KkPos = RaiSpitexServiceCode.KkPos GROUP BY Service.Id");
		foreach (var servicesWithChild in servicesWithChildren)
		{
			// The provider is resolved from ServiceHelper at call time, not injected.
			var children = await ServiceHelper.GetService<IRaiServiceCodeDataProviderService>().GetAdditionalServiceChildrenList(servicesWithChild.KkPos);

			if (children != null && children.Count > 0)
			{
				servicesWithChild.HasChildren = true;
			}
			// Every selected row is written back. HasChildren is only ever set to true here, never
			// cleared.
			await UpdateAsync(servicesWithChild);
		}
	}

	/// <summary>
	/// This and the plain Update* methods below only write locally and return UpdateAsync's row
	/// count. Nothing is uploaded, so callers must trigger an upload themselves if needed.
	/// </summary>
	public async Task<int> UpdateImageDocument(ImageDocument imageDocument)
	{
		return await UpdateAsync(imageDocument);
	}

	public async Task<int> UpdateProgress(Progress progress)
	{
		return await UpdateAsync(progress);
	}

	public async Task<int> UpdateVitalValues(VitalValues vitalvalues)
	{
		return await UpdateAsync(vitalvalues);
	}

	#region Medication

	public async Task<int> UpdateMedication(Medication medication)
	{
		return await UpdateAsync(medication);
	}

	public async Task<SyncResult> UpdateMedicationAsync(Medication medication)
	{
		// Flagged IsChanged so the upload treats the row as edited rather than new.
		medication.IsChanged = true;
		await UpdateMedication(medication);
		return await _exportDataService.UploadAddedData();
	}

	#endregion

	#region CarePlanning
	public async Task<SyncResult> UpdateCarePlanning(CarePlanning carePlanning)
	{
		// Writes the row as given, with no flag changes, and then uploads.
		await UpdateAsync(carePlanning);
		return await _exportDataService.UploadAddedData();
	}

	public async Task<int> RemoveStoppedCarePlanningItems()
	{
		// The whole table is loaded, then filtered in memory for IsStopped.
		var carePlanningItems = (await GetTableAsync<CarePlanning>()).Where(x => x.IsStopped).ToList();
		var deletedCount = 0;
		foreach (var carePlanningitem in carePlanningItems)
		{
			await DeleteItemAsync(carePlanningitem);
			// Counts each delete call made, not rows confirmed deleted.
			deletedCount++;
		}
		return deletedCount;
	}
	#endregion

	#region Wounddocu
	public async Task<int> UpdateWounddocu(WoundDocu woundDocu, bool fireUpdateMessages = true)
	{
		// Dates are converted from local time to UTC before UpdateAsync. fireUpdateMessages is not
		// read.
		woundDocu.DeepConvertToUtc(TimeZoneInfo.Local);
		var result = await UpdateAsync(woundDocu);

		return result;
	}

	#endregion

	#region FallProtocol
	public async Task<int> UpdateFallProtocoll(FallProtocol fallProtocol)
	{
		return await UpdateAsync(fallProtocol);
	}
	#endregion

	#region PainProtocoll
	public async Task<int> UpdatePainProtocoll(PainProtocol painProtocol)
	{
		return await UpdateAsync(painProtocol);
	}
	#endregion

	#region UrineTest
	public async Task<int> UpdateUrineTest(Urinetest urinetest)
	{
		return await UpdateAsync(urinetest);
	}
	#endregion

	#region ImportExport
	public async Task<int> UpdateImportExport(ImportExport importExport)
	{
		return await UpdateAsync(importExport);
	}
	#endregion

	#region Planning

	public async Task UpdatePlanningById(Service operationalService)
	{
		// Forwards the service's own Id as the planning id used by the queries below.
		await UpdatePlanningById(operationalService.Id, operationalService.Date, operationalService.StartTime, operationalService.EndTime, operationalService.Comment, operationalService.Done, operationalService.LoggingShownDuration, operationalService.LoggingCalculatedDuration, operationalService.ServiceType, operationalService.Count);
	}

	public async Task UpdatePlanningById(int planningServerId, DateTime date, DateTime startTime, DateTime endTime, string comment, bool done, string loggingShownDuration, string loggingCalculatedDuration, int serviceType, string count)
	{
		// The date is converted to UTC as is. Start and end are first rounded down to the minute
		// as local time and then converted to UTC. For example, local 08:17:42 becomes 08:17:00
		// before conversion.
		date = date.ToUniversalTime();
		startTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, 0, DateTimeKind.Local);
		endTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute, 0, DateTimeKind.Local);
		startTime = startTime.ToUniversalTime();
		endTime = endTime.ToUniversalTime();

		if (await GetGapless())
		{
			await MaintainGaplessPlanning(planningServerId, startTime, endTime, comment, done);
		}
		else
		{
			// Without gapless planning, only the row with this ServerId changes. IsNew is bound to
			// the same value as done.
			await ExecuteQueryAsync<AddedService>("UPDATE AddedService SET Date = ?, StartTime = ?, EndTime = ?, LoggingShownDuration = ?, LoggingCalculatedDuration= ?, Comment = ?, Done = ?, IsNew = ? , ServiceType = ? , Count = ? WHERE AddedService.ServerId = ?", date, startTime, endTime, loggingShownDuration, loggingCalculatedDuration, comment, done, done, serviceType, count, planningServerId);
		}
	}

	public async Task DeselectPlanningChildren(int planningId)
	{
		// Clears IsNew on each RAI code attached to the planning, one row at a time.
		var planningChildrenList = await GetTableQuery<AddedRaiServiceCode>().Where(x => x.RefServiceId == planningId).ToListAsync();
		foreach (var listItem in planningChildrenList)
		{
			listItem.IsNew = false;
			await UpdateAsync(listItem);
		}
	}

	public async Task UpdatePlanningChildrenListByPlanningId(int planningId, List<AddedRaiServiceCode> addedRaiService)
	{
		// The existing children are all deleted before the new list is inserted. An empty list
		// just clears them. These are separate awaits, so a failure during the inserts leaves the
		// deletions in place.
		var planningChildrenList = await GetTableQuery<AddedRaiServiceCode>().Where(x => x.RefServiceId == planningId).ToListAsync();
		foreach (var listItem in planningChildrenList)
		{
			await DeleteItemAsync(listItem);
		}

		foreach (var serviceItem in addedRaiService)
		{
			// Each incoming item is marked new and re-pointed at planningId before insert.
			serviceItem.IsNew = true;
			serviceItem.RefServiceId = planningId;
			await AddItemAsync(serviceItem);
		}
	}

	private async Task MaintainGaplessPlanning(int planningId, DateTime startTime, DateTime endTime, string comment, bool done)
	{
		// Writes the edited service first, so the re-read day list below already holds its new
		// times.
		await ExecuteQueryAsync<AddedService>("UPDATE AddedService SET StartTime = ?, EndTime = ?, Comment = ?, Done = ?, IsNew = ? WHERE AddedService.ServerId = ?", startTime, endTime, comment, done, done, planningId);
		// The day's services, sorted by start and then PlanId. The first entry seeds
		// previousService, and the loop skips comparing it with itself.
		var todayListSorted = await GetTableQuery<AddedService>().Where(x => x.Date == startTime.Date).OrderBy(x => x.StartTime).ThenBy(x => x.PlanId).ToListAsync();

		if (todayListSorted.Count == 1)
		{
			return;
		}

		var previousService = todayListSorted[0];
		foreach (var nextService in todayListSorted)
		{
			if (previousService.Id != nextService.Id)
			{
				// A service that is done and not new is left fixed and becomes the reference for
				// the next service. Otherwise the next service is moved by the gap and keeps its
				// length. For example, if the previous one ends at 10:00 and the next runs
				// 10:15–10:45, diff is −15 minutes and the next becomes 10:00–10:30.
				if (previousService.Done && !previousService.IsNew)
				{
					previousService = nextService;
				}
				else
				{
					if (previousService.EndTime != nextService.StartTime)
					{
						var diff = previousService.EndTime.Subtract(nextService.StartTime);
						nextService.StartTime = nextService.StartTime.Add(diff);
						nextService.EndTime = nextService.EndTime.Add(diff);
						await ExecuteQueryAsync<AddedService>("UPDATE AddedService SET StartTime = ?, EndTime = ? WHERE AddedService.Id = ?", nextService.StartTime, nextService.EndTime, nextService.Id);
					}

					previousService = nextService;
				}
			}
		}
	}

	private async Task MaintainGaplessPlanningNewAdmin(AddedService adminService)
	{
		await ExecuteQueryAsync<AddedService>("UPDATE AddedService SET StartTime = ?, EndTime = ?, Comment = ? WHERE AddedService.Id = ?", adminService.StartTime, adminService.EndTime, adminService.Comment, adminService.Id);
		// Sorted by start and then end. Updates to the in-memory objects carry forward, because
		// previousService is reassigned to the already-shifted object.
		var todayListSorted = await GetTableQuery<AddedService>().Where(x => x.Date == adminService.Date).OrderBy(x => x.StartTime).ThenBy(x => x.EndTime).ToListAsync();

		if (todayListSorted.Count == 1)
		{
			return;
		}

		var previousService = todayListSorted[0];
		foreach (var nextService in todayListSorted)
		{
			if (previousService.Id != nextService.Id)
			{
				if (previousService.EndTime != nextService.StartTime)
				{
					// After a done, non-new service, the next service starts at its end and keeps
					// its own duration.
					if (previousService.Done && !previousService.IsNew)
					{
						var diff = nextService.EndTime.Subtract(nextService.StartTime);
						nextService.StartTime = previousService.EndTime;
						nextService.EndTime = nextService.StartTime.Add(diff);
						await ExecuteQueryAsync<AddedService>("UPDATE AddedService SET StartTime = ?, EndTime = ? WHERE AddedService.Id = ?", nextService.StartTime, nextService.EndTime, nextService.Id);
					}
					else
					{
						// When the next service is the newly added one, the previous service's end
						// is pulled to its start. diff then becomes zero, so the new service keeps
						// its slot. For example, with the previous at 09:00–10:00 and the new one
						// at 09:30–09:45, the previous ends at 09:30.
						if (nextService.Id == adminService.Id)
						{
							previousService.EndTime = nextService.StartTime;
							await ExecuteQueryAsync<AddedService>("UPDATE AddedService SET EndTime = ? WHERE AddedService.Id = ?", previousService.EndTime, previousService.Id);
						}

						// For any other service, this moves the next service so it starts where
						// the previous one ends, keeping its length. Services after the new one
						// are pushed to follow its end.
						var diff = previousService.EndTime.Subtract(nextService.StartTime);
						nextService.StartTime = nextService.StartTime.Add(diff);
						nextService.EndTime = nextService.EndTime.Add(diff);
						await ExecuteQueryAsync<AddedService>("UPDATE AddedService SET StartTime = ?, EndTime = ? WHERE AddedService.Id = ?", nextService.StartTime, nextService.EndTime, nextService.Id);
					}
				}

				previousService = nextService;
			}
		}
	}

	#endregion

	public async Task<SyncResult> UpdateBiography(Biography biography, Staff currentStaff)
	{
		// Marks the biography as edited and stamps the editing staff member before the write and
		// upload.
		biography.IsChanged = true;
		biography.StaffId = currentStaff.Id;
		await UpdateAsync(biography);
		return await _exportDataService.UploadAddedData();
	}
}
