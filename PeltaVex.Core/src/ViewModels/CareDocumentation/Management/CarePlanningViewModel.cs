using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

/// <summary>
/// One care-planning entry by Mode: Add makes a new one, Edit changes a copied one (its service
/// may be changed), Details shows one and EditFromDetails edits it there; saved entries are
/// uploaded. Its date may not lie in the future.
/// </summary>
public partial class CarePlanningViewModel : BaseDocumentationViewModel
{
    private readonly ICarePlanningDataProviderService _carePlanningDataProviderService;
    private readonly IRaiServiceCodeDataProviderService _raiServiceCodeDataProviderService;

    #region ModelProperties

    [ObservableProperty]
    private CarePlanning _currentCarePlanning;

    [ObservableProperty]
    private DateTime _selectedStartDate;

    [ObservableProperty]
    private TimeSpan _selectedStartTime;

    [ObservableProperty]
    private DateTime _minSelectedDate = DateTime.MinValue;

    /// <summary>
    /// Can not set a date to future.
    /// </summary>
    [ObservableProperty]
    private DateTime _maxSelectedDate = DateTime.Today;

    /// <summary>
    /// The fields are editable in Add, Edit and EditFromDetails; Details shows the entry.
    /// </summary>
    [ObservableProperty]
    private bool _canEdit;

    /// <summary>
    /// The user's right to edit care planning; shows the page's done (or edit) button.
    /// </summary>
    [ObservableProperty]
    private bool _canEditItems;

    /// <summary>
    /// Only an entry being edited as it is (EditFromDetails, and Details) has a read-only
    /// service field; Add and Edit (a copy) may change it and save the picked id.
    /// </summary>
    [ObservableProperty]
    private bool _servicePlanningIsReadonly;

    [ObservableProperty]
    private List<RaiServiceCode> _servicePlanningList;

    [ObservableProperty]
    private RaiServiceCode _selectedServicePlanning;

    #endregion

    public CarePlanningViewModel(
        ICarePlanningDataProviderService carePlanningDataProviderService,
        IRaiServiceCodeDataProviderService raiServiceCodeDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _carePlanningDataProviderService = carePlanningDataProviderService;
        _raiServiceCodeDataProviderService = raiServiceCodeDataProviderService;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        var parameter = (EditCarePlanningParameter)CurrentParameter;
        CanEditItems = await _carePlanningDataProviderService.CanEditCarePlanning();

        ServicePlanningList = await _raiServiceCodeDataProviderService.GetCarePlanningServices();

        // Set default item
        SelectedServicePlanning = ServicePlanningList[0];

        if (parameter.EditMode == CareDocumentsViewMode.Add)
        {
            CurrentCarePlanning = new CarePlanning { PatientId = CurrentPatientId };
        }
        else
        {
            // The entry is read again by its id: the details are shown as stored.
            CurrentCarePlanning = await _carePlanningDataProviderService.CarePlanningByCarePlanningId(parameter.Item.Id);

            // item.ServicePlanning holds the service id; when it matches a list entry, the
            // picker shows that entry.
            var service = await _raiServiceCodeDataProviderService.GetServiceDescriptionById(CurrentCarePlanning.ServicePlanning ?? string.Empty);
            if (service != null)
            {
                var match = ServicePlanningList.FirstOrDefault(el => el.Id == service.Id);
                if (match != null)
                {
                    SelectedServicePlanning = match;
                }
            }
        }

        await SetMode(parameter.EditMode);
    }

    /// <summary>
    /// Details marks the entry as read the first time it is shown; every editing mode starts its
    /// date at now: the item's stored date is not shown and is overwritten on save.
    /// </summary>
    private async Task SetMode(CareDocumentsViewMode mode)
    {
        Mode = mode;
        CanEdit = mode != CareDocumentsViewMode.Details;
        ServicePlanningIsReadonly = mode is CareDocumentsViewMode.Details or CareDocumentsViewMode.EditFromDetails;

        if (mode == CareDocumentsViewMode.Details)
        {
            SelectedStartDate = CurrentCarePlanning.Date.Date;
            SelectedStartTime = CurrentCarePlanning.Date.TimeOfDay;

            // The read flag is set and persisted only once.
            if (!CurrentCarePlanning.EntryHasBeenRead)
            {
                CurrentCarePlanning.EntryHasBeenRead = true;
                await DataManager.UpdateCarePlanning(CurrentCarePlanning);
            }
        }
        else
        {
            // The time goes first: today's date beside the entry's old time could lie ahead.
            var date = DateTime.Now;
            SelectedStartTime = new TimeSpan(date.Hour, date.Minute, 0);
            SelectedStartDate = date.Date;
        }
    }

    partial void OnSelectedStartDateChanged(DateTime value) => CheckFutureDate();

    partial void OnSelectedStartTimeChanged(TimeSpan value) => CheckFutureDate();

    private void CheckFutureDate()
    {
        var date = DateTime.Now;
        // A future time is clamped to now truncated to the minute: 14:37:52 becomes 14:37
        // and a toast is shown.
        if (CanEdit && SelectedStartDate.Date + SelectedStartTime > date)
        {
            SelectedStartTime = new TimeSpan(date.Hour, date.Minute, 0);
            SelectedStartDate = date.Date;
            _ = DialogService.ShowToast(AppResources.toast_featureTime);
        }
    }

    /// <summary>
    /// The page's done button: in Details it opens the entry for editing, else it saves.
    /// </summary>
    [RelayCommand]
    private async Task Done()
    {
        if (Mode == CareDocumentsViewMode.Details)
        {
            if (CanEditItems)
            {
                await SetMode(CareDocumentsViewMode.EditFromDetails);
            }
            return;
        }

        await SaveCarePlanning();
    }

    public async Task SaveCarePlanning()
    {
        try
        {
            await ShowDataSavingPopup();
            CurrentCarePlanning.Date = SelectedStartDate.Date + SelectedStartTime;
            if (!ServicePlanningIsReadonly)
            {
                // Outside Add and Edit (a copy) the stored ServicePlanning id is kept.
                CurrentCarePlanning.ServicePlanning = SelectedServicePlanning.Id.ToString();
            }

            var mode = Mode;
            SyncResult result;
            if (mode == CareDocumentsViewMode.Add)
            {
                CurrentCarePlanning.Initials = (await DataManager.GetCurrentStaff())?.Nickname;
                result = await DataManager.AddNewCarePlanning(CurrentCarePlanning);
            }
            else
            {
                result = await DataManager.UpdateCarePlanningAsync(CurrentCarePlanning);
            }

            await HideCurrentPopup();
            // An entry edited from its details is shown again; the other modes close the page.
            await HandleSyncResult(result, mode == CareDocumentsViewMode.EditFromDetails ? () => _ = SetMode(CareDocumentsViewMode.Details) : null);
        }
        catch (UnauthorizedException)
        {
            await HandleUnauthorizedException();
        }
        finally
        {
            await HideCurrentPopup();
        }
    }

    /// <summary>
    /// Back while editing asks first: Yes closes the view without saving; No leaves it open.
    /// </summary>
    public override async Task OnBackAction(Action closeCanceledAction = null)
    {
        if (!CanEdit || await DialogService.DisplayConfirm(AppResources.back_popup_title, AppResources.back_popup_message, AppResources.dialog_yes, AppResources.dialog_no))
        {
            await Close();
            return;
        }

        closeCanceledAction?.Invoke();
    }
}
