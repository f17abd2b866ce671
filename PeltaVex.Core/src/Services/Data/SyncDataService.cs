using System.Collections;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.Api.Import;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.Services.Data;

/// <summary>
/// The synchronisation the login (full) and the refresh (incremental) run:
/// 1. upload what is new or changed on the device (IExportDataService.UploadAddedData);
/// 2. download the server's data (INetworkDataService.DownloadRestData);
/// 3. import it into the database (IDataManagerService.WriteServerData);
/// 4. confirm the download with its token (ConfirmSyncViaToken), so the next incremental sync
///    starts after it;
/// 5. refresh the client documents and progress pictures lists (IDocumentService, IProgressImagesService);
/// 6. remember the sync (SetLastSyncDate, SetInitialized) and the user's permissions.
/// Every step is reported as a ProgressPopupInfo on a scale of 0 to 100 through
/// TallevioMessagingService, for the progress popup. One sync runs at a time; a second caller waits
/// for the first to end and then runs its own.
/// </summary>
public class SyncDataService : BaseService, ISyncDataService
{
    const int Scale = 100;
    const int ImportFrom = 20;
    const int ImportTo = 85;

    readonly INetworkDataService _networkDataService;
    readonly IDataManagerService _dataManagerService;
    readonly IExportDataService _exportDataService;
    readonly IDocumentService _documentService;
    readonly IProgressImagesService _progressImagesService;
    readonly ISettingsService _settingsService;
    readonly SemaphoreSlim _gate = new(1, 1);

    public SyncDataService(
        INetworkDataService networkDataService,
        IDataManagerService dataManagerService,
        IExportDataService exportDataService,
        IDocumentService documentService,
        IProgressImagesService progressImagesService,
        ISettingsService settingsService,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(tallevioCrashlyticsService)
    {
        _networkDataService = networkDataService;
        _dataManagerService = dataManagerService;
        _exportDataService = exportDataService;
        _documentService = documentService;
        _progressImagesService = progressImagesService;
        _settingsService = settingsService;
    }

    public async Task<SyncResult> SyncData(bool fullSync)
    {
        await _gate.WaitAsync();
        try
        {
            return await RunAsync(fullSync);
        }
        catch (Exception e) when (e is UnauthorizedException or UnauthorizedAccessException)
        {
            return SyncResult.UnauthorizedError;
        }
        catch (Exception e)
        {
            Log?.LogException("SyncDataService.SyncData error", e);
            return SyncResult.Error;
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task<bool> SyncMessages()
    {
        await _gate.WaitAsync();
        try
        {
            var response = await _networkDataService.AuthenticateAndGetPush();
            if (response.IsSuccess && response.Messages != null)
                await _dataManagerService.WriteAllMessagesToDb(response.Messages);
            return response.IsSuccess;
        }
        catch (Exception e)
        {
            Log?.LogException("SyncDataService.SyncMessages error", e);
            return false;
        }
        finally
        {
            _gate.Release();
        }
    }

    async Task<SyncResult> RunAsync(bool fullSync)
    {
        if (!ConnectivityHelper.IsConnectedToNetwork())
            return SyncResult.NoInternetConnection;

        // 1. Upload first, so that the download already carries the device's own entries (with
        // their server ids) and the import can replace the local copies.
        Report(1, "Uploading changes…");
        var upload = await _exportDataService.UploadAddedData();
        if (upload is SyncResult.UnauthorizedError or SyncResult.NoInternetConnection)
            return upload;
        // Any other failure leaves the rows unsynchronised for the next upload; the download runs.

        // 2. Download.
        Report(10, "Downloading data…");
        var data = await _networkDataService.DownloadRestData(fullSync);
        if (data == null || !data.IsSuccess)
        {
            if (IsUnauthorized(data))
                return SyncResult.UnauthorizedError;
            Log?.LogMessage($"SyncDataService: download failed ({data?.ErrorType}: {data?.ErrorMessage})");
            return SyncResult.Error;
        }

        // 3. Import; a failure ends the sync unconfirmed, so the server sends the data again.
        Report(ImportFrom, "Writing data…");
        await _dataManagerService.WriteServerData(data, isInitialSync: fullSync, new ImportProgress(this));
        await StorePermissions();

        // 4. Confirm. The import is idempotent, so an unconfirmed download only means the next
        // incremental sync brings the same rows again.
        Report(ImportTo + 3, "Confirming…");
        if (!string.IsNullOrEmpty(data.Completenessacknowledgementtoken))
        {
            var confirm = await _networkDataService.ConfirmSyncViaToken(data.Completenessacknowledgementtoken);
            if (confirm == null || !confirm.IsSuccess)
                Log?.LogMessage($"SyncDataService: confirming the download failed (code {confirm?.ErrorCode})");
        }

        // 5. The client documents and progress pictures lists; the files are downloaded when opened.
        Report(ImportTo + 8, "Loading client documents…");
        try
        {
            await _documentService.DownloadDocumentListToDatabase();
            await _progressImagesService.DownloadProgressImagesListToDatabase();
        }
        catch (Exception e) when (e is not (UnauthorizedException or UnauthorizedAccessException))
        {
            Log?.LogException("SyncDataService: the documents list could not be loaded", e);
        }

        // 6. Done.
        await _settingsService.SetLastSyncDate(DateTime.Now);
        await _settingsService.SetInitialized(true);
        if (fullSync)
            await _settingsService.SetForcedSyncRequired(false);

        Report(Scale, "Done");
        return ContainsRows(data) ? SyncResult.Success : SyncResult.NoNewData;
    }

    /// <summary>
    /// The permission string of the signed-in staff member comes with the staff rows (barmanid);
    /// it is kept in the settings as the login does.
    /// </summary>
    async Task StorePermissions()
    {
        var staff = await _dataManagerService.GetCurrentStaff();
        if (!string.IsNullOrEmpty(staff?.BarmanId))
            await _settingsService.SetPermissions(staff.BarmanId);
    }

    /// <summary>
    /// NetworkDataService reports a 401 of the download as ErrorType DataError with the message
    /// "Unauthorized : …", and an UnauthorizedException as ErrorType Unauthorized.
    /// </summary>
    static bool IsUnauthorized(ServerData data) =>
        data != null &&
        (data.ErrorType is TallevioError.Unauthorized or TallevioError.UnauthorizedException or TallevioError.AccessTokenExpired
         || (data.ErrorMessage?.StartsWith(nameof(System.Net.HttpStatusCode.Unauthorized), StringComparison.OrdinalIgnoreCase) ?? false));

    /// <summary>True when any list of the download holds a row.</summary>
    static bool ContainsRows(ServerData data) =>
        typeof(ServerData).GetProperties()
            .Where(p => p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType))
            .Any(p => p.GetValue(data) is IEnumerable rows && rows.Cast<object>().Any());

    void Report(int value, string message) =>
        TallevioMessagingService.SendProgressPopupMessage(new ProgressPopupInfo { Value = value, MaxValue = Scale, Message = message });

    /// <summary>
    /// Puts the import's own steps (Value of MaxValue) on the sync's scale, between ImportFrom and
    /// ImportTo. Reports synchronously, on the import's thread.
    /// </summary>
    sealed class ImportProgress(SyncDataService owner) : IProgress<ProgressPopupInfo>
    {
        public void Report(ProgressPopupInfo value)
        {
            if (value == null || value.MaxValue <= 0)
                return;
            var share = Math.Clamp((double)value.Value / value.MaxValue, 0, 1);
            owner.Report(ImportFrom + (int)Math.Round(share * (ImportTo - ImportFrom)), value.Message);
        }
    }
}
