using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.Parameters;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Interfaces;
using Microsoft.Maui.ApplicationModel;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

/// <summary>
/// Lists the client's medications of the chosen day grouped into unread and read. Editing actions are offered
/// only when the data service allows medication editing.
/// </summary>
public partial class MedicationListViewModel : BaseDocumentationViewModel
{
    private readonly IMedicationDataProviderService _medicationDataProviderService;
    private IEnumerable<IGrouping<string, Medication>> _groupedMedicationWrapperList;
    private List<Medication> _medicationList;
    private bool _canEditMedication;

    public bool CanEditMedication
    {
        get => _canEditMedication;
        private set => SetProperty(ref _canEditMedication, value);
    }

    public IEnumerable<IGrouping<string, Medication>> GroupedMedicationWrapperList
    {
        get { return _groupedMedicationWrapperList; }
        set => SetProperty(ref _groupedMedicationWrapperList, value);
    }

    public List<Medication> MedicationList
    {
        get => _medicationList;
        set => SetProperty(ref _medicationList, value);
    }

    public MedicationListViewModel(
        IMedicationDataProviderService medicationDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _medicationDataProviderService = medicationDataProviderService;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        // The edit permission is read once when the screen initializes. Long tap and creation
        // check this cached value.
        CanEditMedication = await _medicationDataProviderService.CanEditMedication();
        CanAddItems = CanEditMedication;
    }

    /// <summary>
    /// The list is loaded each time the page appears, so an entry added or changed in the
    /// medication page shows when the user comes back.
    /// </summary>
    public override async Task ViewAppearing()
    {
        await base.ViewAppearing();
        await UpdateList();
    }

    private async Task UpdateList()
    {
        MedicationList = await _medicationDataProviderService.MedicationListByClientId(CurrentPatientId);

        // Constant keys give at most one group per read state. The Union places unread before
        // read, and empty groups are omitted.
        var newItems = MedicationList.Where(item => item.EntryHasBeenRead == false).GroupBy(item => AppResources.careplanning_newitems);
        var oldItems = MedicationList.Where(item => item.EntryHasBeenRead).GroupBy(item => AppResources.careplanning_olditems);
        GroupedMedicationWrapperList = newItems.Union(oldItems).ToList();
    }

    /// <summary>
    /// Marks all unread medications as read and saves each one, behind a load dialog, without
    /// rebuilding the grouped list.
    /// </summary>
    public async Task UpdateAllValuesAsRead()
    {
        await ShowDataSavingPopup();
        var unreadMedications = MedicationList.Where(item => item.EntryHasBeenRead == false);
        foreach (var medication in unreadMedications)
        {
            medication.EntryHasBeenRead = true;
            await DataManager.UpdateMedication(medication);
        }
        await HideCurrentPopup();
    }

