/*
 * Lists the additional services for the page's client and records the one the user taps. A change
 * of category or search text reloads the list from the service data provider, passing the
 * category's key, the text and true for the last argument. A service with children opens the child
 * page with its KkPos and the client's id. Any other service opens the timespan popup; a confirmed
 * result is stored for the client, announced by message, and the page is closed.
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
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The additional (billable) services that can be recorded for a client, opened with the client's
/// PatientViewModelParameter: the same category and search filters as the admin services. A
/// service with RAI codes goes on to the page of its codes; any other is recorded through the
/// service timespan popup.
/// </summary>
public partial class AddAdditionalServicesViewModel : BaseDocumentationViewModel
{
    private readonly IServiceDataProviderService _serviceDataProvider;
    private readonly ISettingsService _settingsService;

    [ObservableProperty]
    private string _date;

    [ObservableProperty]
    private List<AddServiceCategoryFilter> _categoryItems;

    [ObservableProperty]
    private int _selectedCategoryIndex;

    [ObservableProperty]
    private AddServiceCategoryFilter _selectedCategoryItem;

    [ObservableProperty]
    private string _filter = "";

    [ObservableProperty]
    private List<Service> _additionalServiceList;

    [ObservableProperty]
    private Service _selectedService;

    public AddAdditionalServicesViewModel(
        IServiceDataProviderService serviceDataProvider,
        ISettingsService settingsService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _serviceDataProvider = serviceDataProvider;
        _settingsService = settingsService;
    }

    /// <summary>
    /// Runs the base first so that CurrentPatientId and CurrentClient are set before any service is
    /// recorded.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        Date = (await _settingsService.GetChoosenDate()).ToString("dd.MM.yyyy");
        CategoryItems =
        [
            new AddServiceCategoryFilter(AppResources.addadditionalservices_cat1) { Key = 0 },
            new AddServiceCategoryFilter(AppResources.addadditionalservices_cat2) { Key = 1 },
            new AddServiceCategoryFilter(AppResources.addadditionalservices_cat3) { Key = 2 },
        ];
        // Assigning the first category raises OnSelectedCategoryItemChanged, which loads the first
        // list, so no separate load is needed.
        SelectedCategoryItem = CategoryItems[0];
    }

    /// <summary>
    /// Neither handler awaits the reload, so the setter returns before the list arrives.
    /// </summary>
    partial void OnSelectedCategoryItemChanged(AddServiceCategoryFilter value) => _ = ApplyFilter();

    partial void OnFilterChanged(string value) => _ = ApplyFilter();

    /// <summary>
    /// The client's services are those of the staff member's function (ServiceStaffMapping).
    /// </summary>
    private async Task ApplyFilter()
    {
        // The category is null until InitializeAsync sets it, so a search change made before then
        // loads nothing.
        if (SelectedCategoryItem != null)
            AdditionalServiceList = await _serviceDataProvider.GetAdditionalServiceList(SelectedCategoryItem.Key, Filter, true);
    }

    [RelayCommand]
    private async Task ServiceSelected(Service item)
    {
        // A cleared selection also raises the command.
        if (item == null)
            return;

        // Clearing the selection lets the same row be tapped again; the clear comes back as a null
        // item and returns above.
        SelectedService = null;
        if (item.HasChildren)
        {
            await NavigationService.NavigateToAsync<AddAdditionalServicesChildrenViewModel, EditAdditionalServicesViewModelParam>(
                new EditAdditionalServicesViewModelParam { KkPos = item.KkPos, ClientId = CurrentPatientId });
            return;
        }

        var choosenDate = await _settingsService.GetChoosenDate();
        var now = DateTime.Now;
        var lastService = await _serviceDataProvider.GetLastDoneAndNewServiceOfTheDay();
        // From the end of the last finished service (or now) to now, as the children's dialog.
        var from = lastService.Done ? lastService.EndTime : new DateTime(choosenDate.Year, choosenDate.Month, choosenDate.Day, now.Hour, now.Minute, 0);
        // Example: a last finished service ending 22:30 and now 00:15 give from 22:30 and to 00:15
        // of the same day, which is earlier, so to moves to the next day. With no finished
        // service, from and to are both now, a span of zero.
        var to = new DateTime(from.Year, from.Month, from.Day, now.Hour, now.Minute, 0);
        if (from > to)
            to = to.AddDays(1);

        var result = await DialogService.ShowServiceTimespanDialog(new ServiceTimespanPopupOptions
        {
            Title = CurrentClient?.FullnameWithComma,
            ServiceName = item.Name,
            CommentText = "",
            Date = from.Date,
            StartTime = from,
            EndTime = to,
            MaterialUnit = item.MaterialUnit,
        });
        if (!result.IsSuccess)
            return;

        item.LoggingShownDuration = result.Duration;
        // Computed from the popup's times, e.g. 08:00 to 09:30 gives "01:30"; the shown duration
        // is kept as the popup returned it.
        item.LoggingCalculatedDuration = result.EndTime.Subtract(result.StartTime).ToString(@"hh\:mm");
        // The popup reports whether the user changed the times it suggested.
        var serviceType = result.IsTimeChanged ? TallevioConstants.ServiceType.AdditionalChangedTime : TallevioConstants.ServiceType.AdditionalNormalTime;
        await DataManager.AddNewService(item, CurrentPatientId, result.StartTime.Date, result.StartTime, result.EndTime, "", result.Comment, true, true, null, serviceType);
        // Sent only after the service is stored, so listeners reload a list that includes it.
        TallevioMessagingService.Send(new AdditionalServicelistChangedMessage(this));

        // A cancelled popup returns above and leaves the page open.
        await Close();
    }
}
