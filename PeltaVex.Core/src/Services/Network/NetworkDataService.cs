/*
 * Sends the app's REST requests to the backend with RestSharp and turns each HTTP status or caught
 * exception into a response object carrying IsSuccess plus either a numeric ErrorCode or a
 * TallevioError ErrorType. Init builds a default client for the organization URL, and the
 * credential-based calls (login, password change, push messages, staff check) go through that
 * client. Authenticate stores the returned access token in the settings service. The data calls
 * read the token back, wrap it in an Accesstoken authorization header and send it through a client
 * from GetClient, aimed at the server URL held in settings or at an address the caller passes.
 * Some calls surface an unauthorized state by throwing and others report it in the result, so
 * callers must handle both.
 */
using banditoth.MAUI.DeviceId.Interfaces;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators.OAuth2;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.Api.Import;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Api;
using PeltaVex.Infrastructure.Models.Api.Response;
using PeltaVex.Infrastructure.Services;
using System.Net;
using static PeltaVex.Core.Enums.Api;
using static PeltaVex.Core.Extensions.StringExtensions;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Core.Services.Logging;

namespace PeltaVex.Core.Services.Network;

/// <summary>
/// Builds on BaseApiService, which supplies GetClient and receives the device id provider and crash
/// logging service. Two client sources coexist: _defaultRestClient for the credential calls, and a
/// client per call for every token-bearing request, each with its own timeout.
/// </summary>
public class NetworkDataService : BaseApiService, INetworkDataService
{
    private const string TypeJson = "application/json";
    private const string TypeFormData = "multipart/form-data";
    private const string TypeOctetStream = "application/octet-stream";
    /// <summary>
    /// Source of the stored access token, staff id, password and server URL; Authenticate also
    /// writes the token through it, and the token calls read it back.
    /// </summary>
    private ISettingsService _settingsService;
    private const double TimeoutInSeconds = 480;
    /// <summary>
    /// 300000 ms is five minutes. UploadFile and DownloadDataFromServer use it.
    /// </summary>
    private const int UpDownLoadTimeoutInMiliSeconds = 300000;
    /// <summary>
    /// Set only by Init. The credential-based methods read it inside their try blocks, so while it
    /// is unset the null access is caught by their catch-all and they return ErrorCode -1 instead
    /// of throwing.
    /// </summary>
    private IRestClient _defaultRestClient;

    /// <summary>
    /// Only the settings service is kept here; the device id provider and crash logging service are
    /// handed to BaseApiService.
    /// </summary>
    public NetworkDataService(IDeviceIdProvider deviceIdProvider, ISettingsService settingsService,  ITallevioCrashlyticsService tallevioCrashlyticsService) : base(deviceIdProvider, tallevioCrashlyticsService)
    {
        _settingsService = settingsService;
    }

    /// <summary>
    /// Must run before any credential-based call. organizationUrl has to be an absolute URI,
    /// otherwise the Uri constructor throws straight out of Init.
    /// </summary>
    public void Init(string organizationUrl)
    {
        _defaultRestClient = GetClient(new Uri(organizationUrl));
    }

    #region REST

