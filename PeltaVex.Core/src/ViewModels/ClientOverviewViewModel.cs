/*
 * Backs the client's file page. GetPatientId takes the opening tab (Key) and the client id from
 * the navigation parameter. After the base initialization, InitializeAsync loads the client's
 * documents once. Each ViewAppearing rebuilds the tile badges and then the additional services
 * with their sub-codes. A tile tap navigates to that documentation with only the patient id. A
 * document tap opens the file, or first downloads it into the database behind a loading popup.
 * Deleting a service, after confirmation, removes it and its added sub-codes, then reloads the
 * services.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Infrastructure.ViewModelParameters;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The client's file: the documentation tiles with their new-items badges, the client's additional
/// services of the chosen day, and the core data with the client's documents; a tap on a document
/// opens a stored document in an outside app, otherwise downloads it first behind a loading popup.
/// </summary>
public partial class ClientOverviewViewModel : BaseDocumentationViewModel
{
    private readonly IDocumentService _documentService;
    private readonly IOpenFilesService _openDocumentsService;
    private readonly IServiceDataProviderService _serviceDataProvider;
    private readonly IRaiServiceCodeDataProviderService _raiServiceCodeDataProvider;
    private readonly IProgressDataProviderService _progressDataProvider;
    private readonly IMedicationDataProviderService _medicationDataProvider;
    private readonly ICarePlanningDataProviderService _carePlanningDataProvider;
    private readonly IVitalValuesDataProviderService _vitalValuesDataProvider;
    private readonly IWoundDocuDataProviderService _woundDocuDataProvider;
    private readonly IFallProtocolDataProviderService _fallProtocolDataProvider;
    private readonly IPainProtocolDataProviderService _painProtocolDataProvider;
    private readonly IUrinetestDataProviderService _urinetestDataProvider;
    private readonly IImportExportDataProviderService _importExportDataProvider;

    /// <summary>
    /// Backing field of Key. Key is written by hand rather than generated, so its setter raises the
    /// change itself.
    /// </summary>
    private int _key;

    /// <summary>
    /// One tile a documentation kind, in the order of CareDocumentationType; BadgeValue is the
    /// count of the client's entries not read yet.
    /// </summary>
    [ObservableProperty]
    private List<ClientCareDocumentation> _careDocumentationList;

    /// <summary>
    /// The progress reports tile is then titled by its category title (the tile converter).
    /// </summary>
    [ObservableProperty]
    private bool _useAltDokuLabels;

    [ObservableProperty]
    private List<Document> _documentList;

    [ObservableProperty]
    private List<Service> _additionalServiceList;

    /// <summary>
    /// Each additional service with its sub-codes (Children), so each parent shows above its
    /// children.
    /// </summary>
    [ObservableProperty]
    private List<DoneService> _additionalServiceWithChildrenList;

    public ClientOverviewViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService,
        IDocumentService documentService,
        IOpenFilesService openDocumentsService,
        IServiceDataProviderService serviceDataProvider,
        IRaiServiceCodeDataProviderService raiServiceCodeDataProvider,
        IProgressDataProviderService progressDataProvider,
        IMedicationDataProviderService medicationDataProvider,
        ICarePlanningDataProviderService carePlanningDataProvider,
        IVitalValuesDataProviderService vitalValuesDataProvider,
        IWoundDocuDataProviderService woundDocuDataProvider,
        IFallProtocolDataProviderService fallProtocolDataProvider,
        IPainProtocolDataProviderService painProtocolDataProvider,
        IUrinetestDataProviderService urinetestDataProvider,
        IImportExportDataProviderService importExportDataProvider)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _documentService = documentService;
        _openDocumentsService = openDocumentsService;
        _serviceDataProvider = serviceDataProvider;
        _raiServiceCodeDataProvider = raiServiceCodeDataProvider;
        _progressDataProvider = progressDataProvider;
        _medicationDataProvider = medicationDataProvider;
        _carePlanningDataProvider = carePlanningDataProvider;
        _vitalValuesDataProvider = vitalValuesDataProvider;
        _woundDocuDataProvider = woundDocuDataProvider;
        _fallProtocolDataProvider = fallProtocolDataProvider;
        _painProtocolDataProvider = painProtocolDataProvider;
        _urinetestDataProvider = urinetestDataProvider;
        _importExportDataProvider = importExportDataProvider;
    }

    /// <summary>
    /// The size of the documentation tabs' headers; the page sets them from its size.
    /// </summary>
    public int TabHeaderItemWidth { get; set; }

    public int TabHeaderItemHeight { get; set; }

    /// <summary>
    /// The tab the overview was opened on: 0 overview, 1 care documentation, 2 additional
    /// services, 3 basic details.
    /// </summary>
    public int Key
    {
        get
        {
            return _key;
        }
        set
        {
            _key = value;
            OnPropertyChanged();
        }
    }

    protected override int? GetPatientId(object navigationData)
    {
        // The clients list and the operations plan open the overview with the client record's
        // parameter; any other parameter is read as the base reads it.
        if (navigationData is ClientdataViewmodelParameter parameter)
        {
            // The tab is taken from the parameter before the id is returned; for example, Key 2
            // opens the overview on the additional services.
            this.Key = parameter.Key;
            return parameter.Id;
        }

        // Parameters of other types leave Key at its current value, 0 on a new instance.
        return base.GetPatientId(navigationData);
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Documents are loaded here once. They are not reloaded on reappearing, only after a
        // successful download.
        await UpdateData();
    }

    /// <summary>
    /// On every appearance: entries read or added in a list change its badge, services added for
    /// the client change the additional services.
    /// </summary>
    public override async Task ViewAppearing()
    {
        await UpdateBadges();
        await UpdateList();
    }

    #region Documentation tiles

    private async Task UpdateBadges()
    {
        // The id is read once, so all nine counts belong to the same client. The counts are
        // awaited one after another in tile order, and the list is replaced as a whole, so the
        // binding receives a new list.
        var patientId = CurrentPatientId;
        CareDocumentationList =
        [
            new() { DocumentationType = CareDocumentationType.ProgressReport, BadgeValue = await _progressDataProvider.NewProgressCount(patientId) },
            new() { DocumentationType = CareDocumentationType.Medication, BadgeValue = await _medicationDataProvider.NewMedicationCount(patientId) },
            new() { DocumentationType = CareDocumentationType.CarePlanning, BadgeValue = await _carePlanningDataProvider.NewCarePlanningCount(patientId) },
            new() { DocumentationType = CareDocumentationType.VitalValues, BadgeValue = await _vitalValuesDataProvider.NewVitalValuesCount(patientId) },
            new() { DocumentationType = CareDocumentationType.WoundDocumentation, BadgeValue = await _woundDocuDataProvider.NewWounddocuCount(patientId) },
            new() { DocumentationType = CareDocumentationType.FallProtocol, BadgeValue = await _fallProtocolDataProvider.NewFallprotocolCount(patientId) },
            new() { DocumentationType = CareDocumentationType.PainProtocol, BadgeValue = await _painProtocolDataProvider.NewPainProtocolCount(patientId) },
            new() { DocumentationType = CareDocumentationType.UrineTest, BadgeValue = await _urinetestDataProvider.NewUrineTestCount(patientId) },
            new() { DocumentationType = CareDocumentationType.ImportExport, BadgeValue = await _importExportDataProvider.NewImportExportCount(patientId) },
            // The biography is one entry a client; it has no new-items count.
            new() { DocumentationType = CareDocumentationType.Biography },
        ];
    }

    /// <summary>
    /// A tap on a tile opens that documentation's list (the biography itself) for this client.
    /// </summary>
    [RelayCommand]
    private Task OpenDocumentation(ClientCareDocumentation documentation)
    {
        var parameter = new PatientViewModelParameter { PatientId = CurrentPatientId };
        // Every target gets the same parameter, carrying only the patient id. A null tile or an
        // unlisted type returns a completed task and navigates nowhere.
        return documentation?.DocumentationType switch
        {
            CareDocumentationType.ProgressReport => NavigationService.NavigateToAsync<ProgressListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.Medication => NavigationService.NavigateToAsync<MedicationListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.CarePlanning => NavigationService.NavigateToAsync<CarePlanningListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.VitalValues => NavigationService.NavigateToAsync<VitalValuesListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.WoundDocumentation => NavigationService.NavigateToAsync<WoundDocumentationListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.FallProtocol => NavigationService.NavigateToAsync<FallProtocolListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.PainProtocol => NavigationService.NavigateToAsync<PainProtocolListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.UrineTest => NavigationService.NavigateToAsync<UrineTestListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.ImportExport => NavigationService.NavigateToAsync<ImportExportListViewModel, PatientViewModelParameter>(parameter),
            CareDocumentationType.Biography => NavigationService.NavigateToAsync<BiographyViewModel, PatientViewModelParameter>(parameter),
            _ => Task.CompletedTask,
        };
    }

    #endregion

    #region Documents

    public async Task UpdateData()
    {
        // The id here comes from CurrentClient.PatientId, whereas the badges and services use
        // CurrentPatientId.
        DocumentList = await _documentService.GetDocumentListByClientId(this.CurrentClient.PatientId);
    }

    [RelayCommand]
    private async Task DownloadOrOpenFile(Document doc)
    {
        // A document already downloaded opens straight away; any other goes to DoDownloadFile.
        if (doc != null && doc.IsDownloaded)
        {
            await DoOpenFile(doc);
            return;
        }

        await DoDownloadFile(doc);
    }

    private async Task DoDownloadFile(Document doc)
    {
        // The popup is hidden on each of the three outcomes below, before the next dialog or app
        // opens.
        await DialogService.ShowLoadingPopup(AppResources.dialog_loading);

        var downloadedDocument = await _documentService.DownloadDocumentToDatabase(doc.Id, doc.Path);

        // On success, the returned Document is opened rather than the tapped one, so the opener
        // gets the record produced by the download.
        if (downloadedDocument.IsSuccess)
        {
            // Reloads the list so the downloaded state appears.
            await UpdateData();
            await HideCurrentPopup();
            await DoOpenFile(downloadedDocument.Document);
        }
        else if (downloadedDocument.ErrorType is TallevioError.Unauthorized or TallevioError.UnauthorizedException or TallevioError.AccessTokenExpired)
        {
            await HideCurrentPopup();
            await HandleUnauthorizedException();
        }
        else
        {
            await HideCurrentPopup();
            await DialogService.DisplaySimpleAlert(AppResources.toast_error, AppResources.toast_errorwhiledownloading, AppResources.dialog_ok);
        }
    }

    private async Task DoOpenFile(Document doc)
    {
        // Any exception from the outside-app opener becomes an alert instead of leaving the
        // command.
        try
        {
            await _openDocumentsService.OpenWithExternalApp(doc);
        }
        catch (Exception)
        {
            await DialogService.DisplaySimpleAlert(AppResources.toast_error, AppResources.toast_error_openappintentfailed, AppResources.dialog_ok);
        }
    }

    #endregion

    #region Additional services

    private async Task UpdateList()
    {
        // There is one children lookup per parent that has sub-codes, done one after another. For
        // example, parents A (with sub-codes) and B (without) make one children call and give the
        // rows [A with Children, B].
        AdditionalServiceList = await _serviceDataProvider.GetAdditionalServiceListByClientId(CurrentPatientId);

        var list = new List<DoneService>();
        foreach (var model in AdditionalServiceList)
        {
            var row = new DoneService { Service = model };
            list.Add(row);
            if (model.HasChildren)
            {
                row.Children = await _raiServiceCodeDataProvider.GetAdditionalServiceChildrenListByClientId(model.Id, model.KkPos);
            }

        }
        // The property is set only after every children lookup has finished, so the view never
        // sees a half-built list.
        AdditionalServiceWithChildrenList = list;
    }

    [RelayCommand]
    private Task OpenAddAdditionalServices()
    {
        return NavigationService.NavigateToAsync<AddAdditionalServicesViewModel>();
    }

    [RelayCommand]
    private async Task DoDeleteService(DoneService serviceWithChildren)
    {
        var service = serviceWithChildren.Service;
        // The stored AddedService is looked up by the row's service id before the dialog is shown,
        // since DeleteService works on that record, not on the Service shown in the row.
        var serviceToDelete = await _serviceDataProvider.GetAddedServiceById(service.Id);

        // DeleteService runs only after the user confirms.
        if (!await DialogService.DisplayConfirm(AppResources.dialog_deleteservice_title,
                AppResources.dialog_deleteservice_message + "\n\n" + service.Name + "\n",
                AppResources.dialog_ok, AppResources.dialog_cancel))
            return;

        await DeleteService(serviceToDelete);
    }

    private async Task DeleteService(AddedService service)
    {
        // The parent is deleted first. Its sub-codes are then found by the service's Id and
        // KkPosNr, and each is read again by id and deleted only if it still exists.
        await DataManager.DeleteAddedService(service);

        if (service.HasChildren)
        {
            var children = await _raiServiceCodeDataProvider.GetAdditionalServiceChildrenListByClientId(service.Id, service.KkPosNr);

            foreach (var child in children)
            {
                var childToDelete = await _raiServiceCodeDataProvider.GetAddedRaiServiceCodeById(child.Id);
                if (childToDelete != null)
                {
                    await DataManager.DeleteAddedRaiServiceCode(childToDelete);
                }
            }
        }

        // The reload rebuilds both service lists, so the deleted rows disappear.
        await UpdateList();
    }

    #endregion
}
