using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Api.Response;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The login page in two steps (the page's carousel, <see cref="ViewPosition"/>):
/// 1. organisation (<see cref="LoginMode.Organization"/>): the company id is looked up on the info
///    server, whose answer gives the organisation's server; the personnel number is checked there;
/// 2. user (<see cref="LoginMode.User"/>): user id and password are sent to the organisation's
///    server, which gives the token or refuses (wrong credentials, all licences in use); after a
///    login the first (full) sync fills the database, shown in the progress popup, and the main
///    page opens.
/// A long press on the logo asks for the admin password and opens the hidden admin menu.
/// </summary>
public partial class LoginViewModel : BaseNavigationViewModel
{
    private readonly IInfoBackendApiService _infoBackendApiService;
    private readonly INetworkDataService _networkDataService;
    private readonly ISettingsService _settingsService;
    private readonly ISyncDataService _syncDataService;
    private readonly IStaffDataProviderService _staffDataProviderService;

    /// <summary>
    /// The installed version and build, shown under the logo.
    /// </summary>
    [ObservableProperty]
    private string _appVersion;

    /// <summary>
    /// The carousel's step: <see cref="LoginMode"/> as int (0 organisation, 1 user).
    /// </summary>
    [ObservableProperty]
    private int _viewPosition = (int)LoginMode.Organization;

    [ObservableProperty]
    private string _companyId;

    [ObservableProperty]
    private string _personnelNumber;

    /// <summary>
    /// The checked staff member on the user step: the name when this device knows it, else the
    /// personnel number.
    /// </summary>
    [ObservableProperty]
    private string _userName;

    [ObservableProperty]
    private string _userId;

    [ObservableProperty]
    private string _password;

    public LoginViewModel(
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService,
        IInfoBackendApiService infoBackendApiService,
        INetworkDataService networkDataService,
        ISettingsService settingsService,
        ISyncDataService syncDataService,
        IStaffDataProviderService staffDataProviderService)
        : base(dialogService, navigationService)
    {
        _infoBackendApiService = infoBackendApiService;
        _networkDataService = networkDataService;
        _settingsService = settingsService;
        _syncDataService = syncDataService;
        _staffDataProviderService = staffDataProviderService;

        AppVersion = $"{VersionTracking.CurrentVersion} ({VersionTracking.CurrentBuild})";
    }

    /// <summary>
    /// The company id and personnel number of the last login are filled in again.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        try
        {
            var companyId = await _settingsService.GetCompanyId();
            var staffId = await _settingsService.GetStaffId();
            if (string.IsNullOrEmpty(CompanyId) && companyId > 0)
                CompanyId = companyId.ToString();
            if (string.IsNullOrEmpty(PersonnelNumber) && staffId > 0)
                PersonnelNumber = staffId.ToString();
        }
        catch (Exception e)
        {
            CrashlyticsService?.LogException("LoginViewModel.InitializeAsync", e);
        }
    }

    /// <summary>
    /// Step 1 (the form has checked that both fields are filled): company id → info server →
    /// organisation server stored and set up; personnel number checked there → step 2.
    /// </summary>
    [RelayCommand]
    private async Task CheckOrganization()
    {
        try
        {
            if (!ConnectivityHelper.IsConnectedToNetwork())
            {
                await DialogService.ShowToast(AppResources.toast_nointernetconnection);
                return;
            }

            var companyId = CompanyId?.Trim() ?? string.Empty;
            var personnelNumber = PersonnelNumber?.Trim() ?? string.Empty;

            var backend = await _infoBackendApiService.GetBackend(companyId);
            if (backend?.Url == null)
            {
                await DialogService.ShowToast(IsConnectionFailure(backend?.ErrorType)
                    ? AppResources.toast_noserverconnectionavailable
                    : AppResources.toast_companyunknown);
                return;
            }

            var url = backend.Url.OriginalString;
            await _settingsService.SetCompanyId(backend.CompanyId > 0 ? backend.CompanyId : int.TryParse(companyId, out var id) ? id : 0);
            await _settingsService.SetServerUrl(url);
            await _settingsService.SetGapless(backend.PlanningMethod);
            _networkDataService.Init(url);

            var staff = await _networkDataService.CheckForStaff(personnelNumber);
            if (staff?.IsUserExists != true)
            {
                await DialogService.ShowToast(staff?.ErrorCode switch
                {
                    -2 => AppResources.toast_timeout,
                    -1 => AppResources.toast_serverError,
                    _ => AppResources.toast_staffunknown,
                });
                return;
            }

            UserName = await KnownStaffName(personnelNumber) ?? personnelNumber;
            UserId = personnelNumber;
            Password = string.Empty;
            ViewPosition = (int)LoginMode.User;
        }
        catch (Exception e)
        {
            CrashlyticsService?.LogException("LoginViewModel.CheckOrganization", e);
            await DialogService.ShowUnknownErrorToast();
        }
    }

    /// <summary>
    /// Step 2 (the form has checked that both fields are filled): user id and password → token;
    /// then the first sync with its progress popup, then the main page. The server's refusals
    /// (wrong credentials, licences in use, no answer) each give their message and leave the user
    /// on this page, logged out.
    /// </summary>
    [RelayCommand]
    private async Task Login()
    {
        try
        {
            if (!ConnectivityHelper.IsConnectedToNetwork())
            {
                await DialogService.ShowToast(AppResources.toast_nointernetconnection);
                return;
            }

            var userId = UserId?.Trim() ?? string.Empty;
            var password = Password ?? string.Empty;

            var auth = await _networkDataService.Authenticate(userId, password);
            if (auth?.IsSuccess != true)
            {
                await ShowLoginFailure(auth);
                return;
            }

            // A first sync (or a forced one, or another user's) must bring everything.
            var previousStaffId = await _settingsService.GetStaffId();
            var fullSync = !await _settingsService.GetInitialized()
                           || await _settingsService.GetForcedSyncRequired()
                           || previousStaffId.ToString() != userId;

            await _settingsService.UpdateSettings(auth, userId, password);

            var result = await SyncWithProgressPopup(fullSync);
            if (result is not (SyncResult.Success or SyncResult.NoNewData))
            {
                await DialogService.ShowToast(result switch
                {
                    SyncResult.NoInternetConnection => AppResources.toast_nointernetconnection,
                    SyncResult.UnauthorizedError => AppResources.toast_accesstokenexpired,
                    _ => AppResources.toast_errorwhiledownloading,
                });
                if (fullSync)
                {
                    // Without its first data the app has nothing to show: the user stays here.
                    await _settingsService.SetIsLoggedIn(false);
                    return;
                }
            }

            await NavigationService.ShowMainPage();

            // The login page is kept by the shell; after a logout it starts again at step 1.
            Password = string.Empty;
            ViewPosition = (int)LoginMode.Organization;
        }
        catch (Exception e)
        {
            CrashlyticsService?.LogException("LoginViewModel.Login", e);
            await DialogService.ShowUnknownErrorToast();
        }
    }

    /// <summary>
    /// The hidden admin menu: asks for the admin password (TallevioConstants.AdminMenuPassword)
    /// and opens the menu when it is right; cancelling asks nothing more.
    /// </summary>
    [RelayCommand]
    private async Task LogoLongTap()
    {
        try
        {
            var password = await DialogService.DisplayPasswordPopup(new PasswordPopupOptions
            {
                Title = AppResources.login_admin_password_title,
                Message = AppResources.login_admin_password_message,
                Placeholder = AppResources.login_password_hint,
            });

            if (string.IsNullOrEmpty(password))
                return;

            if (password != TallevioConstants.AdminMenuPassword)
            {
                await DialogService.ShowToast(AppResources.login_admin_password_wrong);
                return;
            }

            await NavigationService.NavigateToAsync<AdminMenuViewModel>();
        }
        catch (Exception e)
        {
            CrashlyticsService?.LogException("LoginViewModel.LogoLongTap", e);
            await DialogService.ShowUnknownErrorToast();
        }
    }

    /// <summary>
    /// Runs the sync with the progress popup open, fed by the sync's ProgressPopupInfo messages.
    /// </summary>
    private async Task<SyncResult> SyncWithProgressPopup(bool fullSync)
    {
        await DialogService.ShowProgressPopup(new ProgressPopupInfo
        {
            Value = 0,
            MaxValue = 100,
            Message = AppResources.dialog_loading,
        });

        // The sync reports from whichever thread it is on; the popup is updated on the main thread.
        TallevioMessagingService.Register<TallevioMessagingService.ProgressPopupInfoMessage>(this,
            message => MainThread.BeginInvokeOnMainThread(() => DialogService.UpdateProgressPopup(message.Value)));
        try
        {
            return await _syncDataService.SyncData(fullSync);
        }
        finally
        {
            TallevioMessagingService.Unregister<TallevioMessagingService.ProgressPopupInfoMessage>(this);
            await DialogService.HideCurrentPopup();
        }
    }

    /// <summary>
    /// NetworkDataService.Authenticate's codes: 0 credentials refused, -4 licences in use, 1 not
    /// found / no connection, -2 timeout, -1 anything else.
    /// </summary>
    private async Task ShowLoginFailure(AuthResponse auth)
    {
        switch (auth?.ErrorCode)
        {
            case -4:
                await DialogService.ShowLicenseExceededMessage();
                break;
            case 0:
                await DialogService.ShowToast(AppResources.toast_loginunknownpassword);
                break;
            case 1:
                await DialogService.ShowToast(AppResources.toast_noserverconnectionavailable);
                break;
            case -2:
                await DialogService.ShowToast(AppResources.toast_timeout);
                break;
            default:
                await DialogService.ShowToast(AppResources.toast_serverError);
                break;
        }
    }

    /// <summary>
    /// The staff member's name when an earlier sync on this device brought the staff list.
    /// </summary>
    private async Task<string> KnownStaffName(string personnelNumber)
    {
        if (!int.TryParse(personnelNumber, out var number))
            return null;
        try
        {
            var staff = (await _staffDataProviderService.GetStaffTable())?.FirstOrDefault(s => s.ServerId == number);
            var name = $"{staff?.Firstname} {staff?.Lastname}".Trim();
            return string.IsNullOrEmpty(name) ? null : name;
        }
        catch (Exception e)
        {
            CrashlyticsService?.LogException("LoginViewModel.KnownStaffName", e);
            return null;
        }
    }

    private static bool IsConnectionFailure(TallevioError? error) =>
        error is TallevioError.HttpRequestException or TallevioError.Timeout or TallevioError.TaskCancelled or TallevioError.TaskCanceledException;
}
