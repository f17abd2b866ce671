/*
 * Lets staff tick the RAI codes of one additional service for a client and then record that
 * service with the ticked codes attached. Initialization reads the navigation parameter, then
 * loads the service by KkPos together with its child codes. Ticking a code adds an entry to
 * AddedRaiServiceCodeList; unticking asks for confirmation and then either removes the entry or
 * ticks the box again. The AddRaiService command picks a time-span or unit dialog from the
 * service's TimePickerType, and a confirmed dialog hands its values to AddService or
 * AddUnitService. Subclasses change loading, saving and cancelling through the virtual members and
 * ShouldTimeDateSetToNow.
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
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels;

    /// <summary>
    /// Staff pick the RAI codes (children) of an additional service for a client and record the
    /// service with them. EditOperationChildrenViewModel derives from it for the children of a
    /// planned service and decides what confirming or cancelling an entry does there.
    /// </summary>
    public partial class AddAdditionalServicesChildrenViewModel : BaseDocumentationViewModel
    {
        protected readonly ISettingsService SettingsService;
        protected readonly IServiceDataProviderService ServiceDataProvider;
        protected readonly IRaiServiceCodeDataProviderService RaiServiceCodeDataProvider;

        /// <summary>
        /// Holds the codes that AddService and AddUnitService pass to the data manager as the
        /// service's children. DoSelectItem keeps at most one entry per code id.
        /// </summary>
        protected List<AddedRaiServiceCode> AddedRaiServiceCodeList;
        /// <summary>
        /// Set by LoadServiceAsync. AddRaiService, the dialogs and DoSelectItem all read it, so
        /// they depend on initialization having run first.
        /// </summary>
        protected Service SelectedService;

        /// <summary>
        /// When true, the dialogs open with times from the last finished service or from now. When
        /// false, they open with the planned times of SelectedService. The value is also passed to
        /// the RAI time-span dialog as ShouldDateSetToNow.
        /// </summary>
        protected bool ShouldTimeDateSetToNow = true;

        /// <summary>
        /// The generated RaiServiceCodeList property raises a change notification when the whole
        /// collection is replaced, which LoadServiceAsync and ReAddItem both rely on.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<RaiServiceCode> _raiServiceCodeList = [];

        /// <summary>
        /// Remembers the item of the latest DoSelectItem call, so that RemoveItem and ReAddItem can
        /// act on it after the confirmation dialog has been awaited.
        /// </summary>
        private RaiServiceCode _item;

        public AddAdditionalServicesChildrenViewModel(ISettingsService settingsService,
                                                      IServiceDataProviderService serviceDataProvider,
                                                      IRaiServiceCodeDataProviderService raiServiceCodeDataProvider,
                                                      IDataManagerService dataManagerService,
                                                      IClientDataProviderService clientDataProviderService,
                                                      ITallevioDialogService dialogService,
                                                      ITallevioNavigationService navigationService) : base(
             dataManagerService, clientDataProviderService, dialogService, navigationService)
        {
            SettingsService = settingsService;
            ServiceDataProvider = serviceDataProvider;
            RaiServiceCodeDataProvider = raiServiceCodeDataProvider;

            AddedRaiServiceCodeList = new List<AddedRaiServiceCode>();
        }

        /// <summary>
        /// The service (KkPos) and the client (ClientId); the edit screen also names the planning.
        /// </summary>
        public EditAdditionalServicesViewModelParam Parameter { get; protected set; }

        protected override async Task InitializeParamAsync(object navigationData)
        {
            Parameter = navigationData as EditAdditionalServicesViewModelParam;
            await base.InitializeParamAsync(navigationData);
        }

        /// <summary>
        /// The client id is taken from the parameter; any other kind of navigation data falls back
        /// to the base lookup.
        /// </summary>
        protected override int? GetPatientId(object navigationData) =>
            navigationData is EditAdditionalServicesViewModelParam parameter ? parameter.ClientId : base.GetPatientId(navigationData);

        /// <summary>
        /// The service chosen on the additional services page and its codes.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadServiceAsync();
        }

        protected virtual async Task LoadServiceAsync()
        {
            SelectedService = await ServiceDataProvider.GetServiceByKkPos(Parameter.KkPos);
            // The codes are wrapped in a new collection, which replaces the bound list in one step
            // instead of being added to it item by item.
            RaiServiceCodeList = new ObservableCollection<RaiServiceCode>(await RaiServiceCodeDataProvider.GetAdditionalServiceChildrenListWithoutRaiFunction(Parameter.KkPos));
        }

        [RelayCommand]
        private async Task DoSelectItem(object parameter)
        {
            // A check box reports the state it is bound to before its parameter (the item) is
            // bound; that report carries the event's arguments and changes nothing.
            if (parameter is not RaiServiceCode item)
                return;

            _item = item;

            // Selected already holds the new state of the check box, so true means the code was
            // just ticked.
            if (item.Selected)
            {
                // The check box also reports the checks that the list itself shows (stored or
                // restored codes), which are already in the list.
                if (AddedRaiServiceCodeList.Any(x => x.RefRaiId == item.Id))
                    return;

                var addedCode = new AddedRaiServiceCode
                {
                    RefServiceId = SelectedService.Id,
                    RefRaiId = item.Id,
                    IsNew = true
                };

                AddedRaiServiceCodeList.Add(addedCode);
            }
            else
            {
                // Answering yes drops the code from the list. Answering no ticks the box again, so
                // that what is shown matches the list.
                if (await DialogService.DisplayConfirm(AppResources.raiservice_title, AppResources.raiservice_message,
                        AppResources.raiservice_yes, AppResources.raiservice_no))
                    RemoveItem();
                else
                    ReAddItem();
            }
        }

        private void RemoveItem()
        {
            // Find returns null when no entry has this id, and List.Remove(null) then finds
            // nothing and leaves the list unchanged.
            AddedRaiServiceCodeList.Remove(AddedRaiServiceCodeList.Find(x => x.RefRaiId == _item.Id));
        }

        private void ReAddItem()
        {
            // workaround to update list since the observable collection doesn't get updated and shown again
            foreach (var childrenItem in RaiServiceCodeList)
                if (childrenItem.Id == _item.Id)
                    childrenItem.Selected = true;

            // Replacing the collection raises the property change, so the view reads the list
            // again. The re-tick then comes back through DoSelectItem with Selected true and is
            // ignored there, because the code is still in the list.
            RaiServiceCodeList = new ObservableCollection<RaiServiceCode>(RaiServiceCodeList);
        }

        [RelayCommand]
        public virtual async Task AddRaiService()
        {
            // Values 1, 10 and 11 open the unit dialog, and 2 and 20 open the RAI time-span
            // dialog. Every other value, including 0, 22, 3, 30 and 33, opens the planned
            // time-span dialog.
            switch (SelectedService.TimePickerType)
            {
                case 0:
                    await OpenTimespanDialog();
                    break;
                case 1:
                case 10:
                case 11:
                    await OpenUnitDialog(SelectedService);
                    break;
                case 2:
                case 20:
                    await OpenRaiTimespanDialog();
                    break;
                case 22:
                    await OpenTimespanDialog();
                    break;
                case 3:
                case 30:
                case 33:
                    await OpenTimespanDialog();
                    break;
                default:
                    await OpenTimespanDialog();
                    break;
            }
        }

        /// <summary>
        /// The start and end the dialogs open with: from the last finished service (or now) up to
        /// now, or the planned times of SelectedService.
        /// </summary>
        private async Task<(DateTime From, DateTime To)> GetDialogTimes()
        {
            // For example, if the last service was done and ended at 22:30 and it is now 01:15,
            // the end becomes 01:15 on the same day. That is earlier than the start, so it moves
            // to the next day, giving 22:30 to 01:15. If the last service is not done, both ends
            // are now's time on the chosen day, which gives a span of zero.
            if (ShouldTimeDateSetToNow)
            {
                var chosenDate = await SettingsService.GetChoosenDate();
                var now        = DateTime.Now;
                var lastService = await ServiceDataProvider.GetLastDoneAndNewServiceOfTheDay();
                var lastEnd = lastService.Done
                                  ? lastService.EndTime
                                  : new DateTime(chosenDate.Year, chosenDate.Month, chosenDate.Day, now.Hour, now.Minute, 0);

                var toTime = new DateTime(lastEnd.Year, lastEnd.Month, lastEnd.Day, now.Hour, now.Minute, 0);
                if (lastEnd > toTime)
                {
                    toTime = toTime.AddDays(1);
                }
                return (lastEnd, toTime);
            }
            else
            {
                // The planned span is kept but moved to start where the last finished service
                // ended, unless the gapless setting is on. For example, planned 09:00–10:00 with
                // the last service ending at 09:40 gives 09:40–10:40.
                var from = SelectedService.StartTime;
                var to = SelectedService.EndTime;
                if (!await SettingsService.GetGapless())
                {
                    var latestService = await ServiceDataProvider.GetLastDoneAndNewServiceOfTheDay();
                    if (latestService.Done)
                    {
                        var duration = to.Subtract(from);

                        from = latestService.EndTime;
                        to = from.Add(duration);

                        // This only applies when the planned end is before the planned start; the
                        // start is then set equal to the end.
                        if (from > to)
                            from = to;
                    }
                }

                return (from, to);
            }
        }

        public async Task OpenRaiTimespanDialog()
        {
            var (from, to) = await GetDialogTimes();

            var options = new ServiceTimespanPopupOptions
            {
                Title = CurrentClient?.FullnameWithComma,
                ServiceName = SelectedService.Name,
                CommentText = SelectedService.Comment,
                Date = from.Date,
                StartTime = from,
                EndTime = to,
                MaterialUnit = SelectedService.MaterialUnit,
                ShouldDateSetToNow = ShouldTimeDateSetToNow
            };

            // Both time-span dialogs send their result through the same handler, so a cancel or a
            // save works the same way for each.
            await TimespanDialogResultAction(await DialogService.ShowServiceTimespanDialog(options));
        }

        private async Task OpenTimespanDialog()
        {
            var (from, to) = await GetDialogTimes();

            var options = new PlannedServiceTimespanPopupOptions
            {
                Title = CurrentClient?.FullnameWithComma,
                ServiceName = SelectedService.Name,
                CommentText = SelectedService.Comment,
                Date = from.Date,
                StartTime = from,
                EndTime = to,
                MaterialUnit = SelectedService.MaterialUnit
            };

            await TimespanDialogResultAction(await DialogService.ShowPlannedServiceTimespanDialog(options));
        }

        private async Task TimespanDialogResultAction(ServiceTimespanPopupResult result)
        {
            // IsSuccess false means the dialog was cancelled.
            if (!result.IsSuccess)
            {
                await CancelAddService();
            }
            else
            {
                // The result holds start, end, comment, the shown duration text and whether the
                // time was edited.
                var from = result.StartTime;
                var to = result.EndTime;
                var comment = result.Comment;

                SelectedService.LoggingShownDuration = result.Duration;
                // The "hh" format shows only the hours part of the span, from 0 to 23. A span of 1
                // h 30 min gives "01:30", and a span of 25 hours gives "01:00" because days are
                // not shown.
                SelectedService.LoggingCalculatedDuration = to.Subtract(from).ToString(@"hh\:mm");

                var timeChanged = result.IsTimeChanged;

                await AddService(from, to, comment, timeChanged);
            }
        }

        private async Task OpenUnitDialog(Service item)
        {
            var chosenDate = await SettingsService.GetChoosenDate();
            var now = DateTime.Now;
            // This is the chosen day combined with the current time of day, down to the second.
            var fromTime = new DateTime(chosenDate.Year, chosenDate.Month, chosenDate.Day,
                                        now.Hour, now.Minute, now.Second);
            var toTime = (await ServiceDataProvider.GetLastDoneAndNewServiceOfTheDay()).EndTime; // last service end time
            // The dialog opens at the earlier of the two times. With the chosen day at 14:05:30, a
            // last service that ended at 15:00 gives 14:05:30, and one that ended at 13:00 gives
            // 13:00.
            if (toTime > fromTime)
            {
                toTime = fromTime;
            }

            var options = new ServiceUnitPopupOptions
            {
                Title = CurrentClient?.FullnameWithComma,
                ServiceName = item.Name,
                CommentText = SelectedService.Comment,
                StartTime = toTime,
            };

            await UnitDialogResultAction(await DialogService.ShowServiceUnitDialog(options));
        }

        private async Task UnitDialogResultAction(ServiceUnitPopupResult result)
        {
            if (!result.IsSuccess)
            {
                await CancelAddService();
            }
            else
            {
                // The result holds the time, the count as entered text, the comment and whether
                // the time was edited.
                var from = result.StartTime;
                var count = result.Count;
                var comment = result.Comment;

                // SpecifyKind marks the time as local without changing its clock value.
                from = DateTime.SpecifyKind(from, DateTimeKind.Local);

                var timeChanged = result.IsTimeChanged;

                // A unit service has no length, so its end is set equal to its start.
                var to = from;

                await AddUnitService(from, to, comment, timeChanged, count);
            }
        }

        /// <summary>
        /// Records the additional service for the client, done, with the checked codes as its
        /// children, and goes back past the additional services page.
        /// </summary>
        protected virtual async Task AddService(DateTime start, DateTime end, string comment, bool timeChanged)
        {
            // The service type records whether the times in the dialog were edited.
            var serviceType = timeChanged ? TallevioConstants.ServiceType.AdditionalChangedTime : TallevioConstants.ServiceType.AdditionalNormalTime;
            await DataManager.AddNewService(SelectedService, CurrentPatientId, start.Date, start, end, "", comment, true, true, AddedRaiServiceCodeList, serviceType);
            // The message is sent before the pages are removed, so that listeners can update their
            // lists of additional services.
            TallevioMessagingService.Send(new AdditionalServicelistChangedMessage(this));

            await NavigationService.RemoveTwoLastFromBackStackAsync();
        }

        /// <summary>
        /// As AddService, with the count of a service counted in units.
        /// </summary>
        protected virtual async Task AddUnitService(DateTime start, DateTime end, string comment, bool timeChanged, string count)
        {
            var serviceType = timeChanged ? TallevioConstants.ServiceType.AdditionalChangedTime : TallevioConstants.ServiceType.AdditionalNormalTime;
            // The count is passed on as the text that was entered; the plain AddService passes an
            // empty string in its place.
            await DataManager.AddNewService(SelectedService, CurrentPatientId, start.Date, start, end, count, comment, true, true, AddedRaiServiceCodeList, serviceType);
            TallevioMessagingService.Send(new AdditionalServicelistChangedMessage(this));

            await NavigationService.RemoveTwoLastFromBackStackAsync();
        }

        /// <summary>
        /// A cancelled dialog leaves the page open with its checks.
        /// </summary>
        protected virtual Task CancelAddService() => Task.CompletedTask;
    }
