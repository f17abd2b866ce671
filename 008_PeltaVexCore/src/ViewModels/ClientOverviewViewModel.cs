using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The view model of the client overview. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class ClientOverviewViewModel : BaseDocumentationViewModel
{
    public ClientOverviewViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
    }

    /// <summary>
    /// The size of the documentation tabs' headers; the page sets them from its size.
    /// </summary>
    public int TabHeaderItemWidth { get; set; }

    public int TabHeaderItemHeight { get; set; }
}
