using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

/// <summary>
/// The view model of the care planning list. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class CarePlanningListViewModel : BaseDocumentationViewModel
{
    public CarePlanningListViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
    }

    /// <summary>
    /// Opens a care planning; the page runs it on selection. No command yet.
    /// </summary>
    public IAsyncRelayCommand<CarePlanning> ShowCarePlanningDetailsCommand { get; protected set; }
}
