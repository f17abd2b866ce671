using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PeltaVex.Core.Converters;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Base for screens where staff pick extra services for a client. Subclasses supply
    /// SelectedService and decide what confirming or cancelling an entry does.
    /// </summary>
    public abstract class AdditionalServicesChildrenViewModel : BaseViewModel
    {
        protected readonly IProcessDataService ProcessDataService;
        protected readonly ISettingsService SettingsService;
        protected readonly IDialogService DialogService;

        /// <summary>
        /// Holds one entry per checked code. Entries are appended on check and removed when an
        /// uncheck is confirmed.
        /// </summary>
        protected List<AddedRaiServiceCode> AddedRaiServiceCodeList;
        protected Service SelectedService;

        protected readonly RaiCodeWrapConverter Converter = new RaiCodeWrapConverter();
        /// <summary>
        /// When true, the dialogs start from the last finished service or the current clock time.
        /// When false, they start from the planned times of SelectedService.
        /// </summary>
        protected bool ShouldTimeDateSetToNow = true;

        private ObservableCollection<RaiServiceCodeWrap> _myAddAdditionalServiceChildrenList =
            new ObservableCollection<RaiServiceCodeWrap>();


        private RaiServiceCode _item;
        private List<RaiServiceCodeWrap> _addAdditionalServiceChildrenList;

        protected AdditionalServicesChildrenViewModel(ISettingsService settingsService,
                                                      IProcessDataService processDataService,
                                                      IDialogService dialogService,
                                                      IProvideDataService provideDataService,
                                                      ITallevioCrashlyticsService tallevioCrashlyticsService) : base(
             provideDataService, tallevioCrashlyticsService)
        {
            SettingsService = settingsService;
            ProcessDataService = processDataService;
            DialogService = dialogService;

            AddedRaiServiceCodeList = new List<AddedRaiServiceCode>();
        }

        public List<RaiServiceCodeWrap> AddAdditionalServiceChildrenList
        {
            get => _addAdditionalServiceChildrenList;
            set
            {
                _addAdditionalServiceChildrenList = value;
                RaisePropertyChanged(() => AddAdditionalServiceChildrenList);
            }
        }

        public ObservableCollection<RaiServiceCodeWrap> MyAddAdditionalServiceChildrenList
        {
            get => _myAddAdditionalServiceChildrenList;
            set
            {
                _myAddAdditionalServiceChildrenList = value;
                RaisePropertyChanged(nameof(MyAddAdditionalServiceChildrenList));
            }
        }

        /// <summary>
        /// The item is kept in _item because the dialog callbacks take no argument. A second
        /// uncheck before the dialog closes replaces the item those callbacks act on.
        /// </summary>
        public void DoSelectItem(RaiServiceCode item)
        {
            _item = item;

            // Checking adds an entry at once with no prompt. Only unchecking asks for
            // confirmation.
            if (item.Selected)
            {
                // SelectedService must be set before any code is checked, or this line throws.
                var a = new AddedRaiServiceCode
                {
                    RefServiceId = SelectedService.Id,
                    RefRaiId = item.Id,
                    IsNew = true
                };

                AddedRaiServiceCodeList.Add(a);
            }
            else
            {
                var options = new DialogOptions
                {
                    Title = TextSource.GetText("raiservice_title"),
                    Message = TextSource.GetText("raiservice_message"),
                    OkText = TextSource.GetText("raiservice_yes"),
                    CancelText = TextSource.GetText("raiservice_no")
                };

                DialogService.ShowSimpleDialog(options, RemoveItem, ReAddItem, false);
            }
        }

        private void RemoveItem()
        {
            // If no entry matches, Find returns null and Remove(null) removes nothing.
            AddedRaiServiceCodeList.Remove(AddedRaiServiceCodeList.Find(x => x.RefRaiId == _item.Id));
        }

        /// <summary>
        /// Runs when the user declines to remove the item, so the checkbox is turned back on.
        /// </summary>
        private void ReAddItem()
        {
            // workaround to update list since the observable collection doesn't get updated and shown again
            foreach (var childrenItem in AddAdditionalServiceChildrenList)
                if (childrenItem.Item.Id == _item.Id)
                    childrenItem.Item.Selected = true;

            // The source list is rebuilt in the bound collection so the restored check mark
            // becomes visible.
            MyAddAdditionalServiceChildrenList.Clear();
            foreach (var wrapItem in AddAdditionalServiceChildrenList)
                MyAddAdditionalServiceChildrenList.Add(wrapItem);
        }

        /// <summary>
        /// Only 1, 10 and 11 open the unit dialog, and only 2 and 20 open the RAI timespan dialog.
        /// Every other value, including unknown ones, opens the planned timespan dialog.
        /// </summary>
        public virtual void AddRaiService()
        {
            switch (SelectedService.TimePickerType)
            {
                case 0:
                    OpenTimespanDialog();
                    break;
                case 1:
                case 10:
                case 11:
                    OpenUnitDialog(SelectedService);
                    break;
                case 2:
                case 20:
                    OpenRaiTimespanDialog();
                    break;
                case 22:
                    OpenTimespanDialog();
                    break;
                case 3:
                case 30:
                case 33:
                    OpenTimespanDialog();
                    break;
                default:
                    OpenTimespanDialog();
                    break;
            }
        }

        public void OpenRaiTimespanDialog()
        {
            DialogOptions options;

            if (ShouldTimeDateSetToNow)
            {
                var chosenDate = ProvideDataServiceInstance.ChoosenDate;
                var now        = DateTime.Now;
                var lastService = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay();
                // With no finished service yet, the start falls back to the current clock time on
                // the chosen day.
                var lastEnd = lastService.Done
                                  ? lastService.EndTime
                                  : new DateTime(chosenDate.Year, chosenDate.Month, chosenDate.Day, now.Hour, now.Minute, 0);

                // The end is the current clock time placed on the start's date.
                var toTime = new DateTime(lastEnd.Year, lastEnd.Month, lastEnd.Day, now.Hour, now.Minute, 0);
                // A start later than the current time is taken to be the previous day. For
                // example, a start of 22:30 at a clock time of 01:15 gives an end of 01:15 on the
                // next day.
                if (lastEnd > toTime)
                {
                    toTime = toTime.AddDays(1);
                }
                options = new DialogOptions
                {
                    Title = CurrentClient.FullnameWithComma,
                    Message = SelectedService.Name,
                    CommentText = SelectedService.Comment,
                    OkText = TextSource.GetText("dialog_ok"),
                    CancelText = TextSource.GetText("dialog_cancel"),
                    StartTime = lastEnd,
                    EndTime = toTime,
                    FailureText = TextSource.GetText("dialog_timespanfailure"),
                    TimePickerType = SelectedService.TimePickerType,
                    Billable = SelectedService.Billable,
                    MaterialUnit = SelectedService.MaterialUnit
                };
            }
            else
            {
                var from = SelectedService.StartTime;
                var to = SelectedService.EndTime;
                // Without gapless planning, the planned span is moved so it begins where the last
                // finished service ended, and its length stays the same. For example, a plan of
                // 09:00–09:45 after a service ending at 10:10 becomes 10:10–10:55.
                if (!SettingsService.GaplessPlanning)
                {
                    var latestService = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay();
                    if (latestService.Done)
                    {
                        var duration = to.Subtract(from);

                        from = latestService.EndTime;
                        to = from.Add(duration);

                        // A negative planned length would put the end before the start. Clamping
                        // makes the span zero length.
                        if (from > to)
                            from = to;
                    }
                }

                options = new DialogOptions
                {
                    Title = CurrentClient.FullnameWithComma,
                    Message = SelectedService.Name,
                    CommentText = SelectedService.Comment,
                    OkText = TextSource.GetText("dialog_ok"),
                    CancelText = TextSource.GetText("dialog_cancel"),
                    StartTime = from,
                    EndTime = to,
                    FailureText = TextSource.GetText("dialog_timespanfailure"),
                    TimePickerType = SelectedService.TimePickerType,
                    Billable = SelectedService.Billable,
                    MaterialUnit = SelectedService.MaterialUnit
                };
            }

            DialogService.ShowServiceTimespanDialog(options, TimespanDialogResultAction, ShouldTimeDateSetToNow);
        }

        /// <summary>
        /// Prepares the same dialog options as OpenRaiTimespanDialog but shows the planned-service
        /// variant of the dialog.
        /// </summary>
        private void OpenTimespanDialog()
        {
            DialogOptions options;

            if (ShouldTimeDateSetToNow)
            {
                var chosenDate = ProvideDataServiceInstance.ChoosenDate;
                var now        = DateTime.Now;
                var lastService = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay();
                var lastEnd = lastService.Done
                                  ? lastService.EndTime
                                  : new DateTime(chosenDate.Year, chosenDate.Month, chosenDate.Day, now.Hour, now.Minute, 0);

                var toTime = new DateTime(lastEnd.Year, lastEnd.Month, lastEnd.Day, now.Hour, now.Minute, 0);
                if (lastEnd > toTime)
                {
                    toTime = toTime.AddDays(1);
                }
                options = new DialogOptions
                {
                    Title = CurrentClient.FullnameWithComma,
                    Message = SelectedService.Name,
                    CommentText = SelectedService.Comment,
                    OkText = TextSource.GetText("dialog_ok"),
                    CancelText = TextSource.GetText("dialog_cancel"),
                    StartTime = lastEnd,
                    EndTime = toTime,
                    FailureText = TextSource.GetText("dialog_timespanfailure"),
                    TimePickerType = SelectedService.TimePickerType,
                    Billable = SelectedService.Billable,
                    MaterialUnit = SelectedService.MaterialUnit
                };
            }
            else
            {
                var from = SelectedService.StartTime;
                var to = SelectedService.EndTime;
                if (!SettingsService.GaplessPlanning)
                {
                    var latestService = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay();
                    if (latestService.Done)
                    {
                        var duration = to.Subtract(from);

                        from = latestService.EndTime;
                        to = from.Add(duration);

                        if (from > to)
                            from = to;
                    }
                }

                options = new DialogOptions
                {
                    Title = CurrentClient.FullnameWithComma,
                    Message = SelectedService.Name,
                    CommentText = SelectedService.Comment,
                    OkText = TextSource.GetText("dialog_ok"),
                    CancelText = TextSource.GetText("dialog_cancel"),
                    StartTime = from,
                    EndTime = to,
                    FailureText = TextSource.GetText("dialog_timespanfailure"),
                    TimePickerType = SelectedService.TimePickerType,
                    Billable = SelectedService.Billable,
                    MaterialUnit = SelectedService.MaterialUnit
                };
            }

            DialogService.ShowPlannedServiceTimespanDialog(options, TimespanDialogResultAction, ShouldTimeDateSetToNow);
        }

        private void TimespanDialogResultAction(List<object> result)
        {
            // An empty result means the dialog was cancelled.
            if (result.Count <= 0)
            {
                CancelAddService();
            }
            else
            {
                // Expected layout: [0] start, [1] end, [2] comment, [3] shown duration text, [4]
                // whether the time was edited.
                var from = (DateTime)result[0];
                var to = (DateTime)result[1];
                var comment = (string)result[2];

                SelectedService.LoggingShownDuration = (string)result[3];
                // The hh format drops whole days. A span of 25 hours is shown as "01:00".
                SelectedService.LoggingCalculatedDuration = to.Subtract(from).ToString(@"hh\:mm");

                var timeChanged = (bool)result[4];

                AddService(from, to, comment, timeChanged);
            }
        }

        private void OpenUnitDialog(Service item)
        {
            var chosenDate = ProvideDataServiceInstance.ChoosenDate;
            var now = DateTime.Now;
            // The current clock time is moved onto the chosen date, so a unit entry can be made
            // for a past or future day.
            var fromTime = new DateTime(chosenDate.Year, chosenDate.Month, chosenDate.Day,
                                        now.Hour, now.Minute, now.Second);
            // The end of the last service is used as the earliest time, capped so it is never
            // later than now on the chosen day.
            var toTime = ProvideDataServiceInstance.GetLastDoneAndNewServiceOfTheDay().EndTime; // last service end time
            if (toTime > fromTime)
            {
                toTime = fromTime;
            }

            var options = new DialogOptions
            {
                Title = CurrentClient.FullnameWithComma,
                Message = item.Name,
                CommentText = SelectedService.Comment,
                OkText = TextSource.GetText("dialog_ok"),
                CancelText = TextSource.GetText("dialog_cancel"),
                StartTime = toTime,
                EndTime = fromTime,
                FailureText = TextSource.GetText("dialog_countfailure"),
                TimePickerType = SelectedService.TimePickerType,
                Billable = SelectedService.Billable,
                Price = item.Price
            };

            DialogService.ShowServiceUnitDialog(options, UnitDialogResultAction);
        }

        private void UnitDialogResultAction(List<object> result)
        {
            if (result.Count <= 0)
            {
                CancelAddService();
            }
            else
            {
                // Expected layout: [0] time, [1] count as entered text, [2] comment, [3] whether
                // the time was edited.
                var from = (DateTime)result[0];
                var count = (string)result[1];
                var comment = (string)result[2];

                // The picker value is marked as local time so later conversions do not treat it as
                // UTC.
                from = DateTime.SpecifyKind(from, DateTimeKind.Local);

                var timeChanged = (bool)result[3];

                // A unit service is a single point in time, so start and end are the same.
                var to = from;

                AddUnitService(from, to, comment, timeChanged, count);
            }
        }

        protected abstract void AddService(DateTime start, DateTime end, string comment, bool timeChanged);

        protected abstract void AddUnitService(DateTime start, DateTime end, string comment, bool timeChanged, string count);

        protected abstract void CancelAddService();
    }
}
