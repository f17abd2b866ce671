/*
 * Declares the asynchronous client contract for a server reached through the URL passed to Init.
 * It covers staff checks, authentication, password change, push token and message marking calls,
 * file listing, download, upload and deletion, and bulk REST data download, sync confirmation and
 * upload.
 */
using PeltaVex.Core.Models.Api.Export;
using PeltaVex.Core.Models.Api.Import;
using PeltaVex.Core.Models.Api.Response;
using PeltaVex.Infrastructure.Models.Api;
using PeltaVex.Infrastructure.Models.Api.Response;

namespace PeltaVex.Core.Interfaces;

public interface INetworkDataService
{
    void Init(string organizationUrl);
    Task<AuthUserResponse> CheckForStaff(string userId);
    Task<AuthResponse> Authenticate(string userId, string password);
    Task<AuthResponse> ChangePassword(AuthSetPasswordRequest authSetPasswordRequest);
    Task<AuthResponse> AuthenticateAndSendPushTokenToBackend(AuthSetTokenRequest jsonAuth);
    Task<GetPushResponse> AuthenticateAndGetPush();
    Task<FilesListResponse> GetFilesList(string address);
    /// <summary>
    /// Takes a list of file names and returns one response per download in a list, unlike
    /// DownloadDataFromServer, which takes a single file name.
    /// </summary>
    Task<List<DownloadDataResponse>> DownloadFilesData(string address, List<string> availableFiles);
    Task<DeleteFileResponse> DeleteFile(string address, string fileName);
    /// <summary>
    /// onRelogin defaults to false here and on the document, picture, single-file download and REST
    /// upload calls, so callers may omit it.
    /// </summary>
    Task<TallevioBaseResponse> UploadFile(byte[] file, string filename, bool onRelogin = false);
    Task<DocumentList> GetDataDocumentList(bool onRelogin = false);
    Task<ProgressPictureList> GetPogressPicturesList(bool onRelogin = false);
    Task<DownloadDataResponse> DownloadDataFromServer(string address, string fileName, bool onRelogin = false);
    /// <summary>
    /// loadFullData is the only input, and the result comes back as ServerData rather than a
    /// response wrapper.
    /// </summary>
    Task<ServerData> DownloadRestData(bool loadFullData);
    Task<ConfirmSyncViaTokenResponse> ConfirmSyncViaToken(string token);
    Task<TallevioBaseResponse> UploadRestData(RootObjectExport rootObject, bool onRelogin = false);
    Task<AuthResponse> AuthenticateAndSendPush(AuthSetPushRequest jsonAuth);
    Task<AuthResponse> AuthenticateAndMarkMessagesByStaffId(AuthMarkByStaffRequest jsonAuth);
    Task<AuthResponse> AuthenticateAndMarkMessagesByMessageId(AuthMarkByMessageRequest jsonAuth);
}
