/*
 * Loads a client's urine tests, fills in the initials of the staff member on each, and opens the
 * add or detail view for a test. Initialization registers for the list-changed message and then
 * loads once, and each later message runs the same reload. A reload fetches the tests by the
 * current patient id, looks up initials per test, and replaces the bound collection.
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
/// Lists the client's urine tests, newest first.
/// </summary>
public partial class UrineTestListViewModel : BaseDocumentationViewModel
{
    #region Fields

    private readonly IUrinetestDataProviderService _urinetestDataProviderService;
    private readonly IStaffDataProviderService _staffDataProviderService;

    #endregion
    #region Constructor

    public UrineTestListViewModel(
        IUrinetestDataProviderService urinetestDataProviderService,
        IStaffDataProviderService staffDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _urinetestDataProviderService = urinetestDataProviderService;
        _staffDataProviderService = staffDataProviderService;
    }

    #endregion
    #region Methods

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        CanAddItems = true;

        // Registering before the first load means a change message sent while that load is still
        // running also triggers a reload.
        TallevioMessagingService.Register<UrinetestlistChangedMessage>(this, async message =>
        {
            await UpdateList();
        });

        await UpdateList();
    }

    private async Task UpdateList()
    {
        var urineTestList = await _urinetestDataProviderService.GetUrinetestListByClientId(CurrentPatientId);

        // Staff initials are set on every reload because the list is fetched again each time.
        foreach (Urinetest urinetest in urineTestList)
        {
            // Each lookup is awaited in turn, so ten tests mean ten staff calls before the list is
            // shown.
            urinetest.Initials = await _staffDataProviderService.GetInitialsByStaffId(urinetest.StaffId);
        }

        // Assigning a new collection, not editing the old one, goes through the generated setter,
        // which raises the change notification the view rebinds on.
        UrineTestList = new ObservableCollection<Urinetest>(urineTestList);
    }
    #endregion
    #region Properties

    /// <summary>
    /// Starts as an empty collection, so bindings have a list before the first load finishes.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Urinetest> _urineTestList = [];

    [ObservableProperty]
    private Urinetest _selectedUrinetest;
    #endregion
    #region Commands

    [RelayCommand]
    private Task OpenAddUrineTestView() =>
        NavigationService.NavigateToAsync<UrineTestViewModel, UrineTestParameter>(new UrineTestParameter { Mode = CareDocumentsViewMode.Add });

    /// <summary>
    /// A cleared selection runs the command with no test, which opens nothing.
    /// </summary>
    [RelayCommand]
    private async Task ShowUrineTestDetailsView(Urinetest obj)
    {
        if (obj != null)
        {
            // Details mode passes the test's id so the target view model can load that one record.
            await NavigationService.NavigateToAsync<UrineTestViewModel, UrineTestParameter>(new UrineTestParameter { UrineTestId = obj.Id, Mode = CareDocumentsViewMode.Details });
        }
    }

    #endregion
}