    /// <summary>
    /// Long tap with editing allowed offers three options. The chosen text maps to edit, copy
    /// then stop, and stop, so the options array and the switch must name the same texts.
    /// </summary>
    protected override async Task OnItemLongTap(object item)
    {
        if (CanEditMedication)
        {
            var medication = item as Medication;
            if (medication != null)
            {
                var multipleOptions = new string[] { AppResources.medication_modify, AppResources.medication_copyentry, AppResources.medication_stopentry };
                var i = Array.IndexOf(multipleOptions, await DialogService.DisplayActionSheet(string.Empty, AppResources.dialog_cancel, null, multipleOptions));
                switch (i)
                {
                    case 0:
                        await OpenMedication(medication.Id, true);
                        break;
                    case 1:
                        await CopyAndStopMedication(medication, e => OpenMedication(e.Id, true));
                        break;
                    case 2:
                        await StopMedication(medication);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Stops an entry after a yes/no confirmation by setting today's stop date, the changed
    /// flag and the "DELETE" marker, and then saving and uploading it.
    /// </summary>
    private async Task StopMedication(Medication item)
    {
        if (await DialogService.DisplayConfirm(string.Empty, AppResources.medication_stopentry_dialog, AppResources.dialog_yes, AppResources.dialog_no))
        {
            item.StopDate = DateTime.Now;
            item.IsChanged = true;
            item.Ext1 = TallevioConstants.STOP_MEDICATION_LABEL;
            await Save(() => DataManager.UpdateMedicationAsync(item));
        }
    }

    /// <summary>
    /// After confirmation, copies the entry, stops the original and then passes the copy to
    /// onAccepted, which here opens the copy in the editor.
    /// </summary>
    private async Task CopyAndStopMedication(Medication item, Func<Medication, Task> onAccepted)
    {
        if (await DialogService.DisplayConfirm(string.Empty, AppResources.medication_stopentry_dialog, AppResources.dialog_yes, AppResources.dialog_no))
        {
            // The copy is taken before the original's stop fields are set, so it does not
            // inherit the stop date or the "DELETE" marker. The item itself is stored as the
            // new row (the insert gives it a new id, and it has no server row yet); the original
            // is read again by its id.
            var originalId = item.Id;
            item.ServerId = null;
            item.IsNew = true;
            item.IsChanged = false;
            var copy = await _medicationDataProviderService.SaveCopyOfMedication(item);
            //Stop current
            var original = await _medicationDataProviderService.GetMedicationById(originalId);
            original.StopDate = DateTime.Now;
            original.IsChanged = true;
            original.Ext1 = TallevioConstants.STOP_MEDICATION_LABEL;
            await Save(() => DataManager.UpdateMedicationAsync(original), () => onAccepted(copy));
        }
    }

    /// <summary>
    /// Saves and uploads a change of the list, then reloads the list (or does next).
    /// </summary>
    private async Task Save(Func<Task<SyncResult>> save, Func<Task> next = null)
    {
        try
        {
            await HandleSyncResult(await save(), async () => await (next?.Invoke() ?? UpdateList()));
        }
        catch (UnauthorizedException)
        {
            await HandleUnauthorizedException();
        }
    }

    [RelayCommand]
    private async Task CreateNewMedicationItem()
    {
        if (CanEditMedication)
        {
            await NavigationService.NavigateToAsync<MedicationViewModel, MedicationParameter>(new MedicationParameter { IsEditMode = false, CanEdit = true });
        }
    }

    /// <summary>
    /// Opens one medication: to edit it with the edit right, else to show it read-only.
    /// </summary>
    [RelayCommand]
    private Task NavigateMedication(Medication item) => item == null ? Task.CompletedTask : OpenMedication(item.Id, CanEditMedication);

    /// <summary>
    /// The popup's list runs this when a medication is tapped.
    /// </summary>
    [RelayCommand]
    private Task SelectionChanged(Medication item) => NavigateMedication(item);

    private Task OpenMedication(int medicationId, bool canEdit) =>
        NavigationService.NavigateToAsync<MedicationViewModel, MedicationParameter>(new MedicationParameter { MedicationId = medicationId, IsEditMode = true, CanEdit = canEdit });

    /// <summary>
    /// Opens a drug search only when Ext4 holds an absolute http or https URL that contains
    /// "compendium" and the drug name is non-empty. Any other case does nothing.
    /// </summary>
    [RelayCommand]
    private async Task OpenUrl(Medication item)
    {
        if (
            item != null
            && Uri.TryCreate(item.Ext4, UriKind.Absolute, out Uri uriResult) 
            && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps)
            )
        {
            if (item != null)
            {
                var drugName = item.Drug;
                if (!string.IsNullOrEmpty(drugName))
                {
                    // The " (RESERVE)" and " (RISERVA)" suffixes are removed from the drug
                    // name before it is used as the search term.
                    drugName = drugName.Replace(" (RESERVE)", "").Replace(" (RISERVA)", "");
                    string compendium = "compendium";
                    if (item.Ext4.Contains(compendium) && !string.IsNullOrEmpty(drugName))
                    {
                        // The search query is appended directly to Ext4, so Ext4 has to end in
                        // a path that accepts "search?q=". The drug name is inserted without
                        // URL encoding.
                        await Browser.OpenAsync(item.Ext4 + "search?q=" + drugName);
                    }
                }
            }
        }
    }
}
