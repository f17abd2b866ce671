using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Devices;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The main page after the login: the hub to the operations plan, the done services, the admin
/// services, the clients and the messages (the split view on a tablet), and the log-out.
/// </summary>
public partial class MainViewModel : BaseNavigationViewModel
{
    private readonly ISettingsService _settingsService;

    /// <summary>
    /// The logged-in staff member's name (the server's display name), the page's title.
    /// </summary>
    [ObservableProperty]
    private string _userName;

    public MainViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService,
        ISettingsService settingsService)
        : base(dialogService, navigationService)
    {
        _settingsService = settingsService;
    }

    /// <summary>
    /// Read on every appearance: another user may have logged in since the page was made.
    /// </summary>
    public override async Task ViewAppearing()
    {
        UserName = await _settingsService.GetName();
    }

    [RelayCommand]
    private Task ShowOperationsPlan() => NavigationService.NavigateToAsync<OperationsPlanViewModel>();

    [RelayCommand]
    private Task ShowDoneServices() => NavigationService.NavigateToAsync<DoneServicesViewModel>();

    [RelayCommand]
    private Task ShowAdminServices() => NavigationService.NavigateToAsync<AdminServicesViewModel>();

    [RelayCommand]
    private Task ShowClients() => NavigationService.NavigateToAsync<ClientsListViewModel>();

    /// <summary>
    /// A tablet shows staff list and chat side by side; a phone shows the staff list first.
    /// </summary>
    [RelayCommand]
    private Task ShowMessages() => DeviceInfo.Current.Idiom == DeviceIdiom.Tablet
        ? NavigationService.NavigateToAsync<TabletMessengerViewModel>()
        : NavigationService.NavigateToAsync<MessengerViewModel>();

    /// <summary>
    /// Logs out on this device (the stored login is marked as ended) and goes back to the login
    /// page.
    /// </summary>
    [RelayCommand]
    private async Task Logout()
    {
        await _settingsService.SetIsLoggedIn(false);
        await NavigationService.ShowLoginPage();
    }
}
