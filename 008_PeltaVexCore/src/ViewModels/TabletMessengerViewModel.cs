using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The view model of the tablet messenger. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class TabletMessengerViewModel : BaseNavigationViewModel
{
    public TabletMessengerViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService)
        : base(dialogService, navigationService)
    {
    }

    /// <summary>
    /// Called with a message added to the chat; the page scrolls to it.
    /// </summary>
    public Action<PushMessage> OnMessageAdded { get; set; }
}
