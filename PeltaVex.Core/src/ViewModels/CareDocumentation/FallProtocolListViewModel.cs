/*
 * Loads the current patient's fall reports and lets the user open one or start a new one.
 * InitializeAsync runs the base setup, enables adding, registers for change messages and then does
 * the first load. Every later load, whether from a message or otherwise, swaps in a fresh
 * collection built from the data service. Both commands only navigate to FallProtocolViewModel:
 * without an argument for a new report, or with a report id for an existing one.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

/// <summary>
/// Lists the client's fall reports, newest first, and refreshes whenever a
/// FallprotocollistChangedMessage arrives.
/// </summary>
public partial class FallProtocolListViewModel : BaseDocumentationViewModel, IRecipient<FallprotocollistChangedMessage>
{
    /// <summary>
    /// Source of the list, queried by the patient id that the base class holds.
    /// </summary>
    private readonly IFallProtocolDataProviderService _fallProtocolDataProviderService;

    /// <summary>
    /// Starts empty so the bound list never sees null before the first load, and is replaced as a
    /// whole rather than edited in place.
    /// </summary>
    [ObservableProperty] private ObservableCollection<FallProtocol> _fallProtocolList = [];

    /// <summary>
    /// Bound to the list's selection; ShowFallProtocolDetailsView resets it to null after each tap.
    /// </summary>
    [ObservableProperty] private FallProtocol _selectedFallProtocol;

    public FallProtocolListViewModel(
        IFallProtocolDataProviderService fallProtocolDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _fallProtocolDataProviderService = fallProtocolDataProviderService;
    }

    protected override async Task InitializeAsync()
    {
        // The base setup runs first; UpdateList below reads CurrentPatientId from the base class.
        await base.InitializeAsync();
        CanAddItems = true;

        // The weak messenger finds Receive through the IRecipient interface. Registering before
        // the first load means a change message sent during that load starts another reload.
        WeakReferenceMessenger.Default.Register(this);

        await UpdateList();
    }

    /// <summary>
    /// IRecipient requires a void Receive, so the reload is started here and the messenger does not
    /// wait for it.
    /// </summary>
    public async void Receive(FallprotocollistChangedMessage message) => await UpdateList();

    private async Task UpdateList()
    {
        // The initials are stored with each report (import and DataManagerService set them).
        FallProtocolList = new ObservableCollection<FallProtocol>(
            await _fallProtocolDataProviderService.GetFallprotocolListByClientId(CurrentPatientId));
    }

    [RelayCommand]
    private Task OpenAddFallProtocolView() => NavigationService.NavigateToAsync<FallProtocolViewModel>();

    [RelayCommand]
    private async Task ShowFallProtocolDetailsView(FallProtocol fallprotocol)
    {
        // A null argument ends the command without navigating.
        if (fallprotocol == null)
            return;
        // The selection is cleared so that the same report can be opened again on return.
        SelectedFallProtocol = null;
        // Only the id is passed, so the detail page loads the report itself.
        await NavigationService.NavigateToAsync<FallProtocolViewModel, int>(fallprotocol.Id);
    }
}
