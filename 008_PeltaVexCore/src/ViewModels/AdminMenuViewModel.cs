using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The view model of the admin menu page. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class AdminMenuViewModel : BaseNavigationViewModel
{
    public AdminMenuViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService)
        : base(dialogService, navigationService)
    {
    }

    /// <summary>
    /// The admin page's cells (AdminMenuPage); no command yet.
    /// </summary>
    public IAsyncRelayCommand ExportDatabaseCommand { get; protected set; }

    public IAsyncRelayCommand UpdateServerUrlCommand { get; protected set; }
}
