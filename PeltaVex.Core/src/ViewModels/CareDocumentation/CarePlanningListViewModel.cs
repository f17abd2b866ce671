/*
 * Shows the current patient's care planning entries in two groups, unread first and read second,
 * and reloads them from the data provider each time the page appears. UpdateList fetches the
 * entries, fills each ServiceDescription from the service code provider, flags daily entries and
 * rebuilds the grouping. It also refreshes CanAddItems, which decides whether a long tap opens the
 * menu. From that menu the user can stop an entry, or copy it, stop the original and open the copy
 * for editing. Stopping goes through StopItem, which saves and uploads the entry but leaves
 * reloading the list to its callers.
 */
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

public partial class CarePlanningListViewModel : BaseDocumentationViewModel
{
    private readonly ICarePlanningDataProviderService _carePlanningDataProviderService;
    private readonly IRaiServiceCodeDataProviderService _raiServiceCodeDataProviderService;
    private IEnumerable<IGrouping<string, CarePlanning>> _groupedCarePlanningList;
    private List<CarePlanning> _carePlanningList;
    private CarePlanning _selectedCarePlanning;

    public IEnumerable<IGrouping<string, CarePlanning>> GroupedCarePlanningList
    {
        get => _groupedCarePlanningList;
        set => SetProperty(ref _groupedCarePlanningList, value);
    }

    public List<CarePlanning> CarePlanningList
    {
        get => _carePlanningList;
        set => SetProperty(ref _carePlanningList, value);
    }

    /// <summary>
    /// The page's selection; it is cleared when the list is loaded again, so the same entry can be
    /// opened once more.
    /// </summary>
    public CarePlanning SelectedCarePlanning
    {
        get => _selectedCarePlanning;
        set => SetProperty(ref _selectedCarePlanning, value);
    }

