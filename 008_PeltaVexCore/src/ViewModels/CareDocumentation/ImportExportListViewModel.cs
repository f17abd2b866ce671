using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

/// <summary>
/// The view model of the fluid balance list. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class ImportExportListViewModel : BaseDocumentationViewModel
{
    public ImportExportListViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
    }
}
