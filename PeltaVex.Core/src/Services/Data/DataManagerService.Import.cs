#nullable disable
using System.Globalization;
using PeltaVex.Core.Constants;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Models.Api.Import;
using PeltaVex.Core.Models.Api.Import.Base;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Base;
using PeltaVex.Infrastructure.Models.Popup;
using Biography = PeltaVex.Core.Models.DataBase.Biography;
using BiographyRest = PeltaVex.Core.Models.Api.Import.Biography;

namespace PeltaVex.Core.Services.Data;

/// <summary>
/// The import of a server download (ServerData) into the tables; the main version of the old
/// ProcessDataService.WriteRestData and its FilterAndWrite* duplicate rules.
///
/// Rules for every record list:
/// - The server id (the row's "id", or its natural key where the row has none: patientnummer,
///   nummer, nr, code) goes into BaseItem.ServerId. A row whose ServerId is already held updates
///   that row in place and keeps its local Id and the columns the server does not send.
/// - codtr "3" deletes the held row (by ServerId) and is not written.
/// - Tables only the server fills, and whose local Id other tables or queries join on (staff,
///   clients, catalogue, RAI codes, catchphrases …), get the server key as local Id too. Tables the
///   device also writes to keep AutoIncrement ids.
/// - Documentation records (progress, vital values, wounds, biography and the other care forms)
///   first look for a local row the download replaces: a row that has no ServerId yet (written on
///   this device, uploaded, now echoed back with its server id) of the same client and date
///   (to the second). That row takes the server row's values and ServerId, so it is not
///   duplicated; further matches are deleted. A codtr "3" row deletes such a match as well.
/// - EntryHasBeenRead: BaseItemWithSyncDate.SetEntryHasBeenRead(held row, isInitialSync, codtr).
///   SyncDate: the time of the import (UTC).
/// - Dates arrive as strings in one of BaseConstants.DateTimeFormats (also dd.MM.yyyy [HH:mm] and
///   ISO), are read as the device's local time and written as UTC like every other write
///   (DeepConvertToUtc).
/// Pick lists go through CreateSpinnerTable with the SpinnerTableType of
/// DataBaseHelper.TableSpinnerAllocation.
/// </summary>
public partial class DataManagerService
{
	static readonly string[] ExtraDateFormats =
	{
		"dd.MM.yyyy HH:mm", "dd.MM.yyyy H:mm", "dd.MM.yyyy", "d.M.yyyy H:mm:ss", "d.M.yyyy H:mm", "d.M.yyyy",
		"yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd"
	};

	static readonly string[] TimeFormats = { @"hh\:mm", @"h\:mm", @"hh\:mm\:ss", @"h\:mm\:ss" };

	/// <summary>
	/// What one import run needs across tables.
	/// </summary>
	sealed class ImportRun
	{
		public bool IsInitialSync { get; init; }
		public DateTime SyncDateUtc { get; init; }
		public int CurrentStaffId { get; init; }
		public IProgress<ProgressPopupInfo> Progress { get; init; }
		public int Step { get; set; }
		public Dictionary<int, string> InitialsByStaffId { get; set; } = new();
		public Dictionary<string, int> StaffIdByInitials { get; set; } = new(StringComparer.OrdinalIgnoreCase);

		public string InitialsOf(int staffId) => InitialsByStaffId.TryGetValue(staffId, out var initials) ? initials : null;
	}

	/// <summary>
	/// Client, date and an optional extra text (the drug of a medication) that identify a
	/// documentation record the download may replace.
	/// </summary>
	readonly record struct ReplacementKey(int PatientId, long UtcSecond, string Extra);

	const int ImportSteps = 19;

	public Task WriteServerData(ServerData data, bool isInitialSync) => WriteServerData(data, isInitialSync, null);

