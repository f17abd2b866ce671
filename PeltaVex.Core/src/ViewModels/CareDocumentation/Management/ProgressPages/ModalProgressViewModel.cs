/*
 * Adds nothing to BaseProgressViewModel but a page title read from AppResources; all nine services
 * go unchanged to the base constructor, which provides the rest of the page's behaviour.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;

/// <summary>
/// The view model of a progress report that must be written before going on.
/// </summary>
public partial class ModalProgressViewModel : BaseProgressViewModel
{
    /// <summary>
    /// No state of its own is set here; every service is handed to BaseProgressViewModel in its
    /// parameter order.
    /// </summary>
    public ModalProgressViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService,
        IExportDataService exportDataService,
        IProgressDataProviderService progressDataProviderService,
        IStaffDataProviderService staffDataProviderService,
        IServiceDataProviderService serviceDataProviderService,
        IAttachmentsService attachmentsService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService, exportDataService,
            progressDataProviderService, staffDataProviderService, serviceDataProviderService, attachmentsService)
    {
    }

    /// <summary>
    /// The page title.
    /// </summary>
    public string Title => AppResources.addprogressbricks_title;
}
