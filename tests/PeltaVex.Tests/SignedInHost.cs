using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Networking;
using PeltaVex.Backend;
using PeltaVex.Core.Services.Network;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Infrastructure.ViewModels;
using DevicePlatform = PeltaVex.Host.DevicePlatform;

namespace PeltaVex.Tests;

/// <summary>
/// The program on the device stand-in against the server stand-in on a free port, as the README's
/// start command joins them; <see cref="LogIn"/> logs in on the screen as a user does.
/// </summary>
public sealed class SignedInHost : IAsyncDisposable
{
    private readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), $"peltavex-host-{Guid.NewGuid():N}");
    private readonly string _infoBackendUrl = Environment.GetEnvironmentVariable(InfoBackendApiService.InfoBackendUrlVariable);

    public WebApplication Server { get; private set; }

    public HostConsole Host { get; private set; }

    public T Get<T>() => Host.Services.GetRequiredService<T>();

    /// <summary>
    /// Server and program started, on the login page.
    /// </summary>
    public static async Task<SignedInHost> StartAsync()
    {
        var device = new SignedInHost();
        device.Server = await BackendServer.StartAsync();
        Environment.SetEnvironmentVariable(InfoBackendApiService.InfoBackendUrlVariable, device.Server.BaseAddress());
        DevicePlatform.Install(device._dataDirectory);
        HostConnectivity.Instance.SetNetworkAccess(NetworkAccess.Internet);
        device.Host = await HostConsole.StartAsync(MauiProgram.CreateMauiApp);
        return device;
    }

    /// <summary>
    /// Started and logged in as the seeded user, on the main page after the first sync.
    /// </summary>
    public static async Task<SignedInHost> StartLoggedInAsync(string personnelNumber = "4711", string password = "Secret1")
    {
        var device = await StartAsync();
        await device.LogIn(personnelNumber, password);
        Assert.True(await device.Host.WaitForTextAsync("(MainPage)", TimeSpan.FromSeconds(30)), device.Host.Render());
        await device.Host.SettleAsync();
        return device;
    }

    /// <summary>
    /// Both steps of the login page, as typed on the screen.
    /// </summary>
    public async Task LogIn(string personnelNumber, string password)
    {
        await EnterOrganization("2346", personnelNumber);
        // The user step is shown with the checked staff member (a new device knows no names).
        Assert.True(await Host.WaitForTextAsync($"item *: {personnelNumber}"), Host.Render());

        await Host.Execute($"type {Host.Find("entry \"Password\"")} {password}");
        // The user step's Login button: the second on the page.
        await Host.Execute($"tap {Host.Find("button: Login", 2)}");
    }

    /// <summary>
    /// Opens a screen by its route as the app does (on the main thread) and waits until the host is idle.
    /// </summary>
    public async Task Open<TViewModel, TParameter>(TParameter parameter) where TViewModel : BaseViewModel
    {
        var navigation = Get<ITallevioNavigationService>();
        await HostConsole.Dispatcher.InvokeAsync(async () => { await navigation.NavigateToAsync<TViewModel, TParameter>(parameter); return 0; });
        await Host.SettleAsync();
    }

    /// <summary>
    /// A client's screen, opened with the patient as the client overview opens it.
    /// </summary>
    public Task Open<TViewModel>(int patientId) where TViewModel : BaseViewModel =>
        Open<TViewModel, PatientViewModelParameter>(new PatientViewModelParameter { PatientId = patientId });

    public async Task EnterOrganization(string companyId, string personnelNumber)
    {
        if (companyId != null)
        {
            await Host.Execute($"type {Host.Find("entry \"Company ID\"")} {companyId}");
        }

        await Host.Execute($"type {Host.Find("entry \"User name\"")} {personnelNumber}");
        await Host.Execute($"tap {Host.Find("button: Login")}");
    }

    public async ValueTask DisposeAsync()
    {
        await Get<IDatabaseService>().DisposeAsync();
        Directory.Delete(_dataDirectory, true);
        Environment.SetEnvironmentVariable(InfoBackendApiService.InfoBackendUrlVariable, _infoBackendUrl);
        await Server.DisposeAsync();
    }
}