	public async Task WriteServerData(ServerData data, bool isInitialSync, IProgress<ProgressPopupInfo> progress)
	{
		if (data == null)
			return;

		var run = new ImportRun
		{
			IsInitialSync = isInitialSync,
			SyncDateUtc = DateTime.UtcNow,
			CurrentStaffId = await GetCurrentStaffId(),
			Progress = progress,
		};

		// Staff first: the documentation records take their initials from it.
		Report(run, "Staff");
		await ImportRowsAsync<Personal, Staff>(data.Personal, run, r => r.Nummer, (r, e) =>
		{
			e.Firstname = r.Vorname;
			e.Lastname = r.Nachname;
			e.Nickname = r.Nickname;
			e.Function = r.Funktion ?? 0;
			e.BarmanId = r.Barmanid;
		}, serverKeyIsLocalId: true);
		await LoadStaffInitials(run);

		Report(run, "Clients");
		await ImportRowsAsync<Patient, Client>(data.Patient, run, r => r.Patientnummer, (r, e) =>
		{
			e.PatientId = r.Patientnummer;
			e.Firstname = r.Vorname;
			e.Lastname = r.Nachname;
			e.Street = r.Strasse;
			e.Zipcode = r.Plz;
			e.City = r.Ort;
			e.Birthday = DateText(r.Geburtsdatum);
			e.Nickname = r.Nickname;
			e.Telephone = r.Telefon;
			e.Key = r.Schluessel;
			e.Ext1 = r.Ext1;
			e.Ext2 = r.Ext2;
			e.Ext3 = r.Ext3;
			e.Ext4 = r.Ext4;
			e.Ext5 = r.Ext5;
			e.Ext6 = r.Ext6;
			e.Ext7 = r.Ext7;
			e.Ext8 = r.Ext8;
		}, serverKeyIsLocalId: true);

		Report(run, "Services");
		// The catalogue position (KkPos) is kk_posnr, the number standard_funktion.kk_posnr,
		// planung.lcode and rai_spitex_leistungscode.tallevio_id refer to; nr when it is no number.
		await ImportRowsAsync<StandardLeistung, Service>(data.StandardLeistung, run, r => r.Nr, (r, e) =>
		{
			e.PatientId = 0;
			e.KkPos = ToInt(r.KkPosnr) ?? r.Nr;
			e.Name = r.Leistung;
			e.Basis = r.Grundlage;
			e.MaterialUnit = r.MaterialEinheit;
			e.Price = r.Preis;
			// A service with a price is billed to the client (additional service); one without is
			// an admin service.
			e.Billable = (ToDouble(r.Preis) ?? 0) > 0;
			e.TimePickerType = ToInt(r.Sort) ?? 0;
			e.Ext1 = r.Extension1;
			e.Ext2 = r.Extension2;
			e.Ext3 = r.Extension3;
			e.Ext4 = r.Extension4;
		}, serverKeyIsLocalId: true);
		await ImportRowsAsync<StandardFunktion, ServiceStaffMapping>(data.StandardFunktion, run, r => r.ServerId, (r, e) =>
		{
			e.KkPos = ToInt(r.KkPosnr) ?? 0;
			e.Function = ToInt(r.Funktion) ?? 0;
		}, serverKeyIsLocalId: true);

		Report(run, "Planning");
		await ImportRowsAsync<Planung, AddedService>(data.Planung, run, r => r.ServerId, (r, e) => MapPlanning(r, e, run), serverKeyIsLocalId: false);
		await ImportRowsAsync<RaiServiceDetailCode, AddedRaiServiceCode>(data.RaiLeistVerordnungDetail, run, r => r.ServerId, (r, e) =>
		{
			e.RefServiceId = r.PlanungId;
			e.RefRaiId = r.RaiId;
			// UpdateServiceTable links the planning rows to their (new) children and clears it.
			e.NewPlanningChild = true;
		});

		Report(run, "RAI codes");
		await ImportRowsAsync<RaiLeistungsCode, RaiServiceCode>(data.RaiLeistungscode, run, r => r.Code, (r, e) =>
		{
			e.Designation = r.Bezeichnung;
		}, serverKeyIsLocalId: true);
		await ImportRowsAsync<RaiSpitexLeistungsCode, RaiSpitexServiceCode>(data.RaiSpitexLeistungscode, run, r => r.ServerId, (r, e) =>
		{
			e.RaiId = r.RaiId;
			e.KkPos = r.TallevioId;
		}, serverKeyIsLocalId: true);
		await ImportRowsAsync<RaicodeFunktion, RaiCodeFunction>(data.RaicodeFunktion, run, r => r.ServerId, (r, e) =>
		{
			e.RaiId = r.RaiCode;
			e.Function = r.Funktion;
		}, serverKeyIsLocalId: true);

		Report(run, "Text bricks and catchphrases");
		await ImportRowsAsync<VerlaufTextbst, ProgressBricks>(data.VerlaufTextbst, run, r => r.ServerId, (r, e) =>
		{
			e.TextBrick = r.Textbaustein;
		}, serverKeyIsLocalId: true);
		await ImportRowsAsync<Schlagwort, Catchphrase>(data.Schlagwort, run, r => r.Nr, (r, e) =>
		{
			e.Designation = r.Bezeichnung ?? string.Empty;
			e.Ext1 = r.Extension1 ?? string.Empty;
			e.Ext2 = r.Extension2 ?? string.Empty;
			e.Ext3 = r.Extension3 ?? string.Empty;
		}, serverKeyIsLocalId: true);

		Report(run, "Care planning");
		await ImportRowsAsync<Pflegeplanung, CarePlanning>(data.Pflegeplanung, run, r => r.ServerId, (r, e) =>
		{
			e.PatientId = r.Patientnummer;
			e.CaseId = r.Fallnummer;
			e.Point = r.Punkt;
			e.Date = ToDate(r.Datum) ?? DateTime.MinValue;
			e.CoreProblem1 = r.Kernproblem1;
			e.CoreProblem2 = r.Kernproblem2;
			e.CoreGoal = r.Kernziel;
			e.ServicePlanning = r.Leistungsplanung;
			e.InterventionPlanning1 = r.Interventionsplanung1;
			e.InterventionPlanning2 = r.Interventionsplanung2;
			e.MissionPlan = r.Einsatztag;
			e.MissionBy = r.EinsatzDurch;
			e.ClosingEvaluation = r.Schlussevaluation;
			e.Idate = r.Idatum;
			e.Initials = r.Initialen;
			e.Ext1 = r.Extension1;
			e.Ext2 = r.Extension2;
			e.Ext3 = r.Extension3;
			e.Ext4 = r.Extension4;
			e.CoreProblemShort = r.KernzielKurz;
			e.Achievement = r.Zielerreichung;
		}, replacementKey: e => (e.PatientId, e.Date, null));

		Report(run, "Medication");
		await ImportRowsAsync<Medikation, Medication>(data.Medikation, run, r => r.ServerId, (r, e) =>
		{
			e.PatientId = r.Patientnummer;
			e.CaseId = r.Fallnummer;
			e.Drug = r.Medikament;
			e.BeginDate = ToDate(r.BeginnDatum) ?? DateTime.MinValue;
			// No stop date is stored as DateTime.MaxValue ("no end"), as the medication form saves
			// it; the list shows medications whose StopDate is on or after the chosen day.
			e.StopDate = ToDate(r.StopDatum) ?? DateTime.MaxValue;
			e.Morning = r.Morgen;
			e.Noon = r.Mittag;
			e.Afternoon = r.Abend;
			e.Night = r.Nacht;
			e.Ext1 = r.Extension1;
			e.Ext3 = r.Extension3;
			e.Ext4 = r.Extension4;
			SetWeekdays(e, r.Extension2);
		}, replacementKey: e => (e.PatientId, e.BeginDate, e.Drug));

		Report(run, "Vital values");
		await ImportRowsAsync<VitalValuesRest, VitalValues>(data.Vitalwerte, run, r => r.ServerId, (r, e) =>
		{
			e.PatientId = r.Patientnummer;
			e.Date = ToDate(r.Zeitpunkt) ?? DateTime.MinValue;
			e.Pulse = r.Puls?.ToString(CultureInfo.InvariantCulture);
			e.PulseBem = r.PulsBem;
			e.Temperature = r.Temperatur;
			e.TemperatureBem = r.TemperaturBem;
			e.BloodpressureSys = r.BlutdruckSys?.ToString(CultureInfo.InvariantCulture);
			e.BloodpressureDia = r.BlutdruckDia?.ToString(CultureInfo.InvariantCulture);
			e.BloodpressureBem = r.BlutdruckBem;
			e.Bloodsugar = r.Blutzucker;
			e.BloodsugarBem = r.BlutzuckerBem;
			e.Weight = r.Gewicht;
			e.WeightBem = r.GewichtBem;
			e.Height = r.Groesse;
			e.BowelMovement = r.Stuhlgang;
			e.VitalReserve1 = ToInt(r.Reserveart1) ?? 0;
			e.VitalReserve2 = ToInt(r.Reserveart2) ?? 0;
			e.VitalReserve3 = ToInt(r.Reserveart3) ?? 0;
			e.VitalReserveBem = r.ReserveBem;
			e.Ext1 = r.Extension1;
			e.Ext2 = r.Extension2;
			e.Ext3 = r.Extension3;
			e.StaffId = r.Aenid;
			e.Initials = run.InitialsOf(r.Aenid);
		}, replacementKey: e => (e.PatientId, e.Date, null));

		Report(run, "Progress reports");
		await ImportRowsAsync<ProgressRest, Progress>(data.Verlauf, run, r => r.ServerId, (r, e) =>
		{
			e.PatientId = r.Patientnummer;
			e.Date = ToDate(r.Datum) ?? DateTime.MinValue;
			e.Text1 = r.Text1;
			e.Initials = r.Initialen;
			e.StaffId = r.Initialen != null && run.StaffIdByInitials.TryGetValue(r.Initialen, out var staffId) ? staffId : 0;
			// punkt: the number of the wound (or care-planning point) the note belongs to.
			e.Point = r.Punkt != 0 ? r.Punkt.ToString(CultureInfo.InvariantCulture) : string.Empty;
			// extension1: the catchphrase id; the progress list joins Progress.Ext1 with Catchphrase.Id.
			e.Ext1 = ToInt(r.Extension1) ?? 0;
			e.Ext4 = r.Extension4;
		}, replacementKey: e => (e.PatientId, e.Date, null));

		Report(run, "Fall protocols");
		await ImportRowsAsync<FallProtocollRest, FallProtocol>(data.Sturzprotokoll, run, r => r.ServerId, (r, e) =>
		{
			e.PatientId = r.Patientnummer;
			e.FallTime = ToDate(r.Sturzzeitpunkt) ?? DateTime.MinValue;
			// The server sends no entry date; the fall time stands for it.
			e.Date = e.FallTime;
			e.StaffDate = e.FallTime;
			e.Fallsite = r.SturzortSt;
			e.FallsiteComment = r.SturzortBem;
			e.Fallart = r.SturzartSt;
			e.FallartComment = r.SturzartBem;
			e.Fallcause = r.SturzursacheSt;
			e.FallcauseComment = r.SturzursacheBem;
			e.Injurytype = r.VerletzartSt;
			e.InjurytypeComment = r.VerletzartBem;
			e.MedicalReport = r.Arztbericht;
			e.Footwear = r.SchuhwerkSt;
			e.FootwearComment = r.SchuhwerkBem;
			e.Falldescription = r.Sturzbeschreibung;
			e.Bedrail = r.Bettgitter;
			e.Roll = r.Rollen;
			e.Injurysite = r.Verletzungsort;
			e.InjurysiteComment = r.VerletzungsortBem;
			e.Doctorinfo = ToInt(r.Arztinfo) ?? 0;
			e.Measures = ToInt(r.Massnahmen) ?? 0;
			e.Precautions = r.Schutzmassnahmen;
			e.PrecautionsComment = r.SchutzmassnahmenBem;
			e.Aid = r.Hilfsmittel;
			e.AidComment = r.HilfsmittelBem;
			e.Familydoctor = r.Hausarzt;
			e.Emergencydoctor = r.Notfallarzt;
			e.Hospitalization = ToInt(r.Spitaleinweisung) ?? 0;
			e.Hospital = r.Spital;
			e.RelativesInform = ToInt(r.AngInformiert) ?? 0;
			e.RelativesInformComment = r.AngInformiertBem;
			e.Witnesses = ToInt(r.Zeugen) ?? 0;
			e.WitnessesComment = r.ZeugenBem;
			e.Ext1 = r.Extension1;
			e.Ext2 = r.Extension2;
			e.Ext3 = r.Extension3;
			e.StaffId = ToInt(r.Aenid) ?? 0;
			e.Initials = run.InitialsOf(e.StaffId);
		}, replacementKey: e => (e.PatientId, e.FallTime, null));

		Report(run, "Pain protocols");
		await ImportRowsAsync<Schmerzprotokoll, PainProtocol>(data.Schmerzprot, run, r => r.ServerId, (r, e) =>
		{
			var day = (ToDate(r.Datum) ?? DateTime.MinValue).Date;
			var time = ToTime(r.Uhrzeit);
			e.PatientId = r.Patientnummer;
			e.Date = day;
			// datum may carry the time itself when uhrzeit is empty.
			e.Time = time.HasValue && day != DateTime.MinValue ? day.Add(time.Value) : ToDate(r.Datum) ?? DateTime.MinValue;
			e.ErDate = e.Time;
			e.StaffDate = e.Time;
			e.Item1 = r.Item1;
			e.Item2 = r.Item2;
			e.Item3 = r.Item3;
			e.Item4 = r.Item4;
			e.Item5 = r.Item5;
			e.Item6 = r.Item6;
			e.Item7 = r.Item7;
			e.Item8 = r.Item8;
			e.Item9 = r.Item9;
			e.Item10 = r.Item10;
			e.Item11 = r.Item11;
			e.Verbal = r.Verbal;
			e.Medication = r.Medikation;
			e.MadicationComment = r.MedikationBem;
			e.MedicationRes = r.ResMedikation;
			e.MedicationResComment = r.ResMedikationBem;
			e.Sideeffects = r.Nebenwirkungen;
			e.MedicationText = r.MedikationText;
			e.Ext1 = r.Extension1;
			e.Ext2 = r.Extension2;
			e.Ext3 = r.Extension3;
			e.StaffId = ToInt(r.Aenid) ?? 0;
			e.Initials = run.InitialsOf(e.StaffId);
		}, replacementKey: e => (e.PatientId, e.Time, null));

		Report(run, "Fluid balance");
		// ein_ausfuhr rows carry no id; nr is their server key.
		await ImportRowsAsync<ImportExportData, ImportExport>(data.EinAusfuhr, run, r => r.Nr, (r, e) =>
		{
			e.PatientId = r.Patientnummer;
			e.Date = ToDate(r.Datum) ?? DateTime.MinValue;
			e.CurrentDate = e.Date;
			e.StaffDate = e.Date;
			e.Import = ToDouble(r.Einfuhr) ?? 0;
			e.Export = ToDouble(r.Ausfuhr) ?? 0;
			e.CurrentNeeds = ToDouble(r.AktuellerBedarf) ?? 0;
			e.ImportType = r.Einfuhrart;
			e.ExportType = r.Ausfuhrart;
			e.ImportComment = r.EinfuhrBem;
			e.ExportComment = r.AusfuhrBem;
			e.Ext1 = r.Extension1;
			e.Ext2 = r.Extension2;
			e.Ext3 = r.Extension3;
			e.StaffId = ToInt(r.Aenid) ?? 0;
			e.Initials = run.InitialsOf(e.StaffId);
		}, replacementKey: e => (e.PatientId, e.Date, null));

		Report(run, "Urine tests");
		await ImportRowsAsync<UrinTest, Urinetest>(data.Comburtest, run, r => r.ServerId, (r, e) =>
		{
			e.PatientId = r.Patientnummer;
			e.Testdate = ToDate(r.Testdte) ?? DateTime.MinValue;
			e.Date = e.Testdate;
			e.Staffdate = e.Testdate;
			e.ExpertId = r.Fachpersonid;
			e.Lc = r.Lc;
			e.Nitrit = r.Nitrit;
			e.Ph = r.Ph;
			e.Protein = r.Eiweiss;
			e.Glucose = r.Glucose;
			e.Ketone = r.Keton;
			e.Urobilinogen = r.Urobilinogen;
			e.Bilirubin = r.Bilirubin;
			e.Blood = r.Blut;
			e.Hemoglobin = r.Haemoglobin;
			e.Designation = r.Bemerkung;
			e.Deletetoken = r.Loeschbemerk;
			e.Ext1 = r.Extension1;
			e.Ext2 = r.Extension2;
			e.Ext3 = r.Extension3;
			e.StaffId = r.Mitarbeiterid != 0 ? r.Mitarbeiterid : ToInt(r.Aenid) ?? 0;
			e.Initials = run.InitialsOf(e.StaffId);
		}, replacementKey: e => (e.PatientId, e.Testdate, null));

		Report(run, "Wound documentation");
		await ImportRowsAsync<WoundDoku, WoundDocu>(data.Wunddoku, run, r => r.ServerId, (r, e) => MapWoundDocu(r, e, run),
			replacementKey: e => (e.PatientId, e.Date, null));

		Report(run, "Biographies");
		await ImportRowsAsync<BiographyRest, Biography>(data.Biografie, run, r => r.ServerId, (r, e) => MapBiography(r, e),
			replacementKey: e => (e.PatientId, e.Date, null));

		Report(run, "Messages");
		await ImportRowsAsync<MessageData, Message>(data.Message, run, r => r.ServerId, (r, e) =>
		{
			e.Date = ToDate(r.Datzeit) ?? DateTime.MinValue;
			e.Read = r.Gelesen == "1" || string.Equals(r.Gelesen, "true", StringComparison.OrdinalIgnoreCase);
			e.Sender = r.Absender;
			e.RecipientId = r.Empfaenger;
			e.Subject = r.Betreff;
			e.Text = r.Text;
		}, serverKeyIsLocalId: true);

		Report(run, "Pick lists");
		await ImportPickLists(data);

		Report(run, "Finishing");
		// The planning rows and catalogue services learn whether they have RAI children, and old
		// records are pruned; as the import's follow-up these must not undo the import when they fail.
		await RunAfterImport(nameof(UpdateServiceTable), UpdateServiceTable);
		await RunAfterImport(nameof(UpdateAdditionalServiceTable), UpdateAdditionalServiceTable);
		await RunAfterImport(nameof(DeleteOldRecords), DeleteOldRecords);

		run.Progress?.Report(new ProgressPopupInfo { Value = ImportSteps, MaxValue = ImportSteps, Message = "Finishing" });
	}

