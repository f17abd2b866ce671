using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;
using PeltaVex.Infrastructure.ViewModelParameters;

namespace PeltaVex.Core.ViewModels.Base;

/// <summary>
/// Base of the care documentation view models, the lists and the editors of one client: the
/// client shown in the header, the back handling, the saving popup and the answer to a save's
/// upload result.
/// </summary>
public partial class BaseDocumentationViewModel : BaseNavigationViewModel
{
    /// <summary>
    /// The client whose documentation is open, shared by all documentation view models: the
    /// editors' parameters (MedicationParameter, UrineTestParameter...) carry no patient id, so
    /// they take the one that the client's overview or list was opened with.
    /// </summary>
    private static int _sharedPatientId;

    /// <summary>
    /// The client shown in the page header (Fullname, IdString); loaded in InitializeAsync.
    /// </summary>
    [ObservableProperty]
    private Client _currentClient;

    /// <summary>
    /// The patient id of the client; new entries are created with it.
    /// </summary>
    [ObservableProperty]
    private int _currentPatientId;

    /// <summary>
    /// Add, Edit, Details or EditFromDetails; editors set it from their navigation parameter.
    /// </summary>
    [ObservableProperty]
    private CareDocumentsViewMode _mode;

    /// <summary>
    /// Shows the list's add button; the list view models set it from the user's rights.
    /// </summary>
    [ObservableProperty]
    private bool _canAddItems;

    /// <summary>
    /// The scale of a list item while it is pressed.
    /// </summary>
    [ObservableProperty]
    private double _pressedScale = 0.95;

    protected IDataManagerService DataManager { get; }

    protected IClientDataProviderService ClientDataProvider { get; }

    public BaseDocumentationViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService) : base(dialogService, navigationService)
    {
        DataManager = dataManagerService;
        ClientDataProvider = clientDataProviderService;
    }

    /// <summary>
    /// For view models that declare no constructor of their own: the services are taken from the
    /// app's container (ServiceHelper) when it is set, and stay null otherwise.
    /// </summary>
    protected BaseDocumentationViewModel()
    {
        DataManager = GetAppService<IDataManagerService>();
        ClientDataProvider = GetAppService<IClientDataProviderService>();
    }

    #region Lifecycle

    protected override async Task InitializeParamAsync(object navigationData)
    {
        await base.InitializeParamAsync(navigationData);

        var patientId = GetPatientId(navigationData);
        if (patientId is > 0)
        {
            _sharedPatientId = patientId.Value;
            CurrentPatientId = patientId.Value;
        }
    }

    /// <summary>
    /// Takes the patient from the parameter, or else the client opened last, and loads the
    /// client. Subclasses call this first, then use CurrentPatientId and CurrentClient.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        if (CurrentPatientId == 0)
        {
            CurrentPatientId = _sharedPatientId;
        }

        if (CurrentPatientId != 0 && ClientDataProvider != null)
        {
            try
            {
                CurrentClient = await ClientDataProvider.GetClientById(CurrentPatientId);
            }
            catch (Exception e)
            {
                CrashlyticsService.LogException("BaseDocumentationViewModel.InitializeAsync: client not loaded", e);
            }
        }
    }

    /// <summary>
    /// The patient id a navigation parameter carries, or null when it carries none.
    /// </summary>
    protected virtual int? GetPatientId(object navigationData) => navigationData switch
    {
        PatientViewModelParameter patientParameter => patientParameter.PatientId,
        VitalValuesParameter vitalValuesParameter => vitalValuesParameter.PatientId,
        _ => null
    };

    #endregion

    #region Back and close

    /// <summary>
    /// The page's back button and the Shell back button.
    /// </summary>
    [RelayCommand]
    private Task BackPressed() => OnBackAction();

    /// <summary>
    /// What back does. Here it closes the page; editors override it, e.g. to ask first, and call
    /// closeCanceledAction when the user stays.
    /// </summary>
    public virtual Task OnBackAction(Action closeCanceledAction = null) => Close();

    /// <summary>
    /// Leaves the page (one step back in the Shell stack).
    /// </summary>
    public virtual Task Close() => NavigationService.RemoveLastFromBackStackAsync();

    #endregion

    #region Lists

    /// <summary>
    /// Long press on a list item; the item is the parameter. The list view models override
    /// OnItemLongTap.
    /// </summary>
    [RelayCommand]
    private Task ItemLongTap(object item) => OnItemLongTap(item);

    protected virtual Task OnItemLongTap(object item) => Task.CompletedTask;

    /// <summary>
    /// A pick list for a picker: an empty or missing list becomes one blank entry (Id 0), so the
    /// picker always has an entry to show and select.
    /// </summary>
    protected static ObservableCollection<SpinnerModel> CheckSpinnerList(IEnumerable<SpinnerModel> list)
    {
        if (list == null || !list.Any())
        {
            return [new SpinnerModel { Id = 0, Designation = string.Empty }];
        }

        return new ObservableCollection<SpinnerModel>(list);
    }

    #endregion

    #region Saving

    public Task ShowDataSavingPopup() => DialogService.ShowLoadingPopup(AppResources.dialog_loading);

    public Task HideCurrentPopup() => DialogService.HideCurrentPopup(true);

    /// <summary>
    /// Answers the result of saving and uploading an entry. The entry is stored on the device
    /// whatever the upload did, so the page is closed (by closeAction when given) in every case
    /// but an expired login, which leads to the login page; a failed upload is told first.
    /// </summary>
    public async Task HandleSyncResult(SyncResult result, Action closeAction = null)
    {
        switch (result)
        {
            case SyncResult.UnauthorizedError:
                await HandleUnauthorizedException();
                return;
            case SyncResult.NoInternetConnection:
                await DialogService.ShowToast(AppResources.toast_nointernetconnection);
                break;
            case SyncResult.Error:
                await DialogService.ShowToast(AppResources.toast_error);
                break;
        }

        if (closeAction != null)
        {
            closeAction();
        }
        else
        {
            await Close();
        }
    }

    /// <summary>
    /// The server refused the login: tells the user and opens the login page.
    /// </summary>
    public async Task HandleUnauthorizedException()
    {
        await DialogService.DisplaySimpleAlert(AppResources.toast_error, AppResources.toast_accesstokenexpired, AppResources.dialog_ok);
        await NavigationService.ShowLoginPage();
    }

    #endregion
}
