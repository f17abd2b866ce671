using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The view model of the messenger staff list. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class MessengerViewModel : BaseNavigationViewModel
{
    public MessengerViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService)
        : base(dialogService, navigationService)
    {
    }
}