	void Report(ImportRun run, string message)
	{
		run.Step++;
		run.Progress?.Report(new ProgressPopupInfo { Value = run.Step, MaxValue = ImportSteps, Message = message });
	}

	async Task RunAfterImport(string name, Func<Task> step)
	{
		try
		{
			await step();
		}
		catch (Exception e)
		{
			Log?.LogException($"WriteServerData: {name} failed", e);
		}
	}

	async Task LoadStaffInitials(ImportRun run)
	{
		var staff = await GetTableQuery<Staff>().ToListAsync();
		run.InitialsByStaffId = staff
			.Where(s => s.ServerId.HasValue)
			.GroupBy(s => s.ServerId.Value)
			.ToDictionary(g => g.Key, g => g.First().Nickname);
		run.StaffIdByInitials = staff
			.Where(s => s.ServerId.HasValue && !string.IsNullOrEmpty(s.Nickname))
			.GroupBy(s => s.Nickname, StringComparer.OrdinalIgnoreCase)
			.ToDictionary(g => g.Key, g => g.First().ServerId.Value, StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// One planning (planung) row of the signed-in staff member: datum is the planned start, zeit
	/// the planned duration (hh:mm or minutes), lcode the catalogue position. The row is found again
	/// by its server id, which is also RefId (the id the operations plan shows and
	/// UpdatePlanningById and the RAI children refer to).
	/// </summary>
	static void MapPlanning(Planung r, AddedService e, ImportRun run)
	{
		e.RefId = r.ServerId;
		e.PlanId = r.Idorig != 0 ? r.Idorig : r.ServerId;
		e.PatientId = r.PatId;
		e.KkPosNr = r.Lcode;
		// The server sends each staff member only their own planning.
		e.StaffId = run.CurrentStaffId;
		e.ServiceType = ToInt(r.Flag1) == (int)ServiceData.ServiceType.Telephone
			? (int)ServiceData.ServiceType.Telephone
			: (int)ServiceData.ServiceType.Planning;
		e.Ext1 = r.Extension1;
		e.Ext2 = r.Extension2;
		e.Ext3 = r.Extension3;
		e.Ext4 = r.Extension4;
		e.NewPlanning = true;

		// A planning the user has changed on this device and not uploaded yet (IsNew) keeps its
		// times, comment and done flag.
		if (e.Id != 0 && e.IsNew)
			return;

		var start = ToDate(r.Datum) ?? DateTime.MinValue;
		var duration = ToDuration(r.Zeit) ?? TimeSpan.Zero;
		e.Date = start.Date;
		e.StartTime = start;
		e.EndTime = start == DateTime.MinValue ? start : start.Add(duration);
		e.Comment = r.Extension;
		e.Done = r.Durchgef != 0;
	}

	static void MapWoundDocu(WoundDoku r, WoundDocu e, ImportRun run)
	{
		e.PatientId = r.Patientnummer;
		e.Date = ToDate(r.WunddokDte) ?? DateTime.MinValue;
		e.DateFrom = ToDate(r.GueltvonDte) ?? DateTime.MinValue;
		e.DateTo = ToDate(r.GueltbisDte) ?? DateTime.MinValue;
		e.WoundHealDate = ToDate(r.VerheiltDte) ?? DateTime.MinValue;
		e.HealedInitials = r.VerheiltKuerzel;
		e.WoundNr = r.Wundnr;
		e.Localisation = r.Lokalisation;
		e.WoundClassification = r.KlassifSt;
		e.WoundType = ToInt(r.WutypSt) ?? 0;
		e.Area = r.Flaeche;
		e.AreaUnit = r.FlaecheinhSt;
		e.Depth = r.Tiefe;
		e.DepthUnit = r.TiefeinhSt;
		e.IsTasche = r.IsTasche;
		e.IsUnterminierung = r.IsUnterminierung;
		e.NekroseSt = r.NekroseSt;
		e.Infection = ToInt(r.InfektionszSt) ?? 0;
		e.Exsudation = r.ExsudationSt;
		e.GranulationSt = r.GranulationSt;
		e.EpithelSt = r.EpithelbildSt;
		e.WoundOdor = r.WundgeruchSt;
		e.WoundOdorComment = r.WundgeruchBemerk;
		e.Periwound = r.WundumgebSt;
		e.WoundCare = r.Wundpflege;
		e.WoundPosX = ToDouble(r.WundposX) ?? 0;
		e.WoundPosY = ToDouble(r.WundposY) ?? 0;
		e.DeletionComment = r.Loeschbemerk;
		e.WoundCleaning = r.WundreinigungSt;
		e.SkinProtection = r.WundumgebungHSt;
		e.WoundFiller = r.WundfuellerSt;
		e.WoundArea = r.WundflaecheBefSt;
		e.WoundDressing = r.WundabdeckungSt;
		e.Bandage = r.VerbandfixierungSt;
		e.Vacuum = r.VacuumSt;
		e.NutritionalCounseling = r.ErnaehrungSt;
		e.Others = r.Sonstiges;
		e.StaffId = ToInt(r.Aenid) ?? 0;
		e.Initials = run.InitialsOf(e.StaffId);
		e.StopStaffId = r.AenidStopp;
		e.WoundArt = r.Wundart;
		e.WoundStadium = r.Stadium;
		e.Pain = ToInt(r.Schmerz) ?? 0;
		e.Exsudat = r.Exudat;
		e.WoundEdge = r.Wundrand;
		e.Origin = r.Entstehungsort;
		e.OriginComment = r.EntstehungsortBem;
		e.DoctorInfo = r.Arztinfo;
		e.Duration = r.Duration;
		e.Recurrence = r.Recurrence;
		e.PainScale = r.PainScale;
		e.PainValue = r.PainValue;
		e.PocketFistula = r.PocketFistula;
		e.WoundbedComment = r.Woundbedcomment;
		e.ExsudateQuantity = r.ExsudateQuantity;
		e.EdgeProtection = r.EdgeProtection;
		e.WoundMoistening = r.WoundMoistening;
		e.BandageChangeInterval = r.BandageChangeInterval;
		e.Ext1 = r.Extension1;
		e.Ext2 = r.Extension2;
		e.Ext3 = r.Extension3;
		e.Ext4 = r.Extension4;
		e.Extension5 = r.Extension5;
		e.Extension6 = r.Extension6;
		e.Extension7 = r.Extension7;
		e.Extension8 = r.Extension8;
		e.Extension9 = r.Extension9;
		e.CurrentDate = e.Date;
		e.StaffDate = e.Date;
		e.CodeTrans = ToInt(r.Codtr) ?? 0;
	}

	static void MapBiography(BiographyRest r, Biography e)
	{
		e.PatientId = r.Patientnummer;
		e.Father = r.Vater;
		e.FatherDeathDate = ToDate(r.VerstV);
		e.FatherProfession = r.BerufVater;
		e.Mother = r.Mutter;
		e.MotherDeathDate = ToDate(r.VerstM);
		e.MotherProfession = r.BerufMutter;
		e.Visa = r.Visum;
		e.Date = ToDate(r.Datum) ?? DateTime.MinValue;
		e.Sibling1 = r.Geschwister1;
		e.Sibling2 = r.Geschwister2;
		e.Sibling3 = r.Geschwister3;
		e.Sibling1DeathDate = ToDate(r.VerstG1);
		e.Sibling2DeathDate = ToDate(r.VerstG2);
		e.Sibling3DeathDate = ToDate(r.VerstG3);
		e.Child1 = r.Kind1;
		e.Child2 = r.Kind2;
		e.Child3 = r.Kind3;
		e.Child1DeathDate = ToDate(r.VerstK1);
		e.Child2DeathDate = ToDate(r.VerstK2);
		e.Child3DeathDate = ToDate(r.VerstK3);
		e.Childhood = r.Kindheit;
		e.SchoolEducation = r.Bildung;
		e.FormativeContemporaryEvents = r.Zeitgeschehen;
		e.Marriage = r.Ehe;
		e.HouseMovings = r.Umzuege;
		e.SpecialEvents = r.Ereignisse;
		e.LivingConditions = r.Wohnverhaeltnis;
		e.RelatedPeople = r.Bezugspersonen;
		e.Hobby = r.Hobby;
		e.Diets = r.Essgewohnheiten;
		e.Miscellaneous = r.Sonstiges;
		e.Notes = r.Notiz;
		// blut: blood thinners (anticoagulation), 1 or 0.
		e.Anticoagulate = r.Blut != 0;
		e.Allergies = r.Allergien;
		e.MobilityFactor = r.Mobilitaetsfaktor;
		e.StaffId = r.Aenid;
		e.CodeTrans = ToInt(r.Codtr) ?? 0;
	}

	/// <summary>
	/// extension2 of a medication: the weekdays it is given, seven '1'/'0' from Monday to Sunday
	/// ("1111100" = weekdays only). Anything else means every day.
	/// </summary>
	static void SetWeekdays(Medication e, string days)
	{
		days = days?.Trim();
		bool valid = days is { Length: 7 } && days.All(c => c == '0' || c == '1');
		bool Day(int i) => !valid || days[i] == '1';
		e.Monday = Day(0);
		e.Tuesday = Day(1);
		e.Wednesday = Day(2);
		e.Thursday = Day(3);
		e.Friday = Day(4);
		e.Saturday = Day(5);
		e.Sunday = Day(6);
	}

	/// <summary>
	/// Writes one list of server rows into its table; see the class summary for the rules.
	/// serverKeyIsLocalId gives a new row the server key as its Id; replacementKey names the client
	/// and date by which a local, not yet synchronised row is recognised as the same record.
	/// </summary>
	async Task ImportRowsAsync<TRow, TEntity>(
		IEnumerable<TRow> rows,
		ImportRun run,
		Func<TRow, int> serverKey,
		Action<TRow, TEntity> map,
		bool serverKeyIsLocalId = false,
		Func<TEntity, (int PatientId, DateTime Date, string Extra)> replacementKey = null)
		where TRow : BaseServerDataItem
		where TEntity : BaseItem, new()
	{
		var list = rows?.Where(r => r != null).ToList();
		if (list == null || list.Count == 0)
			return;

		var held = new Dictionary<int, List<TEntity>>();
		foreach (var row in await GetTableQuery<TEntity>().Where(x => x.ServerId != null).ToListAsync())
		{
			if (!held.TryGetValue(row.ServerId.Value, out var same))
				held[row.ServerId.Value] = same = new List<TEntity>();
			same.Add(row);
		}

		Dictionary<ReplacementKey, List<TEntity>> localRows = null;
		if (replacementKey != null)
		{
			localRows = new Dictionary<ReplacementKey, List<TEntity>>();
			foreach (var row in await GetTableQuery<TEntity>().Where(x => x.ServerId == null).ToListAsync())
			{
				// Stored dates are UTC already.
				var key = MakeKey(replacementKey(row), storedUtc: true);
				if (key == null)
					continue;
				if (!localRows.TryGetValue(key.Value, out var same))
					localRows[key.Value] = same = new List<TEntity>();
				same.Add(row);
			}
		}

		foreach (var row in list)
		{
			int id = serverKey(row);
			held.TryGetValue(id, out var heldRows);
			var existing = heldRows?.FirstOrDefault();

			// Rows that this download replaces: a local row of the same client and date that the
			// server did not know yet.
			List<TEntity> replaced = null;
			if (existing == null && localRows != null)
			{
				var probe = new TEntity();
				map(row, probe);
				var key = MakeKey(replacementKey(probe), storedUtc: false);
				if (key != null && localRows.Remove(key.Value, out var matches))
					replaced = matches;
			}

			if (TransferCode.IsDelete(row.Codtr))
			{
				foreach (var stale in (heldRows ?? new List<TEntity>()).Concat(replaced ?? new List<TEntity>()))
					await DeleteItemAsync(stale);
				held.Remove(id);
				continue;
			}

			// Further rows under the same server id (or further replaced local rows) are duplicates.
			foreach (var duplicate in (heldRows ?? new List<TEntity>()).Skip(1).Concat((replaced ?? new List<TEntity>()).Skip(1)))
				await DeleteItemAsync(duplicate);

			var oldRow = existing ?? replaced?.FirstOrDefault();
			var entity = oldRow ?? new TEntity();
			if (oldRow != null)
			{
				// The held row's dates are stored UTC: mark them so, so that the write below leaves
				// the columns the server does not send as they are.
				oldRow.DeepConvertToUtc(TimeZoneInfo.Utc);
			}

			map(row, entity);
			entity.ServerId = id;
			entity.SetEntryHasBeenRead(oldRow, run.IsInitialSync, row.Codtr);
			entity.SyncDate = run.SyncDateUtc;

			if (oldRow != null)
			{
				await UpdateAsync(entity);
			}
			else if (serverKeyIsLocalId)
			{
				entity.Id = id;
				entity.DeepConvertToUtc(TimeZoneInfo.Local);
				await InsertOrReplaceAsync(entity);
			}
			else
			{
				await AddItemAsync(entity);
			}

			held[id] = new List<TEntity> { entity };
		}
	}

	static ReplacementKey? MakeKey((int PatientId, DateTime Date, string Extra) key, bool storedUtc)
	{
		if (key.Date == DateTime.MinValue || key.Date == DateTime.MaxValue)
			return null;
		var utc = storedUtc
			? DateTime.SpecifyKind(key.Date, DateTimeKind.Utc)
			: key.Date.Kind == DateTimeKind.Utc
				? key.Date
				: TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(key.Date, DateTimeKind.Unspecified), TimeZoneInfo.Local);
		return new ReplacementKey(key.PatientId, utc.Ticks / TimeSpan.TicksPerSecond, key.Extra ?? string.Empty);
	}

	async Task ImportPickLists(ServerData data)
	{
		await ImportSpinners(data.PdokStuhlgang, DataBaseHelper.VitalvaluesBowelmovementTable);
		await ImportSpinners(data.PdokVitalreserve1, DataBaseHelper.VitalvaluesVitalreserve1Table);
		await ImportSpinners(data.PdokVitalreserve2, DataBaseHelper.VitalvaluesVitalreserve2Table);
		await ImportSpinners(data.PdokVitalreserve3, DataBaseHelper.VitalvaluesVitalreserve3Table);

		await ImportSpinners(data.Ernaehrung, DataBaseHelper.WounddokuNutritionalcounselingTable);
		await ImportSpinners(data.WdokuEntstehungsort, DataBaseHelper.WounddokuOriginTable);
		await ImportSpinners(data.WdokuLokalisation, DataBaseHelper.WounddokuLocalisationTable);
		await ImportSpinners(data.WdokuWundart, DataBaseHelper.WounddokuWoundartTable);
		await ImportSpinners(data.WdokuStadium, DataBaseHelper.WounddokuStadiumTable);
		await ImportSpinners(data.Klassifikation, DataBaseHelper.WounddokuClassificationTable);
		await ImportSpinners(data.Exsudation, DataBaseHelper.WounddokuExsudationTable);
		await ImportSpinners(data.WdokuExudat, DataBaseHelper.WounddokuExsudatTable);
		await ImportSpinners(data.Wundgeruch, DataBaseHelper.WounddokuWoundOdorTable);
		await ImportSpinners(data.Wundumgebung, DataBaseHelper.WounddokuPeriwoundTable);
		await ImportSpinners(data.WdokuWundrand, DataBaseHelper.WounddokuWoundedgeTable);
		await ImportSpinners(data.Wundreinigung, DataBaseHelper.WounddokuWoundcleaningTable);
		await ImportSpinners(data.WundumgebungH, DataBaseHelper.WounddokuSkinprotectionTable);
		await ImportSpinners(data.Wundfueller, DataBaseHelper.WounddokuWoundfillerTable);
		await ImportSpinners(data.WundflaecheBef, DataBaseHelper.WounddokuWoundareaTable);
		await ImportSpinners(data.Wundabdeckung, DataBaseHelper.WounddokuWounddressingTable);
		await ImportSpinners(data.Verbandfixierung, DataBaseHelper.WounddokuBandageTable);
		await ImportSpinners(data.Vacuumversiegelung, DataBaseHelper.WounddokuVacuumTable);
		await ImportSpinners(data.PainScale, DataBaseHelper.WounddokuPainScaleTable);
		await ImportSpinners(data.PainValue, DataBaseHelper.WounddokuPainValueTable);
		await ImportSpinners(data.ExsudateQuantity, DataBaseHelper.WounddokuExsudateQuantityTable);
		await ImportSpinners(data.WoundMoistening, DataBaseHelper.WounddokuWoundMoisteningTable);

		await ImportSpinners(data.Sturzort, DataBaseHelper.FallprotocolFallsiteTable);
		await ImportSpinners(data.Sturzart, DataBaseHelper.FallprotocolFallartTable);
		await ImportSpinners(data.Sturzursache, DataBaseHelper.FallprotocolFallcauseTable);
		await ImportSpinners(data.Verletzungsart, DataBaseHelper.FallprotocolInjurytypeTable);
		await ImportSpinners(data.Schuhwerk, DataBaseHelper.FallprotocolFootwearTable);
		await ImportSpinners(data.PdokSchutzmassnahmen, DataBaseHelper.FallprotocolPrecautionsTable);
		await ImportSpinners(data.PdokVerletzungsort, DataBaseHelper.FallprotocolInjurysiteTable);
		await ImportSpinners(data.Spital, DataBaseHelper.FallprotocolHospitalTable);
		await ImportSpinners(data.Postfallevent, DataBaseHelper.FallprotocolEventAfterTable);
		await ImportSpinnerRows(data.Hilfsmittel, DataBaseHelper.FallprotocolAidTable, r => (r.Codtr, r.Code, r.Bezeichnung));
		await ImportSpinnerRows(data.Arzt, DataBaseHelper.FallprotocolDoctorTable, r => (r.Codtr, r.Arztnummer, r.Arztname));

		await ImportSpinners(data.SpItem1, DataBaseHelper.PainprotocolItem1Table);
		await ImportSpinners(data.SpItem2, DataBaseHelper.PainprotocolItem2Table);
		await ImportSpinners(data.SpItem3, DataBaseHelper.PainprotocolItem3Table);
		await ImportSpinners(data.SpItem4, DataBaseHelper.PainprotocolItem4Table);
		await ImportSpinners(data.SpItem5, DataBaseHelper.PainprotocolItem5Table);
		await ImportSpinners(data.SpItem6, DataBaseHelper.PainprotocolItem6Table);
		await ImportSpinners(data.SpItem7, DataBaseHelper.PainprotocolItem7Table);
		await ImportSpinners(data.SpItem8, DataBaseHelper.PainprotocolItem8Table);
		await ImportSpinners(data.SpItem9, DataBaseHelper.PainprotocolItem9Table);
		await ImportSpinners(data.SpItem10, DataBaseHelper.PainprotocolItem10Table);
		await ImportSpinners(data.SpItem11, DataBaseHelper.PainprotocolItem11Table);

		await ImportSpinners(data.PdokLc, DataBaseHelper.UrinetestLcTable);
		await ImportSpinners(data.PdokNitrit, DataBaseHelper.UrinetestNitrinTable);
		await ImportSpinners(data.PdokPh, DataBaseHelper.UrinetestPhTable);
		await ImportSpinners(data.PdokEiweiss, DataBaseHelper.UrinetestProteinTable);
		await ImportSpinners(data.PdokGlucose, DataBaseHelper.UrinetestGlucoseTable);
		await ImportSpinners(data.PdokKeton, DataBaseHelper.UrinetestKetoneTable);
		await ImportSpinners(data.PdokUrobilinogen, DataBaseHelper.UrinetestUrobilinogenTable);
		await ImportSpinners(data.PdokBilirubin, DataBaseHelper.UrinetestBilirubinTable);
		await ImportSpinners(data.PdokBlut, DataBaseHelper.UrinetestBloodTable);
		await ImportSpinners(data.PdokHaemoglobin, DataBaseHelper.UrinetestHemoglobinTable);
		await ImportSpinners(data.Fachperson, DataBaseHelper.UrinetestExpertTable);

		await ImportSpinners(data.Einfuhrart, DataBaseHelper.ImportExportImportTypeTable);
		await ImportSpinners(data.Ausfuhrart, DataBaseHelper.ImportExportExportTypeTable);

		// puls_bem, temperatur_bem, blutdruck_bem, blutzucker_bem and gewicht_bem have no pick-list
		// type (SpinnerTableType) and no reader in the app; the vital values keep their remark as text.
	}

	Task ImportSpinners(IEnumerable<SpinnerId> rows, string table) =>
		ImportSpinnerRows(rows, table, r => (r.Codtr, r.ServerId, r.Bezeichnung));

	Task ImportSpinners(IEnumerable<SpinnerNr> rows, string table) =>
		ImportSpinnerRows(rows, table, r => (r.Codtr, r.ServerId, r.Bezeichnung));

	async Task ImportSpinnerRows<TRow>(IEnumerable<TRow> rows, string table, Func<TRow, (string Codtr, int Id, string Designation)> entry)
		where TRow : BaseServerDataItem
	{
		if (rows == null)
			return;
		var type = DataBaseHelper.TableSpinnerAllocation[table];
		foreach (var row in rows.Where(r => r != null))
		{
			var (codtr, id, designation) = entry(row);
			await CreateSpinnerTable(codtr, id, designation, type);
		}
	}

	#region Parsing the server's strings

	/// <summary>
	/// A date of the server: one of BaseConstants.DateTimeFormats, else dd.MM.yyyy [HH:mm] or ISO,
	/// read with the invariant culture as the device's local time (Kind Unspecified, so the writes
	/// convert it to UTC). Null for an empty or unreadable value.
	/// </summary>
	static DateTime? ToDate(string value)
	{
		if (string.IsNullOrWhiteSpace(value))
			return null;
		value = value.Trim();
		if (DateTime.TryParseExact(value, BaseConstants.DateTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
			|| DateTime.TryParseExact(value, ExtraDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
		{
			return date.Year <= 1 ? null : DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
		}
		return null;
	}

	/// <summary>
	/// The day of a server date as dd.MM.yyyy (for text columns such as a birthday); the value as
	/// sent when it is no date.
	/// </summary>
	static string DateText(string value) =>
		ToDate(value)?.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) ?? value;

	/// <summary>A time of day, hh:mm or hh:mm:ss.</summary>
	static TimeSpan? ToTime(string value) =>
		!string.IsNullOrWhiteSpace(value) && TimeSpan.TryParseExact(value.Trim(), TimeFormats, CultureInfo.InvariantCulture, out var time)
			? time
			: null;

	/// <summary>A duration: hh:mm, hh:mm:ss or a number of minutes.</summary>
	static TimeSpan? ToDuration(string value) =>
		ToTime(value) ?? (ToDouble(value) is double minutes && minutes >= 0 ? TimeSpan.FromMinutes(minutes) : null);

	static int? ToInt(string value) =>
		int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : null;

	/// <summary>A decimal number with a point (or a comma) as separator.</summary>
	static double? ToDouble(string value) =>
		double.TryParse(value?.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;

	#endregion
}
