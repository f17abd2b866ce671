/*
 * Relies entirely on BaseProgressViewModel: the class declares no members beyond its constructor,
 * so all behaviour of this page comes from the base class.
 */
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;

/// <summary>
/// The view model of the progress report of an access documentation.
/// </summary>
public partial class AccessDocumentationProgressViewModel : BaseProgressViewModel
{
    /// <summary>
    /// Forwards its nine services in the same order to the base constructor; the argument order
    /// must match BaseProgressViewModel's parameters.
    /// </summary>
    public AccessDocumentationProgressViewModel(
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
}
