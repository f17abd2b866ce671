/*
 * Loads the client's intake/output entries, fills in the staff initials for each entry and exposes
 * them for binding, then opens the entry screen in add or details mode. Initialization allows
 * adding, subscribes to the change message and only then does the first load, so any later change
 * reloads the list. Every load replaces the whole bound collection. Both commands pass
 * ImportExportViewModel a parameter whose Mode selects the screen.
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
/// Lists the client's intake/output entries, and reloads when an ImportExportlistChangedMessage
/// arrives.
/// </summary>
public partial class ImportExportListViewModel : BaseDocumentationViewModel
{
    private readonly IImportExportDataProviderService _importExportDataProviderService;
    private readonly IStaffDataProviderService _staffDataProviderService;

    public ImportExportListViewModel(
        IImportExportDataProviderService importExportDataProviderService,
        IStaffDataProviderService staffDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _importExportDataProviderService = importExportDataProviderService;
        _staffDataProviderService = staffDataProviderService;
    }

    [ObservableProperty]
    private ObservableCollection<ImportExport> _importExportList = [];

    [ObservableProperty]
    private ImportExport _selectedImportExport;

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        CanAddItems = true;

        // Subscribing before the first load means that a change published while that load runs
        // still triggers another reload.
        TallevioMessagingService.Register<ImportExportlistChangedMessage>(this, async message =>
        {
            await UpdateList();

        });

        await UpdateList();
    }

    private async Task UpdateList()
    {
        var importExportList = await _importExportDataProviderService.GetImportExportListByClientId(CurrentPatientId);

        foreach (var importExport in importExportList)
        {
            // Initials are looked up one entry at a time, and each lookup is awaited in turn, so
            // load time grows with the number of entries. An empty result skips the loop and
            // yields an empty list.
            importExport.Initials = await _staffDataProviderService.GetInitialsByStaffId(importExport.StaffId);
        }

        // The collection is built only after all initials are set, so the view never shows an
        // entry without them. Assigning a new instance raises the property change that the binding
        // listens to.
        ImportExportList = new ObservableCollection<ImportExport>(importExportList);
    }

    /// <summary>
    /// Add mode sets no ImportExportId, so that property keeps its default value.
    /// </summary>
    [RelayCommand]
    private Task OpenAddImportExportView() =>
        NavigationService.NavigateToAsync<ImportExportViewModel, ImportExportParameter>(new ImportExportParameter { Mode = CareDocumentsViewMode.Add });

    /// <summary>
    /// The Id of the selected entry selects the entry shown on the detail screen; a cleared
    /// selection opens nothing.
    /// </summary>
    [RelayCommand]
    private async Task ShowImportExportDetailsView(ImportExport obj)
    {
        if (obj != null)
        {
            await NavigationService.NavigateToAsync<ImportExportViewModel, ImportExportParameter>(new ImportExportParameter { ImportExportId = obj.Id, Mode = CareDocumentsViewMode.Details });
        }
    }
}
