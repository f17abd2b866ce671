using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using PeltaVex.Core.Converters;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Shows the day's planned services and drives the time dialogs that log start, end and done
    /// state for each one.
    /// </summary>
    public class OperationalplanViewModel : BaseViewModel
    {
        readonly IDialogService _dialogService;
        readonly IPopupCreator _popupCreator;

        readonly IProcessDataService _processDataService;
        readonly ISettingsService _settingsService;
        readonly OperationalplanWrapConverter _converter = new OperationalplanWrapConverter();

        /// <summary>
        /// Static, so the token is shared by every instance; SubscribeSingle is handed it by ref so
        /// a new instance can take over the one subscription.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;

        private Service _currentOperationalplanItem;

        public OperationalplanViewModel(
            ISettingsService settingsService,
            IDialogService dialogService,
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService,tallevioCrashlyticsService)
        {
            _settingsService = settingsService;
            _dialogService = dialogService;
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Any OperationalPlanChangedMessage rebuilds the whole list from the data service, so
            // local edits to items are replaced by stored state.
            SubscribeSingle<OperationalPlanChangedMessage>(_ => { UpdateOperationalPlan(); }, ref _mvxSubscription);

            UpdateOperationalPlan();
        }

        private List<ServiceWrap> _operationalPlanList;
        public List<ServiceWrap> OperationalPlanList 
        {
            get => _operationalPlanList;
            set
            {
                _operationalPlanList = value;
                RaisePropertyChanged(() => OperationalPlanList);
            }
        }
        
        void UpdateOperationalPlan()
        {
            var tmpOperationalPlanList = ProvideDataServiceInstance.GetOperationalplanList();
            OperationalPlanList = _converter.ConvertToWrapperClass(tmpOperationalPlanList,this);
        }

        public void DoOpenOverview(Service operationalplanItem)
        {
            // A default PatientId of 0 means no patient is linked, so no overview is opened.
            if(operationalplanItem.PatientId != default(int))
                NavigationService.Navigate<ClientdataViewModel, ClientdataViewmodelParameter>(new ClientdataViewmodelParameter { Id = operationalplanItem.PatientId, Key = 0 });
        }

        /// <summary>
        /// Done services cannot have their times edited; the item is kept so the dialog callback
        /// knows which planning to update.
        /// </summary>
        public void DoOpenTimeDialog(Service operationalplanItem)
        {
            if(operationalplanItem.Done)
                return;
            
            _currentOperationalplanItem = operationalplanItem;

            OpenTimespanDialog(operationalplanItem);
        }

        private void OpenTimespanDialog(Service operationalplanItem)
        {
            var startTime = operationalplanItem.StartTime;
            var endTime = operationalplanItem.EndTime;
            // Without gapless planning, the proposed span is moved to begin where the last done
            // service of the day ended, keeping its planned length. Example: planned 10:00 to
            // 10:30 with the last done service ending at 11:15 gives 11:15 to 11:45.
            if (!_settingsService.GaplessPlanning)
            {
                var lastDoneService = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay();
                if (lastDoneService.Done)
                {
                    var duration = endTime.Subtract(startTime);
                    startTime = lastDoneService.EndTime;
                    endTime = startTime.Add(duration);
                    // Only a negative planned duration can make start pass end; start is then
                    // pulled to end so the dialog never gets a reversed span.
                    if (startTime > endTime)
                    {
                        startTime = endTime;
                    }
                }
            }

            var dialogOptions = new DialogOptions
            {
                OkText = TextSource.GetText("dialog_ok"),
                CancelText = TextSource.GetText("dialog_cancel"),
                StartTime = startTime,
                EndTime = endTime,
                FailureText = TextSource.GetText("dialog_timespanfailure")
            };

            _dialogService.ShowTimespanDialog(dialogOptions, TimespanDialogResultAction);
        }

        private void TimespanDialogResultAction(List<object> result)
        {
            // An empty result is taken as a cancelled dialog and nothing is saved.
            if (result.Count <= 0)
                return;

            //get values entered
            var startDate = (DateTime) result[0];
            // Result order is start, end, shown duration, surcharge flag; the calculated duration
            // is always taken from the two times, not from the text.
            var endDate = (DateTime) result[1];
            _currentOperationalplanItem.LoggingShownDuration = (string) result[2];
            // The "hh\\:mm" format drops days, so a span of 25 hours shows as 01:00.
            _currentOperationalplanItem.LoggingCalculatedDuration = endDate.Subtract(startDate).ToString("hh\\:mm");

            // The surcharge flag picks the service type that is stored with the update.
            var timespanType = ((bool)result[3]) ? (int) ServiceType.Surcharge : (int) ServiceType.RegularServicetime;

            _processDataService.UpdatePlanningById(_currentOperationalplanItem.Id, startDate.Date, startDate, endDate,
                _currentOperationalplanItem.Comment, _currentOperationalplanItem.Done, _currentOperationalplanItem.LoggingShownDuration, _currentOperationalplanItem.LoggingCalculatedDuration,
                timespanType);
        }

        /// <summary>
        /// Toggles a service's done state, with checks for blocked past days and with a time dialog
        /// when marking it done.
        /// </summary>
        public void DoCheckBoxClicked(Service operationalplanItem)
        {
            _currentOperationalplanItem = operationalplanItem;

            // An existing service that is not yet done is only flagged done in memory, then the
            // list is reloaded from the data service, so this flag is replaced by the stored
            // state.
            if (!operationalplanItem.Done && !operationalplanItem.IsNew)
            {
                operationalplanItem.Done = true;

                UpdateOperationalPlan();
                return;
            }

            // Argument passed to GetMaterialUnitFlag to read the day-billing value of the material
            // unit.
            const int dayBilling = 1;

            var startTime = operationalplanItem.StartTime;
            var endTime = operationalplanItem.EndTime;
            var comment = operationalplanItem.Comment;
            _currentOperationalplanItem.MaterialUnit = ProvideDataServiceInstance.GetMaterialUnitByKkpos(operationalplanItem.KkPos);
            _currentOperationalplanItem.HasChildren = ProvideDataServiceInstance.GetHasChildrenBykkpos(operationalplanItem.KkPos);

            //preventing day in past
            var tpFlag = _currentOperationalplanItem.GetMaterialUnitFlag(dayBilling);
            // A flag of N allows only today and the N-1 days before it; a flag of 0 or less means
            // no limit. Example: flag 3 blocks any start date before two days ago.
            if (tpFlag > 0)
            {
                var x = tpFlag - 1;
                if (startTime.Date < DateTime.Today.AddDays(-x))
                {
                    //refuse and toast
                    ShowDayTimeBlockedToast();
                    // The list is reloaded so the checkbox shows the stored state again after the
                    // refusal.
                    UpdateOperationalPlan();
                    return;

                }
            }

            if (operationalplanItem.Done)
            {
                // Services with children are completed on the child service screen instead of
                // through a time dialog.
                if (_currentOperationalplanItem.HasChildren)
                {
                    NavigationService.Navigate<EditAdditionalServicesChildrenViewModel,
                        EditAdditionalServicesViewModelParam>(new EditAdditionalServicesViewModelParam
                    {
                        KkPos = _currentOperationalplanItem.KkPos,
                        ClientId = _currentOperationalplanItem.PatientId,
                        PlanningId = _currentOperationalplanItem.Id
                    });
                }
                else
                {


                    if (!_settingsService.GaplessPlanning)
                    {
                        var lastDoneService = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay();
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

                    var dialogOptions = new DialogOptions
                    {
                        Title = operationalplanItem.FullnameWithComma,
                        Message = operationalplanItem.Name,
                        CommentText = comment,
                        OkText = TextSource.GetText("dialog_ok"),
                        CancelText = TextSource.GetText("dialog_cancel"),
                        StartTime = startTime,
                        EndTime = endTime,
                        FailureText = TextSource.GetText("dialog_timespanfailure"),
                        MaterialUnit = _currentOperationalplanItem.MaterialUnit
                    };

                    _dialogService.ShowPlannedServiceTimespanDialog(dialogOptions, CheckboxClickedDialogResultAction, false);
                }
            }
            else
            {
                // Undoing a done service saves the planned times as they are, with both durations
                // set to the same planned length.
                operationalplanItem.LoggingShownDuration =
                    endTime.Subtract(startTime).ToString("hh\\:mm");
                operationalplanItem.LoggingCalculatedDuration =
                    endTime.Subtract(startTime).ToString("hh\\:mm");
                _processDataService.UpdatePlanningById(operationalplanItem.Id, startTime.Date, startTime, endTime, comment,
                    operationalplanItem.Done, operationalplanItem.LoggingShownDuration, operationalplanItem.LoggingCalculatedDuration, operationalplanItem.ServiceType);

                // Undoing a parent service also deselects its children so none stay done without
                // it.
                if (_currentOperationalplanItem.HasChildren)
                {
                    /*if an installation is being undone, make sure that the installation children are also deselected*/
                    _processDataService.DeselectPlanningChildren(_currentOperationalplanItem.Id);
                }
            }
        }

        /// <summary>
        /// Handles the dialog result after marking a service done; result order is start, end,
        /// remark, shown duration, surcharge flag.
        /// </summary>
        private void CheckboxClickedDialogResultAction(List<object> result)
        {
            if (result.Count <= 0)
            {
                // An empty result saves the planned times with the done state inverted from the
                // item's current value.
                _currentOperationalplanItem.LoggingShownDuration = _currentOperationalplanItem.EndTime.Subtract(_currentOperationalplanItem.StartTime).ToString("hh\\:mm");
                _currentOperationalplanItem.LoggingCalculatedDuration = _currentOperationalplanItem.EndTime.Subtract(_currentOperationalplanItem.StartTime).ToString("hh\\:mm");
                _processDataService.UpdatePlanningById(_currentOperationalplanItem.Id, _currentOperationalplanItem.StartTime.Date,
                    _currentOperationalplanItem.StartTime, _currentOperationalplanItem.EndTime,
                    _currentOperationalplanItem.Comment, (!_currentOperationalplanItem.Done), _currentOperationalplanItem.LoggingShownDuration,
                    _currentOperationalplanItem.LoggingCalculatedDuration, _currentOperationalplanItem.ServiceType);
            }
            else
            {
                var startDate = (DateTime) result[0];
                var endDate = (DateTime) result[1];
                var remark = (string) result[2];
                var timespanType = ((bool)result[4]) ? (int) ServiceType.Surcharge : (int) ServiceType.RegularServicetime;

                // An end time later than now is refused: the item is set back to not done and the
                // list is reloaded.
                if (DateTime.Now < endDate)
                {
                    _currentOperationalplanItem.Done = false;
                    UpdateOperationalPlan();
                    ShowFutureTimeSpanFailureToast();
                    return;
                }
                else
                {
                    _currentOperationalplanItem.LoggingShownDuration = (string) result[3];
                    _currentOperationalplanItem.LoggingCalculatedDuration = endDate.Subtract(startDate).ToString("hh\\:mm");
                    _processDataService.UpdatePlanningById(_currentOperationalplanItem.Id, startDate.Date, startDate,
                        endDate, remark, _currentOperationalplanItem.Done, _currentOperationalplanItem.LoggingShownDuration, 
                        _currentOperationalplanItem.LoggingCalculatedDuration, timespanType);
                }
            }
        }

        public void AddAdminService()
        {
                NavigationService.Navigate<AddAdminServicesViewModel,bool>(false);
        }

        private void ShowFutureTimeSpanFailureToast()
        {
            _popupCreator.ShowToast(new ToastOptions(
                TextSource.GetText("dialog_nofutureserviceallowed"),
                ToastOptions.ShowDuration.Long));
        }

        private void ShowDayTimeFailureToast()
        {
            _popupCreator.ShowToast(new ToastOptions(
                TextSource.GetText("dialog_daytimefailuremessage"),
                ToastOptions.ShowDuration.Long));
        }

        private void ShowDayTimeBlockedToast()
        {
            _popupCreator.ShowToast(new ToastOptions(
                TextSource.GetText("dialog_daytimeblockedmessage"),
                ToastOptions.ShowDuration.Long));
        }
    }
}
