/*
 * Builds RestSharp clients for the app's API calls. Each client wraps a fresh HttpClient that
 * accepts a server certificate only when the platform reports no TLS policy errors. GetClient
 * applies one timeout to both the HttpClient and the RestSharp options, and adds device and
 * app-version headers through AddAttributesToHeader. It also plugs in a Newtonsoft serializer that
 * drops nulls and escapes non-ASCII characters. Download progress reaches subscribers of
 * ProgressChanged through TriggerProgressChanged.
 */
using System.Net.Http.Headers;
using System.Net.Security;
using banditoth.MAUI.DeviceId.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Settings;

namespace PeltaVex.Infrastructure.Services;

public class BaseApiService : BaseService
{
    /// <summary>
    /// Subscribers receive the total size, which is null when there is no Content-Length, the bytes
    /// read so far, and a percentage that is null whenever the total is unknown.
    /// </summary>
    public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

    public event ProgressChangedHandler ProgressChanged;
    
    protected IDeviceIdProvider DeviceIdProvider;

    public BaseApiService(IDeviceIdProvider deviceIdProvider,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(tallevioCrashlyticsService)
    {
        DeviceIdProvider = deviceIdProvider;
    }
    
    /// <summary>
    /// A null timeout falls back to BaseConstants.REQUEST_TIMEOUT_MILISECONDS; passing 5000 sets a
    /// five-second limit on both the HttpClient and the RestSharp options.
    /// </summary>
    protected RestClient GetClient(Uri baseUrl, int? timeout = null)
    {
        // Returning true only for SslPolicyErrors.None rejects the connection on any name
        // mismatch, untrusted chain or missing certificate.
        HttpClient httpClient = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
        });

        httpClient.Timeout = TimeSpan.FromMilliseconds(timeout ?? BaseConstants.REQUEST_TIMEOUT_MILISECONDS);
        AddAttributesToHeader(httpClient);
        
        
        RestClientOptions options = new RestClientOptions(baseUrl)
        {
            Timeout = TimeSpan.FromMilliseconds(timeout ?? BaseConstants.REQUEST_TIMEOUT_MILISECONDS),
            BaseUrl = baseUrl
        };
        
        var serializerSettings = new JsonSerializerSettings
        {
            // Ez a beállítás gondoskodik róla, hogy a null értékeket kihagyja a JSON-ból
            NullValueHandling = NullValueHandling.Ignore,
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
        };
        // Passing true means RestSharp takes ownership of the HttpClient, so disposing
        // the RestClient also disposes it and its handler.
        var client = new RestClient(httpClient, options, true,
            s => s.UseNewtonsoftJson(serializerSettings));

        return client;
    }
    
    private void AddAttributesToHeader(HttpClient client)
    {
        var deviceId = this.DeviceIdProvider.GetDeviceId();
         // Combines display version and build, so version 2.1.0 with build 45 gives "2.1.0:45".
         var version = AppInfo.Current.VersionString + ":" + AppInfo.Current.BuildString;

        // These are default headers, so they are sent with every request made through this
        // HttpClient.
        client.DefaultRequestHeaders.Add("X-TALLEVIO-Device-ID", deviceId);
        client.DefaultRequestHeaders.Add("X-TALLEVIO-AppVersion", version);
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(BaseConstants.REQUEST_TYPE_JSON));
    }

    private async Task DownloadFileFromHttpResponseMessage(HttpResponseMessage response)
    {
        response.EnsureSuccessStatusCode();

        var totalBytes = response.Content.Headers.ContentLength;

        await using var contentStream = await response.Content.ReadAsStreamAsync();
        
    }
    
    private void TriggerProgressChanged(long? totalDownloadSize, long totalBytesRead)
    {
        // With no subscribers the method returns before computing anything.
        if (ProgressChanged == null)
            return;

        double? progressPercentage = null;
            
        // The percentage is rounded to two decimals: 512 of 2048 bytes gives 25, and 1 of 3 gives
        // 33.33.
        if (totalDownloadSize.HasValue)
            progressPercentage = Math.Round((double)totalBytesRead / totalDownloadSize.Value * 100, 2);

        ProgressChanged(totalDownloadSize, totalBytesRead, progressPercentage);
    }
}
