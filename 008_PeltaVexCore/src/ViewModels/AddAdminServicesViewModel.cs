using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// The bool navigation parameter selects whether the admin service list is filtered by staff
    /// function.
    /// </summary>
    public class AddAdminServicesViewModel : BaseViewModel<bool>
    {
        private readonly IProcessDataService _processDataService;
        private readonly IDialogService _dialogService;

        private Service _currentService;
        private string _date;
        private List<AddServiceCategoryFilter> _categoryItems;
        private AddServiceCategoryFilter _selectedCategoryItem;
        private List<Service> _adminServiceList;
        private string _filter = "";
        private bool _filterByFunction;

        public AddAdminServicesViewModel(IDialogService dialogService, IProcessDataService processDataService, 
            IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _dialogService = dialogService;
            _processDataService = processDataService;
        }

        public override void Prepare(bool parameter)
        {
            base.Prepare(parameter);

            _filterByFunction = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Initialize must finish before SelectedCategoryItem is read, since DoApplyFilter
            // dereferences it and it stays null until here.
            _date = ProvideDataServiceInstance.ChoosenDate.ToString(DatePattern);
 
            var defaultfilter = new AddServiceCategoryFilter { Caption = TextSource.GetText("addadditionalservices_cat1"), Key = (int)ProvideDataServiceInstance.ServicesFragmentsFilterType.Assignment};

            // Assigned to the field, not the property, so the filter runs once below instead of
            // twice.
            _selectedCategoryItem = defaultfilter;
            _categoryItems = new List<AddServiceCategoryFilter>
            {
                defaultfilter,
                new AddServiceCategoryFilter { Caption = TextSource.GetText("addadditionalservices_cat2"), Key = (int)ProvideDataServiceInstance.ServicesFragmentsFilterType.Export},
                new AddServiceCategoryFilter { Caption = TextSource.GetText("addadditionalservices_cat3"), Key = (int)ProvideDataServiceInstance.ServicesFragmentsFilterType.Other},
            };

            DoApplyFilter();
        }

        #region Properties
        public string Date
        {
            get => _date;
            set
            {
                _date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        public List<AddServiceCategoryFilter> CategoryItems
        {
            get => _categoryItems;
            set
            {
                _categoryItems = value;
                RaisePropertyChanged(() => CategoryItems);
            }
        }

        public AddServiceCategoryFilter SelectedCategoryItem
        {
            get => _selectedCategoryItem;
            set
            {
                if (SetProperty(ref _selectedCategoryItem, value))
                {
                    DoApplyFilter();
                }    
            }
        }

        public string Filter
        {
            get => _filter;
            set
            {
                if (SetProperty(ref _filter, value))
                {
                    DoApplyFilter();
                }
            }
        }

        public List<Service> AdminServiceList
        {
            get => _adminServiceList;
            set
            {
                _adminServiceList = value;
                RaisePropertyChanged(() => AdminServiceList);
            }
        }
        #endregion

        #region Methods

        private void DoApplyFilter()
        {
            // Rebuilt on every category or search text change; an empty Filter string is passed
            // through as given.
            AdminServiceList = ProvideDataServiceInstance.GetAdminServiceList(SelectedCategoryItem.Key, Filter, _filterByFunction);
        }

        #endregion

        #region Commands

        public ICommand SelectItemCommand => new MvxCommand<Service>(DoSelectItem);

        private void DoSelectItem(Service item)
        {
            // The dialog callbacks act on this field, so it must be set before either dialog
            // opens.
            _currentService = AdminServiceList.Find(x => x.Id == item.Id);

            // Types 1, 10 and 11 record a count; 2, 20 and 22 start worktime, 3, 30 and 33 end it,
            // and any other value falls back to a normal timespan.
            switch (item.TimePickerType)
            {
                case 0: OpenTimespanDialog(item, AppConfig.TimespanDialogType.Normal); break;
                case 1: OpenUnitDialog(item); break;
                case 2: OpenTimespanDialog(item, AppConfig.TimespanDialogType.StartOfWorktime); break;
                case 3: OpenTimespanDialog(item, AppConfig.TimespanDialogType.EndOfWorktime); break;
                case 10: OpenUnitDialog(item); break;
                case 11: OpenUnitDialog(item); break;
                case 20: OpenTimespanDialog(item, AppConfig.TimespanDialogType.StartOfWorktime); break;
                case 22: OpenTimespanDialog(item, AppConfig.TimespanDialogType.StartOfWorktime); break;
                case 30: OpenTimespanDialog(item, AppConfig.TimespanDialogType.EndOfWorktime); break;
                case 33: OpenTimespanDialog(item, AppConfig.TimespanDialogType.EndOfWorktime); break;
                default: OpenTimespanDialog(item, AppConfig.TimespanDialogType.Normal); break;
            }
        }

        private void OpenTimespanDialog(Service item, AppConfig.TimespanDialogType timespanDialogType)
        {
            var choosenDateTime = ProvideDataServiceInstance.ChoosenDate;
            var nowTime = DateTime.Now;

            DateTime fromTime;
            var lastActualDateTime = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay();
            // With no finished service today, the span starts at the current clock time on the
            // chosen date; otherwise it continues from the last service's end.
            if (!lastActualDateTime.Done)
            {
                fromTime = new DateTime(choosenDateTime.Year, choosenDateTime.Month, choosenDateTime.Day, nowTime.Hour, nowTime.Minute, 0);
            }
            else
            {
                fromTime = lastActualDateTime.EndTime;
            }

            // Uses fromTime's date, so the end stays on the same day as the start before any
            // rollover.
            var toTime = new DateTime(fromTime.Year, fromTime.Month, fromTime.Day, nowTime.Hour, nowTime.Minute, 0);
            if (timespanDialogType == AppConfig.TimespanDialogType.EndOfWorktime)
            {
                toTime = fromTime;
            }
            else if (timespanDialogType == AppConfig.TimespanDialogType.StartOfWorktime)
            {
                // Start of worktime is always now, and the chosen date is moved to today so later
                // entries land on that day.
                fromTime = nowTime;
                toTime = nowTime;

                ProvideDataServiceInstance.ChoosenDate = fromTime.Date;
            }
            else
            {
                // A start later than the clock time means the span crosses midnight, e.g. 22:30 to
                // 01:15 becomes 01:15 on the next day.
                if (fromTime > toTime)
                {
                    toTime = toTime.AddDays(1);
                }
            }

            var options = new DialogOptions
            {
                Title = TextSource.GetText("adminserviceslist_title"),
                Message = item.Name,
                CommentText = "",
                OkText = TextSource.GetText("dialog_ok"),
                CancelText = TextSource.GetText("dialog_cancel"),
                StartTime = fromTime,
                EndTime = toTime,
                FailureText = TextSource.GetText("dialog_timespanfailure"),
                TimePickerType = item.TimePickerType,
                Billable = item.Billable,
                MaterialUnit = item.MaterialUnit,
            };

            _dialogService.ShowServiceTimespanDialog(options, TimespanDialogResultAction, true);
        }

        /// <summary>
        /// The result list holds start, end, comment, shown duration and the show-in-report flag in
        /// that order; an empty list means the dialog was cancelled.
        /// </summary>
        private async void TimespanDialogResultAction(List<object> result)
        {
            if (result.Count <= 0)
            {
                return;
            }

            var startTime = (DateTime)result[0];
            var endTime = (DateTime)result[1];
            var comment = (string)result[2];

            // Marked local so stored times are not taken as UTC.
            startTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local);
            endTime = DateTime.SpecifyKind(endTime, DateTimeKind.Local);

            _currentService.LoggingShownDuration = (string)result[3];
            // "hh" wraps at 24 hours, so a span of 25:10 is stored as "01:10".
            _currentService.LoggingCalculatedDuration = endTime.Subtract(startTime).ToString("hh\\:mm");

            var showInReport = (bool)result[4];
            var priority = showInReport ? (int)ProvideDataServiceInstance.ServiceProtocolPriority.HighlightTransferToERP : (int)ProvideDataServiceInstance.ServiceProtocolPriority.AskTransferToERP;
            // The service date comes from the start time, so an overnight span is filed under the
            // day it began.
            _processDataService.AddNewService(_currentService, 0, startTime.Date, startTime, endTime, "", comment, false, true, null, priority);

            await Close();
        }

        private void OpenUnitDialog(Service item)
        {
            var choosenDateTime = ProvideDataServiceInstance.ChoosenDate;
            var nowTime = DateTime.Now;
            // The end is the current clock time on the chosen date, to the second.
            var to = new DateTime(choosenDateTime.Year, choosenDateTime.Month, choosenDateTime.Day, nowTime.Hour, nowTime.Minute, nowTime.Second, DateTimeKind.Local);

            var from = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay().EndTime;
            // Clamped so the start is never after the end, e.g. a last service ending 18:00 when
            // it is now 17:40 gives a start of 17:40.
            if (from > to)
            {
                from = to;
            }

            var options = new DialogOptions
            {
                Title = TextSource.GetText("adminserviceslist_title"),
                Message = item.Name,
                CommentText = "",
                OkText = TextSource.GetText("dialog_ok"),
                CancelText = TextSource.GetText("dialog_cancel"),
                StartTime = from,
                EndTime = to,
                FailureText = TextSource.GetText("dialog_countfailure"),
                TimePickerType = item.TimePickerType,
                Billable = item.Billable,
                Price = item.Price
            };

            _dialogService.ShowServiceUnitDialog(options, UnitDialogResultAction);
        }

        /// <summary>
        /// The result list holds start, count text, comment and the show-in-report flag in that
        /// order; an empty list means the dialog was cancelled.
        /// </summary>
        private async void UnitDialogResultAction(List<object> result)
        {
            if (result.Count <= 0)
            {
                return;
            }

            var startTime = (DateTime)result[0];
            var number = (string)result[1];
            var comment = (string)result[2];

            startTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local);

            var showInReport = (bool)result[3];
            var priority = showInReport ? (int)ProvideDataServiceInstance.ServiceProtocolPriority.HighlightTransferToERP : (int)ProvideDataServiceInstance.ServiceProtocolPriority.AskTransferToERP;
            // Unit entries have no duration, so start and end are stored equal and the count
            // travels as text.
            _processDataService.AddNewService(_currentService, 0, startTime.Date, startTime, startTime, number, comment, false, true, null, priority);

            await Close();
        }

        #endregion


    }
}