    public CarePlanningListViewModel(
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

    /// <summary>
    /// The list is loaded each time the page appears, so an entry added, changed or stopped on the
    /// care planning page shows when the user comes back.
    /// </summary>
    public override async Task ViewAppearing()
    {
        await base.ViewAppearing();
        await UpdateList();
    }

    /// <summary>
    /// Opens one entry in the care planning page's details mode.
    /// </summary>
    [RelayCommand]
    private Task ShowCarePlanningDetails(CarePlanning item) =>
        NavigationService.NavigateToAsync<CarePlanningViewModel, EditCarePlanningParameter>(new EditCarePlanningParameter(CareDocumentsViewMode.Details, item));

    /// <summary>
    /// Marks each unread entry read and saves it, one awaited update at a time, between showing the
    /// saving popup and hiding it. CarePlanningList must already have been loaded by UpdateList,
    /// and entries that are already read are not saved again.
    /// </summary>
    public async Task UpdateAllValuesAsRead()
    {
        await ShowDataSavingPopup();
        foreach (var item in CarePlanningList.Where(item => !item.EntryHasBeenRead))
        {
            item.EntryHasBeenRead = true;
            await DataManager.UpdateCarePlanning(item);
        }

        await HideCurrentPopup();
    }
    private async Task UpdateList()
    {
        SelectedCarePlanning = null;
        CarePlanningList = await _carePlanningDataProviderService.CarePlanningListByClientId(CurrentPatientId);
        CanAddItems = await _carePlanningDataProviderService.CanEditCarePlanning();
        foreach (var carePlanning in CarePlanningList)
        {
            // Lookups run one entry at a time. A null ServicePlanning is looked up as an empty
            // string, and when the lookup returns null the description becomes null.
            carePlanning.ServiceDescription = (await _raiServiceCodeDataProviderService.GetServiceDescriptionById(carePlanning.ServicePlanning ?? string.Empty))?.Designation;
        }

        // An entry is flagged daily when its MissionPlan contains "g7" or "t7", matched as a
        // case-sensitive substring. The flag is only ever set here, so other entries keep the
        // value they were loaded with.
        foreach (var carePlanningItem in CarePlanningList.Where(carePlanning => !string.IsNullOrWhiteSpace(carePlanning.MissionPlan) && (carePlanning.MissionPlan!.Contains("g7") || carePlanning.MissionPlan!.Contains("t7"))))
        {
            carePlanningItem.IsDaily = true;
        }

        // Union compares the two groupings by reference, so both are kept, and a group with no
        // entries does not appear at all. For example, three entries with one unread give a
        // new-items group of one entry followed by an old-items group of two.
        GroupedCarePlanningList = CarePlanningList
            .Where(item => !item.EntryHasBeenRead)
            .GroupBy(item => AppResources.careplanning_newitems)
            .Union(CarePlanningList
                .Where(item => item.EntryHasBeenRead)
                .GroupBy(item => AppResources.careplanning_olditems))
            .ToList();
    }

    [RelayCommand]
    private async Task OpenAddCarePlanningView()
    {
        await NavigationService.NavigateToAsync<CarePlanningViewModel, EditCarePlanningParameter>(new EditCarePlanningParameter(CareDocumentsViewMode.Add, null));
    }

    /// <summary>
    /// Long tap is answered only when the user may add items (CanAddItems, refreshed in
    /// UpdateList).
    /// </summary>
    protected override async Task OnItemLongTap(object tapped)
    {
        if (!CanAddItems || tapped is not CarePlanning item)
        {
            return;
        }

        string[] buttonsArray = { AppResources.medication_copyentry, AppResources.medication_stopentry };

        // The chosen label is mapped back to its index in buttonsArray. Cancel, or any label not
        // in the array, gives -1, which matches no case, so nothing happens; the copy label gives
        // 0 and runs CopyAndStopCarePlanning.
        switch (Array.IndexOf(buttonsArray, await DialogService.DisplayActionSheet(string.Empty, AppResources.dialog_cancel, null, buttonsArray)))
        {
            case 0:
                await CopyAndStopCarePlanning(item);
                break;
            case 1:
                await StopCarePlanning(item);
                break;
        }
    }

    /// <summary>
    /// The stored entry is fetched by Id before the user is asked, so no dialog appears if it no
    /// longer exists. The list is reloaded afterwards because StopItem does not reload it.
    /// </summary>
    private async Task StopCarePlanning(CarePlanning item)
    {
        var itemToStop = await _carePlanningDataProviderService.CarePlanningByCarePlanningId(item.Id);
        if (itemToStop != null && await DialogService.DisplayConfirm(string.Empty, AppResources.careplanning_stopitem, AppResources.dialog_yes, AppResources.dialog_no))
        {
            await StopItem(itemToStop);
            await UpdateList();
        }
    }

    /// <summary>
    /// Unlike StopCarePlanning, this asks first and fetches afterwards. The copy is made before
    /// IsStopped is set on the fetched entry. The list is not reloaded here, because ViewAppearing
    /// reloads it when the user returns from the edit page.
    /// </summary>
    private async Task CopyAndStopCarePlanning(CarePlanning item)
    {
        if (await DialogService.DisplayConfirm(string.Empty, AppResources.careplanning_stopitem, AppResources.dialog_yes, AppResources.dialog_no))
        {
            var itemToStop = await _carePlanningDataProviderService.CarePlanningByCarePlanningId(item.Id);
            if (itemToStop != null)
            {
                var copiedItem = await _carePlanningDataProviderService.CopyCarePlanning(itemToStop);
                await StopItem(itemToStop);

                // The copy opens in edit mode, so the user can adjust it as a new entry.
                await NavigationService.NavigateToAsync<CarePlanningViewModel, EditCarePlanningParameter>(
                    new EditCarePlanningParameter(CareDocumentsViewMode.Edit, copiedItem));
            }
        }
    }
    /// <summary>
    /// Stopping sets IsStopped and saves and uploads the entry, but it does not refresh this list itself.
    /// </summary>
    private async Task StopItem(CarePlanning item)
    {
        if (item != null)
        {
            item.IsStopped = true;
            try
            {
                // An empty action is passed as the callback, so this method adds no follow-up of
                // its own. An UnauthorizedException goes to HandleUnauthorizedException, and any
                // other exception reaches the caller.
                await HandleSyncResult(await DataManager.UpdateCarePlanningAsync(item), () => { });
            }
            catch (UnauthorizedException)
            {
                await HandleUnauthorizedException();
            }
        }
    }
}
