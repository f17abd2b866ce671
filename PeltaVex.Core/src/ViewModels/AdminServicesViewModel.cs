/*
 * Lists the services a staff member records under patient id 0 and stores the one the user taps.
 * The list is reloaded from the service data provider whenever the category or search text
 * changes, with the function filter on only when the page was opened with the boolean true. A
 * tapped service is remembered in _currentService and, by its TimePickerType, opens the unit popup
 * or the timespan popup in one of three modes. A confirmed popup is stored, an
 * OperationalPlanChangedMessage is sent and the page is left; a cancelled one changes nothing,
 * except the chosen date in start-of-worktime mode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels;

    public partial class AdminServicesViewModel : BaseNavigationViewModel
    {
        private readonly IDataManagerService _dataManagerService;
        private readonly IServiceDataProviderService _serviceDataProvider;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// The service the open popup is for; it is set in ServiceSelected before any popup opens
        /// and read by both result handlers, which receive only the popup's result.
        /// </summary>
        private Service _currentService;
        private string _date;
        private List<AddServiceCategoryFilter> _categoryItems;
        private AddServiceCategoryFilter _selectedCategoryItem;
        private List<Service> _adminServiceList;
        private string _filter = "";
        /// <summary>
        /// True only when the navigation parameter is the boolean true; any other parameter, null
        /// included, gives false. Every reload passes it to the provider.
        /// </summary>
        private bool _filterByFunction;

        [ObservableProperty]
        private int _selectedCategoryIndex;

        [ObservableProperty]
        private Service _selectedService;

        public AdminServicesViewModel(IDataManagerService dataManagerService, IServiceDataProviderService serviceDataProvider,
            ISettingsService settingsService, ITallevioDialogService dialogService, ITallevioNavigationService navigationService) : base(dialogService, navigationService)
        {
            _dataManagerService = dataManagerService;
            _serviceDataProvider = serviceDataProvider;
            _settingsService = settingsService;
        }

        protected override async Task InitializeParamAsync(object navigationData)
        {
            await base.InitializeParamAsync(navigationData);

            _filterByFunction = navigationData is true;
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            Date = (await _settingsService.GetChoosenDate()).ToString("dd.MM.yyyy");
 
            // The keys are those of the provider's category condition: 0 all, 1 the services
            // counted in units, 2 the others.
            var defaultfilter = new AddServiceCategoryFilter(AppResources.addadditionalservices_cat1) { Key = 0 };

            // Assigned to the field, not the property, so the setter does not start a reload; the
            // awaited call below loads the list once.
            _selectedCategoryItem = defaultfilter;
            CategoryItems = new List<AddServiceCategoryFilter>
            {
                defaultfilter,
                new AddServiceCategoryFilter(AppResources.addadditionalservices_cat2) { Key = 1 },
                new AddServiceCategoryFilter(AppResources.addadditionalservices_cat3) { Key = 2 },
            };

            await DoApplyFilter();
        }

        #region Properties
        public string Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        public List<AddServiceCategoryFilter> CategoryItems
        {
            get => _categoryItems;
            set => SetProperty(ref _categoryItems, value);
        }

        public AddServiceCategoryFilter SelectedCategoryItem
        {
            get => _selectedCategoryItem;
            set
            {
                // A null selection is ignored and the last category is kept; SetProperty returns
                // false for the same item, so only a real change reloads.
                if (value != null && SetProperty(ref _selectedCategoryItem, value))
                {
                    _ = DoApplyFilter();
                }    
            }
        }

        public string Filter
        {
            get => _filter;
            set
            {
                // Every change of the text starts an unawaited reload.
                if (SetProperty(ref _filter, value))
                {
                    _ = DoApplyFilter();
                }
            }
        }

        public List<Service> AdminServiceList
        {
            get => _adminServiceList;
            set => SetProperty(ref _adminServiceList, value);
        }
        #endregion

        #region Methods

        private async Task DoApplyFilter()
        {
            // SelectedCategoryItem is not null after InitializeAsync, since its setter refuses
            // null.
            AdminServiceList = await _serviceDataProvider.GetAdminServiceList(SelectedCategoryItem.Key, Filter, _filterByFunction);
        }

        #endregion

        #region Commands

        [RelayCommand]
        private async Task ServiceSelected(Service item)
        {
            // The page's parameter binding looks for a CollectionView above the list and finds
            // none, so the item is the selection itself; a cleared selection also raises the
            // command.
            item ??= SelectedService;
            if (item == null)
                return;

            // The entry of the current list with the tapped item's Id is kept, and the popups'
            // results are stored for it.
            _currentService = AdminServiceList.Find(x => x.Id == item.Id);

            // 0 and any unlisted value open the normal timespan; 1, 10 and 11 open the unit popup;
            // 2, 20 and 22 open start of worktime; 3, 30 and 33 open end of worktime.
            switch (item.TimePickerType)
            {
                case 0: await OpenTimespanDialog(item, TimespanDialogType.Normal); break;
                case 1: await OpenUnitDialog(item); break;
                case 2: await OpenTimespanDialog(item, TimespanDialogType.StartOfWorktime); break;
                case 3: await OpenTimespanDialog(item, TimespanDialogType.EndOfWorktime); break;
                case 10: await OpenUnitDialog(item); break;
                case 11: await OpenUnitDialog(item); break;
                case 20: await OpenTimespanDialog(item, TimespanDialogType.StartOfWorktime); break;
                case 22: await OpenTimespanDialog(item, TimespanDialogType.StartOfWorktime); break;
                case 30: await OpenTimespanDialog(item, TimespanDialogType.EndOfWorktime); break;
                case 33: await OpenTimespanDialog(item, TimespanDialogType.EndOfWorktime); break;
                default: await OpenTimespanDialog(item, TimespanDialogType.Normal); break;
            }

            // Cleared only after the popup and its result are handled; the clear raises the
            // command again with null, which returns above.
            SelectedService = null;
        }

        private async Task OpenTimespanDialog(Service item, TimespanDialogType timespanDialogType)
        {
            var choosenDateTime = await _settingsService.GetChoosenDate();
            var nowTime = DateTime.Now;

            DateTime fromTime;
            var lastActualDateTime = await _serviceDataProvider.GetLastDoneAndNewServiceOfTheDay();
            // Without a finished service of the day, from is the chosen date at the current hour
            // and minute; otherwise it is the end of that service.
            if (!lastActualDateTime.Done)
            {
                fromTime = new DateTime(choosenDateTime.Year, choosenDateTime.Month, choosenDateTime.Day, nowTime.Hour, nowTime.Minute, 0);
            }
            else
            {
                fromTime = lastActualDateTime.EndTime;
            }

            var toTime = new DateTime(fromTime.Year, fromTime.Month, fromTime.Day, nowTime.Hour, nowTime.Minute, 0);
            if (timespanDialogType == TimespanDialogType.EndOfWorktime)
            {
                // End of worktime offers a span of zero at from.
                toTime = fromTime;
            }
            else if (timespanDialogType == TimespanDialogType.StartOfWorktime)
            {
                // Start of worktime uses the current moment, seconds included, for both times.
                fromTime = nowTime;
                toTime = nowTime;

                // Stored before the popup opens, so the chosen date becomes today even if the
                // popup is cancelled.
                await _settingsService.SetChoosenDate(fromTime.Date);
            }
            else
            {
                if (fromTime > toTime)
                {
                    // Example: from 22:30 and now 00:15 give to 00:15 of from's day, which is
                    // earlier than from, so to moves to the next day, giving 22:30 to 00:15.
                    toTime = toTime.AddDays(1);
                }
            }

            var options = new ServiceTimespanPopupOptions
            {
                Title = AppResources.adminserviceslist_title,
                ServiceName = item.Name,
                CommentText = "",
                Date = fromTime.Date,
                StartTime = fromTime,
                EndTime = toTime,
                MaterialUnit = item.MaterialUnit,
            };

            await TimespanDialogResultAction(await DialogService.ShowServiceTimespanDialog(options));
        }

        /// <summary>
        /// The result holds start, end, comment and shown duration; IsSuccess is false when the
        /// dialog was cancelled.
        /// </summary>
        private async Task TimespanDialogResultAction(ServiceTimespanPopupResult result)
        {
            if (!result.IsSuccess)
            {
                return;
            }

            var startTime = result.StartTime;
            var endTime = result.EndTime;
            var comment = result.Comment;

            // SpecifyKind only marks the times as local; 08:00 stays 08:00 and no conversion is
            // made.
            startTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local);
            endTime = DateTime.SpecifyKind(endTime, DateTimeKind.Local);

            _currentService.LoggingShownDuration = result.Duration;
            // End minus start as hours and minutes, e.g. 08:00 to 09:30 gives "01:30".
            _currentService.LoggingCalculatedDuration = endTime.Subtract(startTime).ToString("hh\\:mm");

            // The popup has no show-in-report flag; a service that is not planned is stored as an
            // additional service, changed time when its times were changed.
            var serviceType = result.IsTimeChanged ? TallevioConstants.ServiceType.AdditionalChangedTime : TallevioConstants.ServiceType.AdditionalNormalTime;
            // Patient id 0, where AddAdditionalServicesViewModel passes the client's id, with the
            // popup's times as start and end.
            await _dataManagerService.AddNewService(_currentService, 0, startTime.Date, startTime, endTime, "", comment, false, true, null, serviceType);
            TallevioMessagingService.Send(new OperationalPlanChangedMessage(this));

            // The page is left only after a confirmed popup has been stored.
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        private async Task OpenUnitDialog(Service item)
        {
            var choosenDateTime = await _settingsService.GetChoosenDate();
            var nowTime = DateTime.Now;
            // To is the chosen date at the current time, seconds included, marked local.
            var to = new DateTime(choosenDateTime.Year, choosenDateTime.Month, choosenDateTime.Day, nowTime.Hour, nowTime.Minute, nowTime.Second, DateTimeKind.Local);

            // Unlike the timespan path, the end of the last service is used whether or not it is
            // done; a later end is cut back to to, e.g. a last end of 18:00 and now 17:30 give
            // 17:30.
            var from = (await _serviceDataProvider.GetLastDoneAndNewServiceOfTheDay()).EndTime;
            if (from > to)
            {
                from = to;
            }

            // The unit popup gets only a start time and returns a time, the count and a comment.
            var options = new ServiceUnitPopupOptions
            {
                Title = AppResources.adminserviceslist_title,
                ServiceName = item.Name,
                CommentText = "",
                StartTime = from,
            };

            await UnitDialogResultAction(await DialogService.ShowServiceUnitDialog(options));
        }

        /// <summary>
        /// The result holds the time, the count text and the comment; IsSuccess is false when the
        /// dialog was cancelled.
        /// </summary>
        private async Task UnitDialogResultAction(ServiceUnitPopupResult result)
        {
            if (!result.IsSuccess)
            {
                return;
            }

            var startTime = result.StartTime;
            var number = result.Count;
            var comment = result.Comment;

            startTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local);

            var serviceType = result.IsTimeChanged ? TallevioConstants.ServiceType.AdditionalChangedTime : TallevioConstants.ServiceType.AdditionalNormalTime;
            // Start and end are the same moment, and the count text goes where the timespan path
            // passes an empty string.
            await _dataManagerService.AddNewService(_currentService, 0, startTime.Date, startTime, startTime, number, comment, false, true, null, serviceType);
            TallevioMessagingService.Send(new OperationalPlanChangedMessage(this));

            await NavigationService.RemoveLastFromBackStackAsync();
        }

        #endregion


    }