    /// <summary>
    /// Logs in against the Auth endpoint on the default client. ErrorCode values: 0 for 401, -4 for
    /// a 401 whose body carries the license-exceeded backend code, 1 for 404 or a WebException, -2
    /// for 408 or a cancelled task, and -1 for any other status or exception.
    /// </summary>
    public async Task<AuthResponse> Authenticate(string userId, string password)
    {
        var request = new RestRequest(ApiHelper.GetRestUrlSchema(Auth), Method.Post);

        var json = new AuthRequest { UserId = userId, Password = password };
        request.AddJsonBody(json);

        var result = new AuthResponse();

        try
        {
            var response = await _defaultRestClient.ExecutePostAsync<AuthResponse>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // The deserialized body replaces the fresh result, so AccessToken and every
                    // other field come from the server's reply.
                    result = response.Data;
                    result.IsSuccess = true;

                    // The token is persisted only on 200. Every token call below reads it back
                    // from settings to build its header, so those calls depend on a prior
                    // successful login here.
                    await _settingsService.SetAccessToken(result.AccessToken);
                    break;
                case HttpStatusCode.Unauthorized:
                    result.ErrorCode = 0;
                    // A 401 defaults to 0 and becomes -4 only when the body is non-empty, parses
                    // as AuthResponse and its BackendErrorCode equals LICENSE_EXCEEDED_ERROR_CODE;
                    // an empty or unparsable body leaves 0.
                    if (!string.IsNullOrEmpty(response.Content) && response.Content.TryParseJson<AuthResponse>(out var authError) && authError.BackendErrorCode == BaseConstants.LICENSE_EXCEEDED_ERROR_CODE)
                        result.ErrorCode = -4;
                    break;
                case HttpStatusCode.NotFound:
                    result.ErrorCode = 1;
                    break;
                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;
                default:
                    result.ErrorCode = -1;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -1;
        }
        catch (WebException ex)
        {
            result.ErrorCode = 1;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Fetches push messages using the staff id and password kept in settings instead of
    /// caller-supplied credentials, posting them to GetPush on the default client. Status and
    /// exception mapping match Authenticate, except that a 401 is always 0 because the body is not
    /// inspected.
    /// </summary>
    public async Task<Models.Api.Response.GetPushResponse> AuthenticateAndGetPush()
    {
        var userRestUrl = ApiHelper.GetRestUrlSchema(Api.GetPush);
        var request = new RestRequest(userRestUrl, Method.Post);

        var userId = await _settingsService.GetStaffId();
        var password = await _settingsService.GetPassword();
        // The stored staff id is turned into a string because AuthRequest.UserId is the same
        // string field Authenticate fills from its argument.
        var json = new AuthRequest { UserId = userId.ToString(), Password = password };

        request.AddJsonBody(json);

        var result = new Models.Api.Response.GetPushResponse();

        try
        {
            // The reply is deserialized as a bare list of PushMessage rather than an AuthResponse;
            // on 200 that list becomes Messages.
            var response = await _defaultRestClient.ExecutePostAsync<List<Models.DataBase.PushMessage>>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result.Messages = response.Data;
                    result.IsSuccess = true;
                    break;
                case HttpStatusCode.Unauthorized:
                    result.ErrorCode = 0;
                    break;
                case HttpStatusCode.NotFound:
                    result.ErrorCode = 1;
                    break;
                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;
                default:
                    result.ErrorCode = -1;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -1;
        }
        catch (WebException ex)
        {
            result.ErrorCode = 1;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Posts the caller's password change request to SetNewPassword and returns the server's
    /// AuthResponse on 200. Other statuses and exceptions map to the same codes as
    /// AuthenticateAndGetPush. Unlike Authenticate, no token is stored here.
    /// </summary>
    public async Task<AuthResponse> ChangePassword(AuthSetPasswordRequest authSetPasswordRequest)
    {
        var request = new RestRequest(ApiHelper.GetRestUrlSchema(Api.SetNewPassword), Method.Post);
        request.AddJsonBody(authSetPasswordRequest);

        var result = new AuthResponse();

        try
        {
            var response = await _defaultRestClient.ExecutePostAsync<AuthResponse>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;
                    result.IsSuccess = true;
                    break;
                case HttpStatusCode.Unauthorized:
                    result.ErrorCode = 0;
                    break;
                case HttpStatusCode.NotFound:
result.ErrorCode = 1;
                    break;
                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;
                default:
                    result.ErrorCode = -1;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -1;
        }
        catch (WebException ex)
        {
            result.ErrorCode = 1;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Posts the caller's request unchanged to MarkByMessageId on the default client; the result
    /// and error codes follow the same scheme as ChangePassword.
    /// </summary>
    public async Task<AuthResponse> AuthenticateAndMarkMessagesByMessageId(AuthMarkByMessageRequest authMarkByMessageRequest)
    {
        var request = new RestRequest(ApiHelper.GetRestUrlSchema(Api.MarkByMessageId), Method.Post);
        request.AddJsonBody(authMarkByMessageRequest);

        var result = new AuthResponse();

        try
        {
            var response = await _defaultRestClient.ExecutePostAsync<AuthResponse>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;
                    result.IsSuccess = true;
                    break;
                case HttpStatusCode.Unauthorized:
                    result.ErrorCode = 0;
                    break;
                case HttpStatusCode.NotFound:
                    result.ErrorCode = 1;
                    break;
                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;
                default:
                    result.ErrorCode = -1;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -1;
        }
        catch (WebException ex)
        {
            result.ErrorCode = 1;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Posts the caller's request unchanged to MarkByStaffId on the default client; the result and
    /// error codes follow the same scheme as ChangePassword.
    /// </summary>
    public async Task<AuthResponse> AuthenticateAndMarkMessagesByStaffId(AuthMarkByStaffRequest authMarkByStaffRequest)
    {
        var request = new RestRequest(ApiHelper.GetRestUrlSchema(Api.MarkByStaffId), Method.Post);
        request.AddJsonBody(authMarkByStaffRequest);

        var result = new AuthResponse();

        try
        {
            var response = await _defaultRestClient.ExecutePostAsync<AuthResponse>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;
                    result.IsSuccess = true;
                    break;
                case HttpStatusCode.Unauthorized:
                    result.ErrorCode = 0;
                    break;
                case HttpStatusCode.NotFound:
                    result.ErrorCode = 1;
                    break;
                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;
                default:
                    result.ErrorCode = -1;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -1;
        }
        catch (WebException ex)
        {
            result.ErrorCode = 1;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Posts the caller's push request unchanged to SetPush on the default client; the result and
    /// error codes follow the same scheme as ChangePassword.
    /// </summary>
    public async Task<AuthResponse> AuthenticateAndSendPush(AuthSetPushRequest authSetPushRequest)
    {
        var request = new RestRequest(ApiHelper.GetRestUrlSchema(Api.SetPush), Method.Post);
        request.AddJsonBody(authSetPushRequest);

        var result = new AuthResponse();

        try
        {
            var response = await _defaultRestClient.ExecutePostAsync<AuthResponse>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;
                    result.IsSuccess = true;
                    break;
                case HttpStatusCode.Unauthorized:
                    result.ErrorCode = 0;
                    break;
                case HttpStatusCode.NotFound:
                    result.ErrorCode = 1;
                    break;
                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;
                default:
                    result.ErrorCode = -1;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -1;
        }
        catch (WebException ex)
        {
            result.ErrorCode = 1;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Sends the device push token request to SetPushToken on the default client. As with the other
    /// credential calls, it returns -1 rather than throwing when Init has not set that client.
    /// </summary>
    public async Task<AuthResponse> AuthenticateAndSendPushTokenToBackend(AuthSetTokenRequest authSetTokenRequest)
    {
        var request = new RestRequest(ApiHelper.GetRestUrlSchema(Api.SetPushToken), Method.Post);
        request.AddJsonBody(authSetTokenRequest);

        var result = new AuthResponse();

        try
        {
            var response = await _defaultRestClient.ExecutePostAsync<AuthResponse>(request);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;
                    result.IsSuccess = true;
                    break;
                case HttpStatusCode.Unauthorized:
                    result.ErrorCode = 0;
                    break;
                case HttpStatusCode.NotFound:
                    result.ErrorCode = 1;
                    break;
                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;
                default:
                    result.ErrorCode = -1;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -1;
        }
        catch (WebException ex)
        {
            result.ErrorCode = 1;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Asks AuthCheckUser whether a user id exists. Here ErrorCode 0 means the server answered 200
    /// but reported no such user, not a 401. There are no separate 401 or 404 cases: any status
    /// other than 200 and 408 yields -1.
    /// </summary>
    public async Task<AuthUserResponse> CheckForStaff(string userId)
    {
        var request = new RestRequest(ApiHelper.GetRestUrlSchema(AuthCheckUser), Method.Post);

        var json = new AuthUserRequest { UserId = userId };
        request.AddJsonBody(json);

        var result = new AuthUserResponse();

        try
        {
            var response = await _defaultRestClient.ExecutePostAsync<AuthUserResponse>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;

                    // A missing user still returns the body's fields, with ErrorCode 0 added; this
                    // method never sets IsSuccess itself.
                    if (result.IsUserExists == false)
                        result.ErrorCode = 0;

                    break;
                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;
                default:
                    result.ErrorCode = -1;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            // As in the other methods, HttpRequestException maps to -1 and TaskCanceledException
            // to -2, so callers can tell them apart from "user does not exist". WebException maps
            // to -1.
            result.ErrorCode = -1;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (WebException ex)
        {
            result.ErrorCode = -1;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Confirms a sync identified by token through a PUT to the server URL from settings.
    /// ErrorCodes: 0 for non-200 statuses, -3 for HttpRequestException, -2 for a cancelled task and
    /// -1 for other exceptions. An UnauthorizedException is rethrown as
    /// UnauthorizedAccessException, so callers must catch that type.
    /// </summary>
    public async Task<ConfirmSyncViaTokenResponse> ConfirmSyncViaToken(string token)
    {
        var query = ApiHelper.GetRestUrlSchema(ConfirmSync);
        // The token is appended straight to the endpoint schema with no separator added here, so
        // the final path is the schema text immediately followed by the token.
        query += token;
        var accesstoken = await _settingsService.GetAccessToken();
        // A missing access token is only logged to crash reporting; the header is still built from
        // the value read and the request is still sent.
        if(string.IsNullOrEmpty(accesstoken))
        {
            TallevioCrashlyticsService.Instance.LogException("NetworkDataService.ConfirmSyncViaToken error", new UnauthorizedAccessException());
        }
        // Header value has the form Accesstoken token="<token>", with the token quoted; every
        // token-bearing call below builds the same string.
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        // The authenticator carries the Accesstoken string built above. ResponseHeadersRead lets
        // the HTTP call complete once headers arrive instead of after the whole body is buffered;
        // the other token calls use the same setup.
        var request = new RestRequest(query, Method.Put) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        var result = new ConfirmSyncViaTokenResponse();

        try
        {
            var serverUrl = await _settingsService.GetServerUrl();
            // 480000 goes in the same argument as UpDownLoadTimeoutInMiliSeconds, so this client
            // waits up to eight minutes. A null server URL passes the null-forgiving operator but
            // makes the Uri constructor throw, which the catch-all turns into -1.
            var restClient = GetClient(new Uri(serverUrl!), 480000);
            var response = await restClient.ExecutePutAsync(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result.IsSuccess = true;
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    throw new TimeoutException();

                default:
                    result.ErrorCode = 0;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -3;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (UnauthorizedException)
        {
            throw new UnauthorizedAccessException();
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Deletes a file at a caller-given address rather than the settings server URL. Every returned
    /// result carries FileName, so a caller deleting several files can match failures to names.
    /// Codes and the UnauthorizedAccessException rethrow follow ConfirmSyncViaToken.
    /// </summary>
    public async Task<DeleteFileResponse> DeleteFile(string address, string fileName)
    {
        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        var request = new RestRequest(fileName, Method.Delete) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        var result = new DeleteFileResponse { FileName = fileName };

        try
        {
            // The file name appears twice: in the file query parameter of the client's base URL
            // and as the request resource. For address A and file f the base is A?data&file=f.
            var url = $"{address}?data&file={fileName}";
            var restClient = GetClient(new Uri(url), 480000);
            var response = await restClient.ExecuteAsync<DeleteFileResponse>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result.IsSuccess = true;
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    throw new TimeoutException();

                default:
                    result.ErrorCode = 0;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -3;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (UnauthorizedException ex)
        {
            throw new UnauthorizedAccessException();
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Downloads one file as raw bytes. Failure is reported through ErrorType rather than
    /// ErrorCode, and an UnauthorizedException is not rethrown but becomes
    /// TallevioError.Unauthorized.
    /// </summary>
    public async Task<DownloadDataResponse> DownloadDataFromServer(string address, string fileName, bool onRelogin = false)
    {
        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        var request = new RestRequest(fileName, Method.Get) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        var result = new DownloadDataResponse();

        try
        {
            // No separator is inserted, so the caller's address must already end with whatever
            // delimiter the file name needs.
            var url = address + fileName;
            // The shared up/download timeout of five minutes applies here.
            var response = await GetClient(new Uri(url), UpDownLoadTimeoutInMiliSeconds).DownloadDataAsync(request);
            // A null byte array counts as a generic Exception error; only a non-null payload marks
            // success and records the file name.
            if (response != null)
            {
                result.Data = response;
                result.FileName = fileName;
                result.IsSuccess = true;
            }
            else
            {
                result.ErrorType = Infrastructure.Enums.TallevioError.Exception;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.HttpRequestException;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.TaskCancelled;
        }
        catch (UnauthorizedException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.Unauthorized;
        }
        catch (Exception ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.Exception;
        }

        return result;
    }

    /// <summary>
    /// Fetches several files one at a time and returns one DownloadDataResponse per input name, in
    /// the same order. An empty list sends nothing and returns an empty list. A failure on one file
    /// is recorded in its entry and the loop moves on. The token, header and request object are
    /// built once and reused for every file.
    /// </summary>
    public async Task<List<DownloadDataResponse>> DownloadFilesData(string address, List<string> availableFiles)
    {
        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        var request = new RestRequest("", Method.Post) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        var result = new List<DownloadDataResponse>();

        // For address A and file f the client URL becomes A?data&file=f, the same shape DeleteFile
        // uses.
        var baseUrl = $"{address}?data&file=";
        foreach (var file in availableFiles)
        {
            // Each iteration starts a fresh entry so that an error type set for one file cannot
            // carry over to the next.
            var dataRepsonse = new DownloadDataResponse();
            try
            {
                var url = baseUrl + file;
                // A client is built per file because the file name sits in the client's base URL,
                // not in the shared request.
                var response = await GetClient(new Uri(url), 480000).ExecuteGetAsync<DownloadDataResponse>(request);
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        dataRepsonse = response.Data;
                        // FileName comes from the loop value, not from the body, so the entry
                        // names the file that was requested.
                        dataRepsonse.FileName = file;
                        dataRepsonse.IsSuccess = true;
                        break;

                    case HttpStatusCode.RequestTimeout:
                        dataRepsonse.ErrorType = Infrastructure.Enums.TallevioError.Timeout;
                        break;

                    default:
                        dataRepsonse.ErrorType = Infrastructure.Enums.TallevioError.Exception;
                        break;
                }
            }
            catch (HttpRequestException ex)
            {
                dataRepsonse.ErrorType = Infrastructure.Enums.TallevioError.HttpRequestException;
            }
            catch (TaskCanceledException ex)
            {
                dataRepsonse.ErrorType = Infrastructure.Enums.TallevioError.TaskCancelled;
            }
            catch (UnauthorizedException ex)
            {
                dataRepsonse.ErrorType = Infrastructure.Enums.TallevioError.Unauthorized;
            }
            catch (Exception ex)
            {
                dataRepsonse.ErrorType = Infrastructure.Enums.TallevioError.Exception;
            }

            // Every path that reaches here adds the entry, failures included, which keeps the
            // output aligned index for index with availableFiles.
            result.Add(dataRepsonse);
        }

        return result;
    }

    /// <summary>
    /// Pulls the server's data snapshot: loadFullData picks FullSync, otherwise Sync, the same
    /// endpoint UploadRestData posts to. It uses the database-loading timeout from BaseConstants
    /// instead of the fixed 480000.
    /// </summary>
    public async Task<ServerData> DownloadRestData(bool loadFullData)
    {
        var query = ApiHelper.GetRestUrlSchema(loadFullData ? Api.FullSync : Api.Sync);

        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        var request = new RestRequest(query, Method.Post) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        var result = new ServerData();
        try
        {
            var serverUrl = await _settingsService.GetServerUrl();
            var response = await GetClient(new Uri(serverUrl!), BaseConstants.REQUEST_TIMEOUT_FOR_DB_LOADING_MILISECONDS).ExecuteGetAsync<ServerData>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // A 200 with no body is treated as a generic error, so IsSuccess true means
                    // Data was non-null.
                    if(response.Data != null)
                    {
                        result = response.Data;
                        result.IsSuccess = true;
                    }
                    else
                    {
                        result.ErrorType = Infrastructure.Enums.TallevioError.Exception;
                    }
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorType = Infrastructure.Enums.TallevioError.Timeout;
                    break;

                default:
                    result.ErrorType = Infrastructure.Enums.TallevioError.DataError;
                    // Other statuses become DataError with a message such as NotFound : Not Found,
                    // the status enum name followed by the server's status text.
                    result.ErrorMessage = $"{response.StatusCode} : {response.StatusDescription}";
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.HttpRequestException;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.TaskCancelled;
        }
        catch (UnauthorizedException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.Unauthorized;
        }
        catch (Exception ex)
        {            
            result.ErrorType = Infrastructure.Enums.TallevioError.Exception;
            // Only this catch-all path is reported to crash logging; the typed exceptions above
            // are mapped without logging.
            TallevioCrashlyticsService.Instance.LogException("NetworkDataService.DownloadRestData error", ex);
        }

        return result;
    }

    /// <summary>
    /// Lists data documents from the Files endpoint on the settings server URL. It uses the
    /// ErrorCode scheme of ConfirmSyncViaToken and turns UnauthorizedException into
    /// UnauthorizedAccessException.
    /// </summary>
    public async Task<DocumentList> GetDataDocumentList(bool onRelogin = false)
    {
        var query = ApiHelper.GetRestUrlSchema(Files);

        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        var request = new RestRequest(query, Method.Post) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        var result = new DocumentList();

        try
        {
            var serverUrl = await _settingsService.GetServerUrl();
            var restClient = GetClient(new Uri(serverUrl!), 480000);
            var response = await restClient.ExecuteGetAsync<DocumentList>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;
                    result.IsSuccess = true;
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    throw new TimeoutException();

                default:
                    result.ErrorCode = 0;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -3;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (UnauthorizedException)
        {
            throw new UnauthorizedAccessException();
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Lists the files offered at a caller-given address by requesting address?data, the listing
    /// form of the address?data&amp;file= URLs used by DeleteFile and DownloadFilesData. Results
    /// are reported through ErrorType, as in DownloadDataFromServer.
    /// </summary>
    public async Task<FilesListResponse> GetFilesList(string address)
    {
        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        var request = new RestRequest("", Method.Post) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        var result = new FilesListResponse();

        try
        {
            var url = $"{address}?data";
            var response = await GetClient(new Uri(url), 480000).ExecuteGetAsync<FilesListResponse>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;
                    result.IsSuccess = true;
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorType = Infrastructure.Enums.TallevioError.Timeout;
                    break;

                default:
                    result.ErrorType = Infrastructure.Enums.TallevioError.Exception;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.HttpRequestException;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.TaskCancelled;
        }
        catch (UnauthorizedException ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.Unauthorized;
        }
        catch (Exception ex)
        {
            result.ErrorType = Infrastructure.Enums.TallevioError.Exception;
        }

        return result;
    }

    /// <summary>
    /// Lists progress pictures from the ProgressPictures endpoint on the settings server URL. Flow,
    /// error codes and the UnauthorizedAccessException rethrow match GetDataDocumentList.
    /// </summary>
    public async Task<ProgressPictureList> GetPogressPicturesList(bool onRelogin = false)
    {
        var query = ApiHelper.GetRestUrlSchema(ProgressPictures);

        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        var request = new RestRequest(query, Method.Post) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        var result = new ProgressPictureList();

        try
        {
            var serverUrl = await _settingsService.GetServerUrl();
            var restClient = GetClient(new Uri(serverUrl!), 480000);
            var response = await restClient.ExecuteGetAsync<ProgressPictureList>(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result = response.Data;
                    result.IsSuccess = true;
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    throw new TimeoutException();

                default:
                    result.ErrorCode = 0;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -3;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (UnauthorizedException)
        {
            throw new UnauthorizedAccessException();
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Uploads bytes to FileUpload as a multipart part named file with content type
    /// application/octet-stream, using the five-minute up/download timeout. ErrorCodes: 0 for
    /// non-200 statuses other than 408, -2 for 408 or a cancelled task, -3 for HttpRequestException
    /// and -1 otherwise. Unlike the list calls, an UnauthorizedException reaches the caller as
    /// itself, not as UnauthorizedAccessException.
    /// </summary>
    public async Task<TallevioBaseResponse> UploadFile(byte[] file, string filename, bool onRelogin = false)
    {
        var query = ApiHelper.GetRestUrlSchema(FileUpload);

        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        var request = new RestRequest(query, Method.Post) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };

        request.AddFile("file", file, filename, TypeOctetStream);
        // The Accept header asks for multipart/form-data; AddFile above is what makes the request
        // body multipart.
        request.AddHeader("Accept", TypeFormData);

        var result = new TallevioBaseResponse();

        try
        {
            var serverUrl = await _settingsService.GetServerUrl();
            var restClient = GetClient(new Uri(serverUrl!), UpDownLoadTimeoutInMiliSeconds);
            var response = await restClient.PostAsync(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    result.IsSuccess = true;
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;

                default:
                    result.ErrorCode = 0;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -3;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (UnauthorizedException ex)
        {
            throw ex;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    /// <summary>
    /// Pushes local changes by posting the export object to the Sync endpoint on the settings
    /// server URL. A 401 is the one status turned into an exception: UnauthorizedException is
    /// thrown, caught by the handler below and rethrown, so the caller receives the exception
    /// rather than a result. The other codes match UploadFile.
    /// </summary>
    public async Task<TallevioBaseResponse> UploadRestData(Models.Api.Export.RootObjectExport rootObject, bool onRelogin = false)
    {
        var query = ApiHelper.GetRestUrlSchema(Sync);

        var accesstoken = await _settingsService.GetAccessToken();
        var authHeaderString = "Accesstoken token=\"" + accesstoken + "\"";

        // Newtonsoft.Json produces the JSON text here, so Newtonsoft's rules and any of its
        // attributes on the export model shape what is sent.
        var jsonBody = JsonConvert.SerializeObject(rootObject);

        var request = new RestRequest(query, Method.Post) { Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(authHeaderString, ""), CompletionOption = HttpCompletionOption.ResponseHeadersRead };
        request.AddJsonBody(jsonBody);

        var result = new TallevioBaseResponse();

        try
        {
            var serverUrl = await _settingsService.GetServerUrl();

            // Uses the same eight-minute client timeout as the list calls, not the
            // database-loading timeout that DownloadRestData uses.
            var response = await GetClient(new Uri(serverUrl!), 480000).ExecutePostAsync(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    result.ErrorCode = 0;

                    throw new UnauthorizedException();

                case HttpStatusCode.OK:
                    result.IsSuccess = true;
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorCode = -2;
                    break;

                default:
                    result.ErrorCode = 0;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            result.ErrorCode = -3;
        }
        catch (TaskCanceledException ex)
        {
            result.ErrorCode = -2;
        }
        catch (UnauthorizedException ex)
        {
            throw ex;
        }
        catch (Exception ex)
        {
            result.ErrorCode = -1;
        }

        return result;
    }

    #endregion REST
}
