#nullable disable
using System.Collections;
using System.Globalization;
using System.Linq.Expressions;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.Api.Export;
using PeltaVex.Core.Models.Api.Import;
using PeltaVex.Core.Models.Api.Import.Base;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Api;
using PeltaVex.Infrastructure.Models.Base;
using DbBiography = PeltaVex.Core.Models.DataBase.Biography;
using ExportBiography = PeltaVex.Core.Models.Api.Export.Biography;

namespace PeltaVex.Core.Services.Data;

/// <summary>
/// Uploads what was entered or changed on the device: the documentation rows (IsNew or IsChanged),
/// the done services and their RAI codes (IsNew), as one RootObjectExport through the sync upload,
/// then the new attachments one file each. Rows are marked synced (IsNew and IsChanged false,
/// SyncDate now) only after the server accepted them, so a failed upload is retried on the next
/// call.
/// <para>
/// Wire rules: dates are local time as "dd.MM.yyyy HH:mm:ss" (LeistungExport's DateTime fields are
/// local times without offset); codtr is "1" for a row the server has not seen (IsNew, or changed
/// but without a server id yet) and "2" for a change of a server row. A new row is sent with its
/// local Id as id (the server gives it its own id, and an attachment's file name carries the same
/// local id, so the server can link the two); a changed row with its ServerId.
/// </para>
/// </summary>
public class ExportDataService(
    IDatabaseService databaseService,
    INetworkDataService networkDataService,
    ISettingsService settingsService,
    ITallevioCrashlyticsService tallevioCrashlyticsService)
    : BaseMobileDataService(settingsService, databaseService, tallevioCrashlyticsService), IExportDataService, IUploadAttachmentsService
{
    public const string ServerDateTimeFormat = "dd.MM.yyyy HH:mm:ss";
    private const string TimeStampFormat = "yyyyMMddHHmm";

    /// <summary>
    /// One upload at a time: every AddNew*/Update* triggers one, and two running together would
    /// send the same rows twice.
    /// </summary>
    private static readonly SemaphoreSlim UploadGate = new(1, 1);

    private readonly INetworkDataService _networkDataService = networkDataService;

    #region IExportDataService

    /// <summary>
    /// Only tables with unsynced rows get a key (the entity's class name). Dates of the returned rows
    /// are local time. staffId (when not 0) limits the services to that staff member's; the
    /// documentation rows are per client and are all sent.
    /// </summary>
    public async Task<Dictionary<string, IList>> GetUnsynchronizedData(int staffId = 0, bool includeServices = true)
    {
        var result = new Dictionary<string, IList>();

        await AddUnsynced<VitalValues>(result, x => x.IsNew);
        await AddUnsynced<Progress>(result, x => x.IsNew || x.IsChanged);
        await AddUnsynced<FallProtocol>(result, x => x.IsNew);
        await AddUnsynced<PainProtocol>(result, x => x.IsNew);
        await AddUnsynced<ImportExport>(result, x => x.IsNew);
        await AddUnsynced<Urinetest>(result, x => x.IsNew);
        await AddUnsynced<WoundDocu>(result, x => x.IsNew || x.IsChanged);
        await AddUnsynced<DbBiography>(result, x => x.IsNew || x.IsChanged);
        await AddUnsynced<CarePlanning>(result, x => x.IsNew || x.IsChanged);
        await AddUnsynced<Medication>(result, x => x.IsNew || x.IsChanged);
        await AddUnsynced<ImageDocument>(result, x => x.IsNew);

        if (includeServices)
        {
            // A service is sent once it is done; a planned one that is not done yet waits.
            var services = await LoadUnsynced<AddedService>(x => x.IsNew && x.Done);
            if (staffId != 0)
                services = services.Where(x => x.StaffId == staffId).ToList();
            if (services.Count > 0)
                result[nameof(AddedService)] = services;

            // RAI codes go with their service: when it is sent now, or was already sent (done and no
            // longer new). Codes of a service that is not done yet wait for it; codes whose service
            // is gone cannot be linked and are not sent.
            var codes = await LoadUnsynced<AddedRaiServiceCode>(x => x.IsNew);
            if (codes.Count > 0)
            {
                var allServices = await GetTableQuery<AddedService>().ToListAsync();
                var sentIds = services.Select(s => s.Id).ToHashSet();
                var readyCodes = codes.Where(code =>
                    FindParentService(allServices, code) is { } parent &&
                    (sentIds.Contains(parent.Id) || (parent.Done && !parent.IsNew) &&
                     (staffId == 0 || parent.StaffId == staffId))).ToList();
                if (readyCodes.Count > 0)
                    result[nameof(AddedRaiServiceCode)] = readyCodes;
            }
        }

        return result;
    }

    /// <summary>
    /// Sends the documentation and service rows of unsyncedData (ImageDocument rows are left to
    /// UploadImageFiles) and marks them synced on success. A 401 from the server is thrown as
    /// <see cref="UnauthorizedException"/>; other failures come back with SuccessfulUpload false.
    /// isInstantSync only changes what is logged.
    /// </summary>
    public async Task<UploadRestFiles> UploadUnsyncedData(Dictionary<string, IList> unsyncedData, bool isInstantSync = false)
    {
        var result = new UploadRestFiles { TimeStamp = DateTime.Now.ToString(TimeStampFormat, CultureInfo.InvariantCulture) };
        unsyncedData ??= new Dictionary<string, IList>();

        var context = await CreateContext();
        var root = BuildRootObject(unsyncedData, context);

        if (!HasContent(root))
        {
            // Nothing for the sync upload (for example only attachments): nothing can fail.
            result.SuccessfulUpload = true;
            return result;
        }

        var response = await _networkDataService.UploadRestData(root);
        if (response == null || !response.IsSuccess)
        {
            if (response?.ErrorType is TallevioError.Unauthorized or TallevioError.UnauthorizedException)
                throw new UnauthorizedException(response.ErrorMessage ?? "The server refused the access token.");

            result.SuccessfulUpload = false;
            result.ErrorMessage = response == null
                ? "No response from the server."
                : response.ErrorMessage ?? $"Upload failed (error code {response.ErrorCode}, {response.ErrorType}).";
            Log?.LogMessage($"ExportDataService.UploadUnsyncedData{(isInstantSync ? " (instant)" : "")}: {result.ErrorMessage}");
            return result;
        }

        await MarkTablesSynced(unsyncedData);
        result.SuccessfulUpload = true;
        return result;
    }

    /// <summary>
    /// Uploads each new attachment (ImageDocument with IsNew) whose progress note is already on
    /// the server, as verlauf_{timeStamp}_{progressId}_{imageId}_{patientId}_{staffId}.ext, and
    /// marks it uploaded. progressId is the note's ServerId, or its local Id while the server has
    /// not sent the note back yet (the id the note was uploaded with). An attachment whose note is
    /// not uploaded yet waits. Returns false when an upload failed.
    /// </summary>
    public async Task<bool> UploadImageFiles(Dictionary<string, IList> unsyncedData, string timeStamp, bool isInstanSync = false)
    {
        if (unsyncedData == null || !unsyncedData.TryGetValue(nameof(ImageDocument), out var list) || list == null)
            return true;

        var staffId = await GetCurrentStaffId();
        var nameTimeStamp = NameTimeStamp(timeStamp);
        var allSucceeded = true;

        foreach (var image in list.OfType<ImageDocument>())
        {
            try
            {
                var progress = await FindUploadedProgress(image);
                if (progress == null)
                    continue;

                var bytes = await ReadAttachmentBytes(image);
                if (bytes == null)
                {
                    // Neither bytes nor a readable file: it can never be sent, so it stops being
                    // retried.
                    Log?.LogMessage($"ExportDataService.UploadImageFiles: attachment {image.Id} has no content and is dropped from the upload.");
                    await ExecuteNonQueryAsync("UPDATE ImageDocument SET IsNew = 0 WHERE Id = ?", image.Id);
                    image.IsNew = false;
                    continue;
                }

                var fileName = GetUploadFileName(image, progress, staffId, nameTimeStamp);
                var response = await _networkDataService.UploadFile(bytes, fileName);
                if (response == null || !response.IsSuccess)
                {
                    if (response?.ErrorType is TallevioError.Unauthorized or TallevioError.UnauthorizedException)
                        throw new UnauthorizedException(response.ErrorMessage ?? "The server refused the access token.");
                    Log?.LogMessage($"ExportDataService.UploadImageFiles: {fileName} failed (error code {response?.ErrorCode}).");
                    allSucceeded = false;
                    continue;
                }

                await MarkImageUploaded(image, progress, fileName);
            }
            catch (UnauthorizedException)
            {
                throw;
            }
            catch (Exception e)
            {
                Log?.LogException("ExportDataService.UploadImageFiles", e);
                allSucceeded = false;
            }
        }

        return allSucceeded;
    }

    public Task<bool> UploadProgressAttachmentData(Dictionary<string, IList> unsyncedFiles, string timestamp, bool isInstantSync = false)
        => UploadImageFiles(unsyncedFiles, timestamp, isInstantSync);

    /// <summary>
    /// NoInternetConnection without network; NoSyncRequired when nothing is unsynced; Success when
    /// the rows and the attachments were sent; UnauthorizedError when the server refused the token;
    /// Error for any other failure (the rows stay unsynced and go with the next upload).
    /// </summary>
    public async Task<SyncResult> UploadAddedData()
    {
        if (!IsConnected())
            return SyncResult.NoInternetConnection;

        await UploadGate.WaitAsync();
        try
        {
            var serverUrl = await CurrentSettingsService.GetServerUrl();
            var staffId = await GetCurrentStaffId();
            var unsyncedData = await GetUnsynchronizedData(staffId, true);
            if (unsyncedData.Count == 0)
                return SyncResult.NoSyncRequired;

            if (string.IsNullOrWhiteSpace(serverUrl))
                return SyncResult.Error;

            var instantSync = await CurrentSettingsService.GetInstantSync();
            var uploadResult = await UploadUnsyncedData(unsyncedData, instantSync);
            if (!uploadResult.SuccessfulUpload)
                return SyncResult.Error;

            var imagesUploaded = await UploadImageFiles(unsyncedData, uploadResult.TimeStamp, instantSync);
            return imagesUploaded ? SyncResult.Success : SyncResult.Error;
        }
        catch (UnauthorizedException)
        {
            return SyncResult.UnauthorizedError;
        }
        catch (UnauthorizedAccessException)
        {
            return SyncResult.UnauthorizedError;
        }
        catch (Exception e)
        {
            Log?.LogException("ExportDataService.UploadAddedData", e);
            return SyncResult.Error;
        }
        finally
        {
            UploadGate.Release();
        }
    }

    #endregion

    #region Reading

    private async Task AddUnsynced<T>(Dictionary<string, IList> result, Expression<Func<T, bool>> predicate) where T : BaseItem, new()
    {
        var rows = await LoadUnsynced(predicate);
        if (rows.Count > 0)
            result[typeof(T).Name] = rows;
    }

    private async Task<List<T>> LoadUnsynced<T>(Expression<Func<T, bool>> predicate) where T : BaseItem, new()
    {
        var rows = await GetTableQuery<T>().Where(predicate).ToListAsync();
        foreach (var row in rows)
            row.DeepConvertFromUtc(TimeZoneInfo.Local);
        return rows;
    }

    /// <summary>
    /// A RAI code's RefServiceId is its service's local Id (set when both are added) or, after the
    /// planning was rebuilt from the server, the service's RefId or ServerId.
    /// </summary>
    private static AddedService FindParentService(List<AddedService> services, AddedRaiServiceCode code)
        => services.FirstOrDefault(s => s.Id == code.RefServiceId)
           ?? services.FirstOrDefault(s => s.ServerId == code.RefServiceId)
           ?? services.FirstOrDefault(s => s.RefId == code.RefServiceId);

    private static bool IsConnected()
    {
        try
        {
            return ConnectivityHelper.IsConnectedToNetwork();
        }
        catch (Exception)
        {
            // No platform connectivity service (plain .NET without the device's): the request
            // itself tells whether the server is reachable.
            return true;
        }
    }

    #endregion

    #region Mapping

    /// <summary>What the mapping needs besides the row: who uploads, and the lookup tables.</summary>
    private sealed class ExportContext
    {
        public int CurrentStaffNumber;
        public Dictionary<int, int> StaffNumberByLocalId = new();
        public HashSet<int> StaffNumbers = new();
        public List<Catchphrase> Catchphrases = new();
        public List<AddedService> Services = new();
    }

    private async Task<ExportContext> CreateContext()
    {
        var context = new ExportContext { CurrentStaffNumber = await GetCurrentStaffId() };
        foreach (var staff in await GetTableQuery<Staff>().ToListAsync())
        {
            if (staff.ServerId is int number)
            {
                context.StaffNumberByLocalId[staff.Id] = number;
                context.StaffNumbers.Add(number);
            }
        }
        context.Catchphrases = await GetTableQuery<Catchphrase>().ToListAsync();
        context.Services = await GetTableQuery<AddedService>().ToListAsync();
        return context;
    }

    private static RootObjectExport BuildRootObject(Dictionary<string, IList> data, ExportContext context)
    {
        var services = Rows<AddedService>(data);
        return new RootObjectExport
        {
            AddedServiceList = ToArray(services, s => ToLeistungExport(s)),
            AddedRaiServiceCodeList = ToArray(Rows<AddedRaiServiceCode>(data), c => ToRaiLeistungExport(c, context)),
            VitalValuesList = ToArray(Rows<VitalValues>(data), v => ToExport(v, context)),
            ProgressList = ToArray(Rows<Progress>(data), p => ToExport(p, context)),
            FallProtocolList = ToArray(Rows<FallProtocol>(data), f => ToExport(f, context)),
            PainProtocolList = ToArray(Rows<PainProtocol>(data), p => ToExport(p, context)),
            ImportExportList = ToArray(Rows<ImportExport>(data), i => ToExport(i, context)),
            UrinetestList = ToArray(Rows<Urinetest>(data), u => ToExport(u, context)),
            WoundDocuList = ToArray(Rows<WoundDocu>(data), w => ToExport(w, context)),
            BiographyList = ToArray(Rows<DbBiography>(data), b => ToExport(b, context)),
            CarePlanningList = ToArray(Rows<CarePlanning>(data), c => ToExport(c)),
            MedicationList = ToArray(Rows<Medication>(data), m => ToExport(m)),
        };
    }

    private static bool HasContent(RootObjectExport root) =>
        new IList[]
        {
            root.AddedServiceList, root.AddedRaiServiceCodeList, root.VitalValuesList, root.ProgressList,
            root.FallProtocolList, root.PainProtocolList, root.ImportExportList, root.UrinetestList,
            root.WoundDocuList, root.BiographyList, root.CarePlanningList, root.MedicationList,
        }.Any(list => list is { Count: > 0 });

    private static List<T> Rows<T>(Dictionary<string, IList> data) =>
        data.TryGetValue(typeof(T).Name, out var list) && list != null ? list.OfType<T>().ToList() : new List<T>();

    /// <summary>Null for an empty list, as the server gets it for a table with nothing to send.</summary>
    private static TOut[] ToArray<TIn, TOut>(List<TIn> rows, Func<TIn, TOut> map) =>
        rows.Count == 0 ? null : rows.Select(map).ToArray();

    /// <summary>codtr and id: see the class summary.</summary>
    private static void SetKey(BaseServerDataIdItem dto, BaseItem row, bool isNew)
    {
        bool knownToServer = !isNew && row.ServerId.HasValue;
        dto.Codtr = knownToServer ? "2" : "1";
        dto.ServerId = knownToServer ? row.ServerId.Value : row.Id;
    }

    /// <summary>DateTime.MinValue and MaxValue mean "no date" (e.g. no stop date) and go as "".</summary>
    private static string Date(DateTime value) =>
        value == DateTime.MinValue || value == DateTime.MaxValue ? "" : value.ToString(ServerDateTimeFormat, CultureInfo.InvariantCulture);

    private static string Date(DateTime? value) => value.HasValue ? Date(value.Value) : null;

    /// <summary>A local time for the DateTime fields of LeistungExport, written without offset.</summary>
    private static DateTime LocalUnspecified(DateTime value) => DateTime.SpecifyKind(value, DateTimeKind.Unspecified);

    private static int ToInt(string value) =>
        int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i
        : decimal.TryParse(value?.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? (int)Math.Round(d) : 0;

    /// <summary>Entered numbers may use a decimal comma; empty or unreadable text gives 0.</summary>
    private static decimal ToDecimal(string value) =>
        decimal.TryParse(value?.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0m;

    private static string Text(int value) => value.ToString(CultureInfo.InvariantCulture);

    private static string Text(double value) => value.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// The staff number for aenid: the entity's StaffId is the local Staff row id (AddNew* set
    /// currentStaff.Id), or already a staff number; otherwise the uploading staff member.
    /// </summary>
    private static int StaffNumber(int rowStaffId, ExportContext context) =>
        context.StaffNumberByLocalId.TryGetValue(rowStaffId, out var number) ? number
        : context.StaffNumbers.Contains(rowStaffId) ? rowStaffId
        : context.CurrentStaffNumber;

    /// <summary>The service's id on the wire: the planung id for a planned service, else its local Id.</summary>
    private static int ServiceKey(AddedService service) => service.ServerId ?? service.Id;

    private static LeistungExport ToLeistungExport(AddedService s) => new()
    {
        // Every done service is a new performed-service record for the server.
        Codtr = "1",
        ServerId = ServiceKey(s),
        leistungsid = s.KkPosNr,
        patientnummer = s.PatientId,
        datum = LocalUnspecified(s.Date),
        von = LocalUnspecified(s.StartTime),
        bis = LocalUnspecified(s.EndTime),
        dummy1 = s.Comment,
        dummy2 = Text(s.ServiceType),
        ext2 = s.LoggingShownDuration,
        ext3 = s.LoggingCalculatedDuration,
        anzahl = (float)ToDecimal(s.Count),
        // 1 when a count (material quantity) was entered, 0 for a time-only service.
        mflag = string.IsNullOrWhiteSpace(s.Count) ? 0 : 1,
        Extension1 = s.Ext1,
        Extension2 = s.Ext2,
        Extension3 = s.Ext3,
        Extension4 = s.Ext4,
    };

    private static RaiLeistungExport ToRaiLeistungExport(AddedRaiServiceCode c, ExportContext context)
    {
        var parent = FindParentService(context.Services, c);
        return new RaiLeistungExport
        {
            Codtr = "1",
            ServerId = c.ServerId ?? c.Id,
            leistungsid = parent != null ? ServiceKey(parent) : c.RefServiceId,
            rid = c.RefRaiId,
        };
    }

    private static VitalValuesExport ToExport(VitalValues v, ExportContext context)
    {
        var dto = new VitalValuesExport
        {
            patientnummer = v.PatientId,
            zeitpunkt = Date(v.Date),
            puls = ToInt(v.Pulse),
            puls_bem = v.PulseBem,
            temperatur = ToDecimal(v.Temperature),
            temperatur_bem = v.TemperatureBem,
            blutdruck_sys = ToInt(v.BloodpressureSys),
            blutdruck_dia = ToInt(v.BloodpressureDia),
            blutdruck_bem = v.BloodpressureBem,
            blutzucker = ToDecimal(v.Bloodsugar),
            blutzucker_bem = v.BloodsugarBem,
            gewicht = ToDecimal(v.Weight),
            gewicht_bem = v.WeightBem,
            groesse = ToDecimal(v.Height),
            stuhlgang = v.BowelMovement,
            reserveart1 = Text(v.VitalReserve1),
            reserveart2 = Text(v.VitalReserve2),
            reserveart3 = Text(v.VitalReserve3),
            reserve_bem = v.VitalReserveBem,
            aenid = StaffNumber(v.StaffId, context),
            Extension1 = v.Ext1,
            Extension2 = v.Ext2,
            Extension3 = v.Ext3,
        };
        SetKey(dto, v, v.IsNew);
        return dto;
    }

    private static ProgressRest ToExport(Progress p, ExportContext context)
    {
        var catchphrase = context.Catchphrases.FirstOrDefault(c => c.ServerId == p.Ext1)
                          ?? context.Catchphrases.FirstOrDefault(c => c.Id == p.Ext1);
        var dto = new ProgressRest
        {
            Patientnummer = p.PatientId,
            // Point is the wound number the note belongs to (empty: none).
            Punkt = ToInt(p.Point),
            Datum = Date(p.Date),
            Text1 = p.Text1,
            // The catchphrase goes as its id (extension1) and, readable, as its designation.
            Text2 = catchphrase?.Designation ?? p.Catchphrase,
            Initialen = p.Initials,
            Extension1 = p.Ext1 == 0 ? null : Text(p.Ext1),
            Extension4 = p.Ext4,
        };
        SetKey(dto, p, p.IsNew);
        return dto;
    }

    private static FallProtocollRest ToExport(FallProtocol f, ExportContext context)
    {
        var dto = new FallProtocollRest
        {
            Patientnummer = f.PatientId,
            Sturzzeitpunkt = Date(f.FallTime),
            SturzortSt = f.Fallsite,
            SturzortBem = f.FallsiteComment,
            SturzartSt = f.Fallart,
            SturzartBem = f.FallartComment,
            SturzursacheSt = f.Fallcause,
            SturzursacheBem = f.FallcauseComment,
            VerletzartSt = f.Injurytype,
            VerletzartBem = f.InjurytypeComment,
            Arztbericht = f.MedicalReport,
            SchuhwerkSt = f.Footwear,
            SchuhwerkBem = f.FootwearComment,
            Sturzbeschreibung = f.Falldescription,
            Bettgitter = f.Bedrail,
            Rollen = f.Roll,
            Aenid = Text(StaffNumber(f.StaffId, context)),
            Verletzungsort = f.Injurysite,
            VerletzungsortBem = f.InjurysiteComment,
            Arztinfo = Text(f.Doctorinfo),
            Massnahmen = Text(f.Measures),
            Schutzmassnahmen = f.Precautions,
            SchutzmassnahmenBem = f.PrecautionsComment,
            Hilfsmittel = f.Aid,
            HilfsmittelBem = f.AidComment,
            Hausarzt = f.Familydoctor,
            Notfallarzt = f.Emergencydoctor,
            Spitaleinweisung = Text(f.Hospitalization),
            Spital = f.Hospital,
            AngInformiert = Text(f.RelativesInform),
            AngInformiertBem = f.RelativesInformComment,
            Zeugen = Text(f.Witnesses),
            ZeugenBem = f.WitnessesComment,
            Extension1 = f.Ext1,
            Extension2 = f.Ext2,
            Extension3 = f.Ext3,
        };
        SetKey(dto, f, f.IsNew);
        return dto;
    }

    private static Schmerzprotokoll ToExport(PainProtocol p, ExportContext context)
    {
        var dto = new Schmerzprotokoll
        {
            // Date is the day, Time the moment of the assessment: the day as date, the time of day
            // as HH:mm:ss (the import puts them together again).
            Datum = Date(p.Date.Date),
            Uhrzeit = p.Time == DateTime.MinValue ? "" : p.Time.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
            Patientnummer = p.PatientId,
            Item1 = p.Item1,
            Item2 = p.Item2,
            Item3 = p.Item3,
            Item4 = p.Item4,
            Item5 = p.Item5,
            Item6 = p.Item6,
            Item7 = p.Item7,
            Item8 = p.Item8,
            Item9 = p.Item9,
            Item10 = p.Item10,
            Item11 = p.Item11,
            Verbal = p.Verbal,
            Medikation = p.Medication,
            MedikationBem = p.MadicationComment,
            ResMedikation = p.MedicationRes,
            ResMedikationBem = p.MedicationResComment,
            Nebenwirkungen = p.Sideeffects,
            Aenid = Text(StaffNumber(p.StaffId, context)),
            MedikationText = p.MedicationText,
            Extension1 = p.Ext1,
            Extension2 = p.Ext2,
            Extension3 = p.Ext3,
        };
        SetKey(dto, p, p.IsNew);
        return dto;
    }

    private static ImportExportDataExport ToExport(ImportExport i, ExportContext context)
    {
        var dto = new ImportExportDataExport
        {
            patientnummer = i.PatientId,
            datum = Date(i.Date),
            einfuhr = (float)i.Import,
            ausfuhr = (float)i.Export,
            einfuhrart = i.ImportType,
            ausfuhrart = i.ExportType,
            einfuhr_bem = i.ImportComment,
            ausfuhr_bem = i.ExportComment,
            aenid = Text(StaffNumber(i.StaffId, context)),
            aktueller_bedarf = (float)i.CurrentNeeds,
            Extension1 = i.Ext1,
            Extension2 = i.Ext2,
            Extension3 = i.Ext3,
        };
        SetKey(dto, i, i.IsNew);
        // The fluid-balance rows are numbered by nr on the server; nr carries the same key as id.
        dto.nr = dto.ServerId;
        return dto;
    }

    private static UrinTest ToExport(Urinetest u, ExportContext context)
    {
        var staffNumber = StaffNumber(u.StaffId, context);
        var dto = new UrinTest
        {
            Patientnummer = u.PatientId,
            Testdte = Date(u.Testdate),
            Fachpersonid = u.ExpertId,
            Mitarbeiterid = staffNumber,
            Lc = u.Lc,
            Nitrit = u.Nitrit,
            Ph = u.Ph,
            Eiweiss = u.Protein,
            Glucose = u.Glucose,
            Keton = u.Ketone,
            Urobilinogen = u.Urobilinogen,
            Bilirubin = u.Bilirubin,
            Blut = u.Blood,
            Haemoglobin = u.Hemoglobin,
            Bemerkung = u.Designation,
            Loeschbemerk = u.Deletetoken,
            Aenid = Text(staffNumber),
            Extension1 = u.Ext1,
            Extension2 = u.Ext2,
            Extension3 = u.Ext3,
        };
        SetKey(dto, u, u.IsNew);
        return dto;
    }

    private static WoundDokuExport ToExport(WoundDocu w, ExportContext context)
    {
        var dto = new WoundDokuExport
        {
            patientnummer = w.PatientId,
            wunddok_dte = Date(w.Date),
            gueltvon_dte = Date(w.DateFrom),
            gueltbis_dte = Date(w.DateTo),
            verheilt_dte = Date(w.WoundHealDate),
            verheilt_kuerzel = w.HealedInitials,
            wundnr = w.WoundNr,
            lokalisation = w.Localisation,
            klassif_st = w.WoundClassification,
            wutyp_st = Text(w.WoundType),
            flaeche = ToDecimal(w.Area),
            flaecheinh_st = w.AreaUnit,
            tiefe = ToDecimal(w.Depth),
            tiefeinh_st = w.DepthUnit,
            is_tasche = w.IsTasche,
            is_unterminierung = w.IsUnterminierung,
            nekrose_st = w.NekroseSt,
            infektionsz_st = Text(w.Infection),
            exsudation_st = w.Exsudation,
            granulation_st = w.GranulationSt,
            epithelbild_st = w.EpithelSt,
            wundgeruch_st = w.WoundOdor,
            wundgeruch_bemerk = w.WoundOdorComment,
            wundumgeb_st = w.Periwound,
            wundpflege = w.WoundCare,
            wundpos_x = Text(w.WoundPosX),
            wundpos_y = Text(w.WoundPosY),
            loeschbemerk = w.DeletionComment,
            wundreinigung_st = w.WoundCleaning,
            wundumgebung_h_st = w.SkinProtection,
            wundfueller_st = w.WoundFiller,
            wundflaeche_bef_st = w.WoundArea,
            wundabdeckung_st = w.WoundDressing,
            verbandfixierung_st = w.Bandage,
            vacuum_st = w.Vacuum,
            ernaehrung_st = w.NutritionalCounseling,
            sonstiges = w.Others,
            aenid = Text(StaffNumber(w.StaffId, context)),
            wundart = w.WoundArt,
            stadium = w.WoundStadium,
            schmerz = Text(w.Pain),
            exudat = w.Exsudat,
            wundrand = w.WoundEdge,
            entstehungsort = w.Origin,
            entstehungsort_bem = w.OriginComment,
            arztinfo = w.DoctorInfo,
            aenid_stopp = w.StopStaffId,
            duration = w.Duration,
            recurrence = w.Recurrence,
            pain_scale = w.PainScale,
            pain_value = w.PainValue,
            pocket_fistula = w.PocketFistula,
            woundbedComment = w.WoundbedComment,
            exsudate_quantity = w.ExsudateQuantity,
            edge_protection = w.EdgeProtection,
            extension5 = w.Extension5,
            extension6 = w.Extension6,
            extension7 = w.Extension7,
            extension8 = w.Extension8,
            extension9 = w.Extension9,
            wound_moistening = w.WoundMoistening,
            bandage_change_interval = w.BandageChangeInterval,
            Extension1 = w.Ext1,
            Extension2 = w.Ext2,
            Extension3 = w.Ext3,
            Extension4 = w.Ext4,
        };
        SetKey(dto, w, w.IsNew);
        return dto;
    }

    private static ExportBiography ToExport(DbBiography b, ExportContext context)
    {
        var dto = new ExportBiography
        {
            patientnummer = b.PatientId,
            vater = b.Father,
            verst_v = Date(b.FatherDeathDate),
            beruf_vater = b.FatherProfession,
            mutter = b.Mother,
            verst_m = Date(b.MotherDeathDate),
            beruf_mutter = b.MotherProfession,
            visum = b.Visa,
            datum = Date(b.Date),
            geschwister_1 = b.Sibling1,
            geschwister_2 = b.Sibling2,
            geschwister_3 = b.Sibling3,
            verst_g1 = Date(b.Sibling1DeathDate),
            verst_g2 = Date(b.Sibling2DeathDate),
            verst_g3 = Date(b.Sibling3DeathDate),
            kind_1 = b.Child1,
            kind_2 = b.Child2,
            kind_3 = b.Child3,
            verst_k1 = Date(b.Child1DeathDate),
            verst_k2 = Date(b.Child2DeathDate),
            verst_k3 = Date(b.Child3DeathDate),
            kindheit = b.Childhood,
            bildung = b.SchoolEducation,
            zeitgeschehen = b.FormativeContemporaryEvents,
            ehe = b.Marriage,
            umzuege = b.HouseMovings,
            ereignisse = b.SpecialEvents,
            wohnverhaeltnis = b.LivingConditions,
            bezugspersonen = b.RelatedPeople,
            hobby = b.Hobby,
            essgewohnheiten = b.Diets,
            sonstiges = b.Miscellaneous,
            notiz = b.Notes,
            // blut: blood thinners (anticoagulation), 1 or 0.
            blut = b.Anticoagulate ? 1 : 0,
            allergien = b.Allergies,
            mobilitaetsfaktor = b.MobilityFactor,
            aenid = StaffNumber(b.StaffId, context),
        };
        SetKey(dto, b, b.IsNew);
        return dto;
    }

    private static Pflegeplanung ToExport(CarePlanning c)
    {
        var dto = new Pflegeplanung
        {
            Patientnummer = c.PatientId,
            Fallnummer = c.CaseId,
            Punkt = c.Point,
            Datum = Date(c.Date),
            Kernproblem1 = c.CoreProblem1,
            Kernproblem2 = c.CoreProblem2,
            Kernziel = c.CoreGoal,
            Leistungsplanung = c.ServicePlanning,
            Interventionsplanung1 = c.InterventionPlanning1,
            Interventionsplanung2 = c.InterventionPlanning2,
            Einsatztag = c.MissionPlan,
            EinsatzDurch = c.MissionBy,
            Schlussevaluation = c.ClosingEvaluation,
            Idatum = c.Idate,
            Initialen = c.Initials,
            KernzielKurz = c.CoreProblemShort,
            Zielerreichung = c.Achievement,
            Extension1 = c.Ext1,
            Extension2 = c.Ext2,
            Extension3 = c.Ext3,
            // Ext4 holds the server id of an edited item (DataManagerService.UpdateCarePlanningAsync).
            Extension4 = c.Ext4,
        };
        SetKey(dto, c, c.IsNew);
        return dto;
    }

    private static Medikation ToExport(Medication m)
    {
        var dto = new Medikation
        {
            Patientnummer = m.PatientId,
            Fallnummer = m.CaseId,
            Medikament = m.Drug,
            BeginnDatum = Date(m.BeginDate),
            StopDatum = Date(m.StopDate),
            Morgen = m.Morning,
            Mittag = m.Noon,
            Abend = m.Afternoon,
            Nacht = m.Night,
            Extension1 = m.Ext1,
            // The days of the week, Monday to Sunday, one "1"/"0" each (e.g. "1111100").
            Extension2 = WeekDays(m),
            Extension3 = m.Ext3,
            Extension4 = m.Ext4,
        };
        SetKey(dto, m, m.IsNew);
        return dto;
    }

    private static string WeekDays(Medication m) =>
        string.Concat(new[] { m.Monday, m.Tuesday, m.Wednesday, m.Thursday, m.Friday, m.Saturday, m.Sunday }
            .Select(day => day ? '1' : '0'));

    #endregion

    #region Marking synced

    private async Task MarkTablesSynced(Dictionary<string, IList> data)
    {
        await MarkSynced<VitalValues>(data);
        await MarkSynced<Progress>(data);
        await MarkSynced<FallProtocol>(data);
        await MarkSynced<PainProtocol>(data);
        await MarkSynced<ImportExport>(data);
        await MarkSynced<Urinetest>(data);
        await MarkSynced<WoundDocu>(data);
        await MarkSynced<DbBiography>(data);
        await MarkSynced<CarePlanning>(data);
        await MarkSynced<Medication>(data);
        await MarkSynced<AddedService>(data);
        await MarkSynced<AddedRaiServiceCode>(data);
    }

    /// <summary>
    /// IsNew and IsChanged (where the table has it) become false and SyncDate now, on the rows in
    /// the database and on the objects passed in. Only these columns are written, so the stored
    /// dates are not converted again and an edit made meanwhile is not overwritten.
    /// </summary>
    private async Task MarkSynced<T>(Dictionary<string, IList> data) where T : BaseItem, new()
    {
        var rows = Rows<T>(data);
        if (rows.Count == 0)
            return;

        var isNew = typeof(T).GetProperty("IsNew");
        var isChanged = typeof(T).GetProperty("IsChanged");
        var sql = $"UPDATE \"{typeof(T).Name}\" SET IsNew = 0{(isChanged != null ? ", IsChanged = 0" : "")}, SyncDate = ? WHERE Id = ?";
        var now = DateTime.Now;

        foreach (var row in rows)
        {
            await ExecuteNonQueryAsync(sql, now.ToUniversalTime(), row.Id);
            isNew?.SetValue(row, false);
            isChanged?.SetValue(row, false);
            row.SyncDate = now;
        }
    }

    private async Task MarkImageUploaded(ImageDocument image, Progress progress, string fileName)
    {
        var now = DateTime.Now;
        await ExecuteNonQueryAsync("UPDATE ImageDocument SET IsNew = 0, SyncDate = ?, ProgressId = ? WHERE Id = ?",
            now.ToUniversalTime(), progress.Id, image.Id);
        image.IsNew = false;
        image.SyncDate = now;
        image.ProgressId = progress.Id;

        // The picture record of the attachment takes the uploaded name, by which the server's
        // picture list finds it again (ProgressImagesService), so it is not offered for download.
        if (image.ProgressPictureId != 0)
        {
            await ExecuteNonQueryAsync("UPDATE ProgressPicture SET Name = ?, IsNew = 0, IsDownloaded = 1 WHERE Id = ?",
                fileName, image.ProgressPictureId);
            if (image.ProgressPicture != null)
            {
                image.ProgressPicture.Name = fileName;
                image.ProgressPicture.IsNew = false;
                image.ProgressPicture.IsDownloaded = true;
            }
        }
    }

    #endregion

    #region Attachments

    /// <summary>
    /// The attachment's progress note once it is on the server (uploaded or from the server). An
    /// attachment whose note is gone (the note was replaced by the server's copy) is moved to the
    /// uploaded note of the same client and date, as the old UploadImagesService did.
    /// </summary>
    private async Task<Progress> FindUploadedProgress(ImageDocument image)
    {
        var progress = await GetTableQuery<Progress>().FirstOrDefaultAsync(x => x.Id == image.ProgressId);
        progress?.DeepConvertFromUtc(TimeZoneInfo.Local);

        if (progress == null || progress.PatientId != image.PatientId)
        {
            var candidates = await GetTableQuery<Progress>()
                .Where(x => x.PatientId == image.PatientId && !x.IsNew)
                .ToListAsync();
            foreach (var candidate in candidates)
                candidate.DeepConvertFromUtc(TimeZoneInfo.Local);
            progress = candidates.FirstOrDefault(x => SameMinute(x.Date, image.Date));
            if (progress == null)
                return null;
        }

        return IsOnServer(progress) ? progress : null;
    }

    private static bool SameMinute(DateTime a, DateTime b) =>
        Math.Abs((a.ToUniversalTime() - b.ToUniversalTime()).TotalMinutes) < 1;

    private static bool IsOnServer(Progress progress) => !progress.IsNew || progress.ServerId.HasValue || progress.SyncDate.HasValue;

    private static async Task<byte[]> ReadAttachmentBytes(ImageDocument image)
    {
        if (image.ImageBytes is { Length: > 0 })
            return image.ImageBytes;

        var path = image.GetPath();
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
        {
            var bytes = await File.ReadAllBytesAsync(path);
            return bytes.Length > 0 ? bytes : null;
        }

        return null;
    }

    /// <summary>"202512131015" → "_202512131015_", the form ImageDocumentExtensions expects.</summary>
    private static string NameTimeStamp(string timeStamp)
    {
        var stamp = string.IsNullOrWhiteSpace(timeStamp)
            ? DateTime.Now.ToString(TimeStampFormat, CultureInfo.InvariantCulture)
            : timeStamp.Trim('_');
        return $"_{stamp}_";
    }

    /// <summary>
    /// verlauf_{timestamp}_{progressId}_{imageId}_{patientId}_{staffId}, .jpg for images and the
    /// file's own extension otherwise (ImageDocumentExtensions.GetAttachmentName). progressId is the
    /// note's ServerId when the server has sent the note back, else the local Id it was uploaded
    /// with; staffId is the staff number of the uploading user.
    /// </summary>
    private static string GetUploadFileName(ImageDocument image, Progress progress, int staffId, string nameTimeStamp)
    {
        var named = new ImageDocument
        {
            Id = image.Id,
            ProgressId = progress.ServerId ?? progress.Id,
            PatientId = image.PatientId != 0 ? image.PatientId : progress.PatientId,
            Name = image.Name,
            Path = image.Path,
            ProgressPicture = image.ProgressPicture,
        };
        return named.GetAttachmentName(staffId, nameTimeStamp);
    }

    #endregion
}
