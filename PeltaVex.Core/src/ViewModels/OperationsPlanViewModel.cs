/*
 * Lists the day's planned services so the user can tick them done and log their times. The list
 * comes from the service data provider at initialization, again after every save, and whenever an
 * OperationalPlanChangedMessage arrives. Ticking a service either opens the editor for its child
 * services or opens a popup for start, end and remark, and the data manager writes the result. The
 * time button opens a simpler start/end popup instead. Unless the gapless setting is on, both
 * popups propose a start where the day's last done service ended, keeping the planned length. The
 * tapped service is kept in a field so the result handlers can update it after the popup closes.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Infrastructure.ViewModelParameters;

namespace PeltaVex.Core.ViewModels;

    public partial class OperationsPlanViewModel : BaseNavigationViewModel
    {
        readonly IServiceDataProviderService _serviceDataProvider;
        readonly IDataManagerService _dataManagerService;
        readonly ISettingsService _settingsService;

        /// <summary>
        /// The service a popup was opened for. It is set before each popup and read by the result
        /// handlers, so starting another command replaces it.
        /// </summary>
        private Service _currentOperationalplanItem;

        public OperationsPlanViewModel(
            ISettingsService settingsService,
            ITallevioDialogService dialogService,
            ITallevioNavigationService navigationService,
            IServiceDataProviderService serviceDataProvider,
            IDataManagerService dataManagerService)
            : base(dialogService, navigationService)
        {
            _settingsService = settingsService;
            _serviceDataProvider = serviceDataProvider;
            _dataManagerService = dataManagerService;
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Any OperationalPlanChangedMessage reloads the whole list.
            TallevioMessagingService.Register<OperationalPlanChangedMessage>(this, async _ => { await UpdateOperationalPlan(); });

            await UpdateOperationalPlan();
        }

        [ObservableProperty]
        private ObservableCollection<Service> _operationalPlanList = [];

        async Task UpdateOperationalPlan()
        {
            // A new collection replaces the old one instead of being refilled, so the page rebinds
            // through the property change.
            OperationalPlanList = new ObservableCollection<Service>(await _serviceDataProvider.GetOperationalplanList());
        }

        [RelayCommand]
        private async Task OpenOverview(Service operationalplanItem)
        {
            // A service without a client (PatientId 0) has no overview to open.
            if(operationalplanItem.PatientId != default(int))
                await NavigationService.NavigateToAsync<ClientOverviewViewModel, PatientViewModelParameter>(new PatientViewModelParameter { PatientId = operationalplanItem.PatientId });
        }

        [RelayCommand]
        private async Task OpenTimeDialog(Service operationalplanItem)
        {
            // The times of a service already done are not edited through this popup.
            if(operationalplanItem.Done)
                return;
            
            _currentOperationalplanItem = operationalplanItem;

            await OpenTimespanDialog(operationalplanItem);
        }

        private async Task OpenTimespanDialog(Service operationalplanItem)
        {
            var startTime = operationalplanItem.StartTime;
            var endTime = operationalplanItem.EndTime;
            // With gapless off, the planned slot is moved to begin where the last done service
            // ended, keeping its length. For example, a 09:00–09:30 service after one done until
            // 10:10 becomes 10:10–10:40.
            if (!await _settingsService.GetGapless())
            {
                var lastDoneService = await _serviceDataProvider.GetLastDoneAndNewServiceOfTheDay();
                if (lastDoneService.Done)
                {
                    var duration = endTime.Subtract(startTime);
                    startTime = lastDoneService.EndTime;
                    endTime = startTime.Add(duration);
                    // Only a negative planned length puts the end before the start; the start is
                    // then set to the end, giving a length of zero.
                    if (startTime > endTime)
                    {
                        startTime = endTime;
                    }
                }
            }

            // This popup works on times of day only; the date is kept apart and added back in the
            // result handler.
            var dialogOptions = new OperationsTimespanPopupOptions
            {
                StartTime = startTime.TimeOfDay,
                EndTime = endTime.TimeOfDay,
            };

            var result = await DialogService.ShowOperationsTimespanDialog(dialogOptions);
            // The date of the possibly shifted start is passed on, so both entered times land on
            // that day, or the end on the next.
            await TimespanDialogResultAction(result, startTime.Date);
        }

        private async Task TimespanDialogResultAction(OperationsTimespanPopupResult result, DateTime date)
        {
            // A cancelled dialog saves nothing.
            if (!result.IsSuccess)
                return;

            //get values entered
            var startDate = date.Add(result.StartTime);
            // The popup gives times of day; an end before the start runs over midnight, as the
            // popup's duration shows it.
            var endDate = date.Add(result.EndTime);
            if (endDate < startDate)
                endDate = endDate.AddDays(1);
            // The hh\:mm format shows hours and minutes, so 22:00 to 06:00 becomes 08:00. The span
            // is always under a day here, so no whole days are dropped.
            _currentOperationalplanItem.LoggingCalculatedDuration = endDate.Subtract(startDate).ToString("hh\\:mm");
            _currentOperationalplanItem.LoggingShownDuration = _currentOperationalplanItem.LoggingCalculatedDuration;

            // The popup has no surcharge flag, so the service keeps its type.
            await _dataManagerService.UpdatePlanningById(_currentOperationalplanItem.Id, startDate.Date, startDate, endDate,
                _currentOperationalplanItem.Comment, _currentOperationalplanItem.Done, _currentOperationalplanItem.LoggingShownDuration, _currentOperationalplanItem.LoggingCalculatedDuration,
                _currentOperationalplanItem.ServiceType, _currentOperationalplanItem.Count);
            // The list is reloaded so the page shows the stored times.
            await UpdateOperationalPlan();
        }

        [RelayCommand]
        private async Task CheckBoxClicked(Service operationalplanItem)
        {
            // Set first so the popup's result handler works on this same service.
            _currentOperationalplanItem = operationalplanItem;
            // The page's check box does not toggle itself (the tap goes to this command), so the
            // new state is set here first.
            operationalplanItem.Done = !operationalplanItem.Done;

            // Un-ticking is allowed only for a service still marked new. Any other service is set
            // back to done and the list is reloaded, with nothing saved.
            if (!operationalplanItem.Done && !operationalplanItem.IsNew)
            {
                operationalplanItem.Done = true;

                await UpdateOperationalPlan();
                return;
            }

            // The flag index passed to the material-unit helper; the flag it returns limits how
            // far back the service may be booked.
            const int dayBilling = 1;

            var startTime = operationalplanItem.StartTime;
            var endTime = operationalplanItem.EndTime;
            var comment = operationalplanItem.Comment;
            // The material unit and the children flag are fetched by KkPos and stored on the
            // service, because the day check and both branches below use them.
            _currentOperationalplanItem.MaterialUnit = await _serviceDataProvider.GetMaterialUnitByKkpos(operationalplanItem.KkPos);
            _currentOperationalplanItem.HasChildren = await _serviceDataProvider.GetHasChildrenBykkpos(operationalplanItem.KkPos);

            //preventing day in past
            var dayBillingFlag = MaterialUnitHelper.GetMaterialUnitIntFlag(_currentOperationalplanItem.MaterialUnit, dayBilling);
            if (dayBillingFlag > 0)
            {
                // A flag of 1 allows only today onward, and 3 allows two days back. With 3 on a
                // Friday, a Wednesday service passes and a Tuesday one is refused.
                var allowedPastDays = dayBillingFlag - 1;
                if (startTime.Date < DateTime.Today.AddDays(-allowedPastDays))
                {
                    //refuse and toast
                    await ShowDayTimeBlockedToast();
                    // The toggled Done is not saved; the list is reloaded after the toast.
                    await UpdateOperationalPlan();
                    return;

                }
            }

            // Done now holds the toggled state, so this branch is a tick.
            if (operationalplanItem.Done)
            {
                // A service with children is completed in the children editor, which gets its
                // KkPos, client and planning id; nothing is saved here.
                if (_currentOperationalplanItem.HasChildren)
                {
                    await NavigationService.NavigateToAsync<EditOperationChildrenViewModel,
                        EditAdditionalServicesViewModelParam>(new EditAdditionalServicesViewModelParam
                    {
                        KkPos = _currentOperationalplanItem.KkPos,
                        ClientId = _currentOperationalplanItem.PatientId,
                        PlanningId = _currentOperationalplanItem.Id
                    });
                }
                else
                {


                    // The same gapless shift as in OpenTimespanDialog, applied to the times
                    // proposed in this popup.
                    if (!await _settingsService.GetGapless())
                    {
                        var lastDoneService = await _serviceDataProvider.GetLastDoneAndNewServiceOfTheDay();
                        if (lastDoneService.Done)
                        {
                            var duration = endTime.Subtract(startTime);
                            startTime = lastDoneService.EndTime;
                            endTime = startTime.Add(duration);
                            if (startTime > endTime)
                            {
                                startTime = endTime;
                            }
                        }
                    }

                    // Unlike the operations popup, this one gets full date-times, the remark and
                    // the material unit.
                    var dialogOptions = new PlannedServiceTimespanPopupOptions
                    {
                        Title = operationalplanItem.FullnameWithComma,
                        ServiceName = operationalplanItem.Name,
                        CommentText = comment,
                        Date = startTime.Date,
                        StartTime = startTime,
                        EndTime = endTime,
                        MaterialUnit = _currentOperationalplanItem.MaterialUnit
                    };

                    // The result is handled after the popup closes, through
                    // _currentOperationalplanItem, which is this same service.
                    await CheckboxClickedDialogResultAction(await DialogService.ShowPlannedServiceTimespanDialog(dialogOptions));
                }
            }
            else
            {
                // Un-ticking a new service saves its planned times with Done false and both
                // durations set to the planned length.
                operationalplanItem.LoggingShownDuration =
                    endTime.Subtract(startTime).ToString("hh\\:mm");
                operationalplanItem.LoggingCalculatedDuration =
                    endTime.Subtract(startTime).ToString("hh\\:mm");
                await _dataManagerService.UpdatePlanningById(operationalplanItem.Id, startTime.Date, startTime, endTime, comment,
                    operationalplanItem.Done, operationalplanItem.LoggingShownDuration, operationalplanItem.LoggingCalculatedDuration, operationalplanItem.ServiceType, operationalplanItem.Count);

                if (_currentOperationalplanItem.HasChildren)
                {
                    /*if an installation is being undone, make sure that the installation children are also deselected*/
                    await _dataManagerService.DeselectPlanningChildren(_currentOperationalplanItem.Id);
                }

                await UpdateOperationalPlan();
            }
        }

        /// <summary>
        /// Handles the popup's result after marking a service done: start, end, remark, shown
        /// duration and whether the times were changed.
        /// </summary>
        private async Task CheckboxClickedDialogResultAction(ServiceTimespanPopupResult result)
        {
            if (!result.IsSuccess)
            {
                // A cancelled popup saves the planned times with the done state inverted from the
                // item's current value.
                _currentOperationalplanItem.LoggingShownDuration = _currentOperationalplanItem.EndTime.Subtract(_currentOperationalplanItem.StartTime).ToString("hh\\:mm");
                _currentOperationalplanItem.LoggingCalculatedDuration = _currentOperationalplanItem.EndTime.Subtract(_currentOperationalplanItem.StartTime).ToString("hh\\:mm");
                // This handler is reached only after a tick set Done to true, so the inversion
                // stores the service as not done, with its unshifted planned times.
                await _dataManagerService.UpdatePlanningById(_currentOperationalplanItem.Id, _currentOperationalplanItem.StartTime.Date,
                    _currentOperationalplanItem.StartTime, _currentOperationalplanItem.EndTime,
                    _currentOperationalplanItem.Comment, (!_currentOperationalplanItem.Done), _currentOperationalplanItem.LoggingShownDuration,
                    _currentOperationalplanItem.LoggingCalculatedDuration, _currentOperationalplanItem.ServiceType, _currentOperationalplanItem.Count);
            }
            else
            {
                var startDate = result.StartTime;
                var endDate = result.EndTime;
                var remark = result.Comment;
                // The service type records whether the user changed the proposed times.
                var timespanType = result.IsTimeChanged ? TallevioConstants.ServiceType.PlannedChangedTime : TallevioConstants.ServiceType.PlannedNormalTime;

                // An end still in the future is refused: Done is reset in memory, nothing is
                // saved, and a toast explains why.
                if (DateTime.Now < endDate)
                {
                    _currentOperationalplanItem.Done = false;
                    await UpdateOperationalPlan();
                    await ShowFutureTimeSpanFailureToast();
                    return;
                }
                else
                {
                    // The shown duration is the popup's own text, while the calculated one is end
                    // minus start, so the two can differ.
                    _currentOperationalplanItem.LoggingShownDuration = result.Duration;
                    _currentOperationalplanItem.LoggingCalculatedDuration = endDate.Subtract(startDate).ToString("hh\\:mm");
                    await _dataManagerService.UpdatePlanningById(_currentOperationalplanItem.Id, startDate.Date, startDate,
                        endDate, remark, _currentOperationalplanItem.Done, _currentOperationalplanItem.LoggingShownDuration, 
                        _currentOperationalplanItem.LoggingCalculatedDuration, timespanType, _currentOperationalplanItem.Count);
                }
            }

            // Reached after a cancel or a save; the future-end case has already reloaded and
            // returned.
            await UpdateOperationalPlan();
        }

        [RelayCommand]
        private async Task AddAdminService()
        {
                await NavigationService.NavigateToAsync<AdminServicesViewModel, bool>(false);
        }

        private async Task ShowFutureTimeSpanFailureToast()
        {
            await DialogService.ShowToast(AppResources.dialog_nofutureserviceallowed);
        }

        private async Task ShowDayTimeBlockedToast()
        {
            await DialogService.ShowToast(AppResources.dialog_daytimeblockedmessage);
        }
    }
