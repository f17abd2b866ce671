using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

/// <summary>
/// The view model of a care planning. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class CarePlanningViewModel : BaseDocumentationViewModel
{
    public CarePlanningViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
    }
}
