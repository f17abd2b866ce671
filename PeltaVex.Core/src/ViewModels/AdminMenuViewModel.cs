using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The hidden admin menu (AdminMenuPage): export the database as a password-protected zip, view and
/// edit the organisation's server url, and open the admin API and admin UI pages.
/// </summary>
public partial class AdminMenuViewModel : BaseNavigationViewModel
{
    private const string ServerUrlTitle = "Server url";

    private readonly IExportDataBaseService _exportDataBaseService;
    private readonly ISettingsService _settingsService;
    private readonly INetworkDataService _networkDataService;

    public AdminMenuViewModel(
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService,
        IExportDataBaseService exportDataBaseService,
        ISettingsService settingsService,
        INetworkDataService networkDataService)
        : base(dialogService, navigationService)
    {
        _exportDataBaseService = exportDataBaseService;
        _settingsService = settingsService;
        _networkDataService = networkDataService;
    }

    /// <summary>
    /// Zips the database and hands the zip to the device's share sheet; a toast tells how it went.
    /// </summary>
    [RelayCommand]
    private async Task ExportDatabase()
    {
        var exported = await _exportDataBaseService.ExportDatabase();
        await DialogService.ShowToast(exported ? "Database exported" : "The database could not be exported");
    }

    /// <summary>
    /// Shows the stored server url in a prompt. An absolute http(s) address is stored and the
    /// network service is pointed at it; anything else gives a message; cancel changes nothing.
    /// </summary>
    [RelayCommand]
    private async Task UpdateServerUrl()
    {
        var currentUrl = await _settingsService.GetServerUrl() ?? "";
        var answer = await DialogService.DisplayPrompt(ServerUrlTitle, "Address of the organisation's server",
            AppResources.dialog_ok, AppResources.dialog_cancel, currentUrl, Keyboard.Url);
        if (answer == null)
        {
            return;
        }

        var url = answer.Trim();
        if (!IsServerUrl(url))
        {
            await DialogService.DisplaySimpleAlert(ServerUrlTitle,
                $"\"{url}\" is not a valid address; it must start with http:// or https://.", AppResources.dialog_ok);
            return;
        }

        await _settingsService.SetServerUrl(url);
        _networkDataService.Init(url);
        await DialogService.ShowToast("Server url saved");
    }

    [RelayCommand]
    private Task ShowAdminApiPage() => NavigationService.NavigateToAsync<AdminApiViewModel>();

    [RelayCommand]
    private Task ShowAdminUIPage() => NavigationService.NavigateToAsync<AdminUIViewModel>();

    private static bool IsServerUrl(string url) =>
        !string.IsNullOrEmpty(url)
        && Uri.TryCreate(url, UriKind.Absolute, out var uri)
        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
        && !string.IsNullOrEmpty(uri.Host);
}
