using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The view model of the login page. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class LoginViewModel : BaseNavigationViewModel
{
    public LoginViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService)
        : base(dialogService, navigationService)
    {
    }
}
