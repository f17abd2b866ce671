/*
 * Loads one client's vital value entries, fills in each entry's bowel movement designation and
 * staff initials through two further lookups, and exposes the result as a bound collection.
 * Initialization enables adding, subscribes to a change message so edits on other screens trigger
 * a reload, and then loads the list once. Two commands open the same vital values screen: one in
 * add mode, and one in details mode with the selected entry's id. Both commands pass the
 * CurrentPatientId from the base view model.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

/// <summary>
/// View model for one client's vital values list, newest first.
/// </summary>
public partial class VitalValuesListViewModel : BaseDocumentationViewModel
{
    private readonly IVitalValuesDataProviderService _vitalValuesDataProviderService;
    private readonly IStaffDataProviderService _staffDataProviderService;
    private readonly ISpinnerDataProviderService _spinnerDataProviderService;

    /// <summary>
    /// The toolkit generates the bindable VitalValuesList property from this field, and UpdateList
    /// replaces it through that property.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<VitalValues> _vitalValuesList = [];

    public VitalValuesListViewModel(
        IVitalValuesDataProviderService vitalValuesDataProviderService,
        IStaffDataProviderService staffDataProviderService,
        ISpinnerDataProviderService spinnerDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _vitalValuesDataProviderService = vitalValuesDataProviderService;
        _staffDataProviderService = staffDataProviderService;
        _spinnerDataProviderService = spinnerDataProviderService;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        CanAddItems = true;

        // Any VitalvalueslistChangedMessage reloads the list so it reflects edits made on
        // other screens.
        TallevioMessagingService.Register<VitalvalueslistChangedMessage>(this, async message =>
        {
            await UpdateList();
        });

        // The handler is registered before this first load, so a change message that arrives while
        // loading also starts a reload.
        await UpdateList();
    }

    /// <summary>
    /// Reloads from the data service and replaces VitalValuesList, so earlier item instances
    /// and their display texts are discarded each time.
    /// </summary>
    private async Task UpdateList()
    {
        var vitalValuesList = await _vitalValuesDataProviderService.GetVitalvalueListByClientId(CurrentPatientId);

        // Each entry needs two awaited lookups, run one after another, so 10 entries make 20 calls
        // before the list is published.
        foreach (var vitalvalue in vitalValuesList)
        {
            // The lookup result is read without a null check, so every BowelMovement id must
            // resolve to a record.
            vitalvalue.BowelMovementDesignation = (await _spinnerDataProviderService.GetBowelmovementVitalvalueById(vitalvalue.BowelMovement)).Designation;

            // Initials are looked up per item by staff id, one call per entry.
            vitalvalue.Initials = await _staffDataProviderService.GetInitialsByStaffId(vitalvalue.StaffId);
        }

        // Items are filled in before they are wrapped, so the view never shows entries with empty
        // display texts.
        VitalValuesList = new ObservableCollection<VitalValues>(vitalValuesList);
    }

    /// <summary>
    /// Add mode passes only the patient id, with no entry id.
    /// </summary>
    [RelayCommand]
    private Task OpenAddVitalValuesView() =>
        NavigationService.NavigateToAsync<VitalValuesViewModel, VitalValuesParameter>(new VitalValuesParameter
            { PatientId = CurrentPatientId, Mode = CareDocumentsViewMode.Add });

    /// <summary>
    /// The item's Id is passed as VirtalValuesId, so the item must not be null.
    /// </summary>
    [RelayCommand]
    private Task ShowVitalValuesDetailsView(VitalValues item) =>
        NavigationService.NavigateToAsync<VitalValuesViewModel, VitalValuesParameter>(new VitalValuesParameter
            { PatientId = CurrentPatientId, VirtalValuesId = item.Id, Mode = CareDocumentsViewMode.Details });
}
