/*
 * Loads the current client's pain protocols into a bindable list and reloads the whole list
 * whenever the change message arrives. Messenger registration happens inside InitializeAsync, so
 * messages sent before initialization are not received. The two commands both navigate to
 * PainProtocolViewModel: without a parameter to add a record, or with a record's Id to show its
 * details.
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
/// Lists the client's pain records, newest first, and refreshes whenever a
/// PainprotocollistChangedMessage arrives.
/// </summary>
public partial class PainProtocolListViewModel : BaseDocumentationViewModel, IRecipient<PainprotocollistChangedMessage>
{
    readonly IPainProtocolDataProviderService _painProtocolDataProviderService;

    /// <summary>
    /// Replaced as a whole on each reload rather than edited item by item.
    /// </summary>
    [ObservableProperty] private ObservableCollection<PainProtocol> _painProtocolList = [];

    [ObservableProperty] private PainProtocol _selectedPainProtocol;

    public PainProtocolListViewModel(
        IPainProtocolDataProviderService painProtocolDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _painProtocolDataProviderService = painProtocolDataProviderService;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Set after the base initialization, so it overrides whatever the base set.
        CanAddItems = true;

        // The messenger holds this recipient weakly, so registration alone does not keep the view
        // model alive.
        WeakReferenceMessenger.Default.Register(this);

        await UpdateList();
    }

    /// <summary>
    /// Every message triggers a full reload. If reloads overlap, the one that finishes last decides
    /// the list.
    /// </summary>
    public async void Receive(PainprotocollistChangedMessage message) => await UpdateList();

    async Task UpdateList()
    {
        // The initials are stored with each record (import and DataManagerService set them).
        PainProtocolList = new ObservableCollection<PainProtocol>(
            await _painProtocolDataProviderService.GetPainprotocolListByClientId(CurrentPatientId));
    }

    [RelayCommand]
    private Task OpenAddPainProtocolView() => NavigationService.NavigateToAsync<PainProtocolViewModel>();

    [RelayCommand]
    private async Task ShowPainProtocolDetailsView(PainProtocol painprotocol)
    {
        // A null parameter from the view is ignored without navigating.
        if (painprotocol == null)
            return;
        // The selection is cleared so that the same record can be opened again on return.
        SelectedPainProtocol = null;
        await NavigationService.NavigateToAsync<PainProtocolViewModel, int>(painprotocol.Id);
    }
}
