/*
 * Contract for all server traffic: finding the backend for a company id, staff checks and
 * authentication, push tokens and messages, listing, downloading, uploading and deleting files,
 * and downloading, uploading and confirming REST sync data. The callback-style methods pass a
 * result object to the success callback and an int code to the error callback, while the others
 * return Tasks. Most Task methods take an onRelogin flag that defaults to false. Each call is
 * given either a server address string or a Settings object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.Auth;
using PeltaVex.Core.Models.Rest;

namespace PeltaVex.Core.Services
{
    public interface INetworkDataService
    {
        void GetBackend(string companyId, Action<BackendData> success, Action<int> error);

        void CheckForStaff(string address, string staffId, AuthUserRequest jsonAuth, Action<AuthUserResponse> success, Action<int> error);

        void Authenticate(string address, AuthRequest jsonAuth, Action<AuthResponse> success, Action<int> error);

        void AuthenticateAndSendPushTokenToBackend(string address, AuthSetToken jsonAuth, Action<AuthResponse> success, Action<int> error);

        void AuthenticateAndGetPush(string address, AuthRequest jsonAuth, Action<List<PushMessage>> success, Action<int> error);

        Task GetDataList(string address, Action<DataList> success, Action<int> error, bool onRelogin = false);

        Task DownloadData(string address, List<string> list, Action<List<string>> success, Action<int> error, bool onRelogin = false);

        Task DeleteData(string address, string file, Action<string> error, bool onRelogin = false);

        /// <summary>
        /// UploadData and UploadRestData report success only as a bool.
        /// </summary>
        Task<bool> UploadData(Settings settings, byte[] file, string filename, bool onRelogin = false);

        Task<DocumentList> GetDataDocumentList(Settings settings, bool onRelogin = false);

        Task<ProgressPictureList> GetPogressPicturesList(Settings settings, bool onRelogin = false);

        Task<byte[]> DownloadDataFromServer(string address, string fileName, bool onRelogin = false);

        Task<Stream> DownloadRestData(Settings settings, bool loadFullData, Action<int> error, bool onRelogin = false);

        /// <summary>
        /// ParseJson&lt;T&gt; reads a Stream, like the one DownloadRestData returns, into a
        /// reference type T.
        /// </summary>
        T ParseJson<T>(Stream stream) where T : class;

        /// <summary>
        /// ConfirmSyncViaToken has no onRelogin flag and no callbacks.
        /// </summary>
        Task ConfirmSyncViaToken(Settings settings, string token);

        Task<bool> UploadRestData(Settings settings, RootobjectExport rootobject, bool onRelogin = false);

        void AuthenticateAndSendPush(string address, AuthSetPush jsonAuth, Action<AuthResponse> success, Action<int> error);

        void AuthenticateAndMarkMessagesByStaffId(string address, AuthMarkByStaff jsonAuth, Action<AuthResponse> success, Action<int> error);

        void AuthenticateAndMarkMessagesByMessageId(string address, AuthMarkByMessage jsonAuth, Action<AuthResponse> success, Action<int> error);
    }
}
