using System.Net;
using banditoth.MAUI.DeviceId.Interfaces;
using RestSharp;
using PeltaVex.Core.Helpers;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Api.Response;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.Services.Network;

/// <summary>
/// Asks the info server which organisation server belongs to a company id. The call carries no
/// token; a failure of any kind comes back as a BackendInfoData without Url, so IsSuccess is false.
/// </summary>
public class InfoBackendApiService : BaseApiService, IInfoBackendApiService
{
    /// <summary>
    /// When set, this environment variable replaces TallevioConstants.INFO_BACKEND_URL, so the app
    /// can be pointed at a local info server.
    /// </summary>
    public const string InfoBackendUrlVariable = "PELTAVEX_INFO_BACKEND_URL";

    public InfoBackendApiService(IDeviceIdProvider deviceIdProvider, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(deviceIdProvider, tallevioCrashlyticsService)
    {
    }

    public async Task<BackendInfoData> GetBackend(string companyId)
    {
        var result = new BackendInfoData();

        try
        {
            var request = new RestRequest($"/index.php?backendurl&id={Uri.EscapeDataString(companyId ?? string.Empty)}", Method.Get);
            var response = await GetClient(new Uri(GetInfoBackendUrl())).ExecuteGetAsync<BackendInfoData>(request);
            // RestSharp does not throw when no answer came (host down, timeout); it reports that
            // through ResponseStatus and leaves the status code 0.
            if (response.ResponseStatus is ResponseStatus.Error or ResponseStatus.TimedOut)
            {
                result.ErrorType = response.ResponseStatus == ResponseStatus.TimedOut ? TallevioError.Timeout : TallevioError.HttpRequestException;
                result.ErrorMessage = response.ErrorMessage;
                return result;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // An unknown company is a 200 whose url is null; IsSuccess follows Url.
                    if (response.Data != null)
                        result = response.Data;
                    else
                        result.ErrorType = TallevioError.Exception;
                    break;

                case HttpStatusCode.RequestTimeout:
                    result.ErrorType = TallevioError.Timeout;
                    break;

                default:
                    result.ErrorType = TallevioError.DataError;
                    result.ErrorMessage = $"{response.StatusCode} : {response.StatusDescription}";
                    break;
            }
        }
        catch (HttpRequestException)
        {
            result.ErrorType = TallevioError.HttpRequestException;
        }
        catch (TaskCanceledException)
        {
            result.ErrorType = TallevioError.TaskCancelled;
        }
        catch (Exception ex)
        {
            result.ErrorType = TallevioError.Exception;
            Log?.LogException("InfoBackendApiService.GetBackend error", ex);
        }

        return result;
    }

    private static string GetInfoBackendUrl()
    {
        var url = Environment.GetEnvironmentVariable(InfoBackendUrlVariable);
        return string.IsNullOrWhiteSpace(url) ? TallevioConstants.INFO_BACKEND_URL : url;
    }
}
