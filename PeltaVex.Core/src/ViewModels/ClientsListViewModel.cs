/*
 * Lists clients whose last name matches Filter. The first load runs in InitializeAsync, and every
 * later Filter change starts a new query. Tapping a client opens the client overview with that
 * client's patient id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

public partial class ClientsListViewModel : BaseNavigationViewModel
{
    private readonly IClientDataProviderService _clientDataProviderService;
    private List<Client> _clientList;
    private string _filter = "";

    /// <summary>
    /// The tapped client; cleared after opening it, so the same client can be tapped again.
    /// </summary>
    [ObservableProperty]
    private Client _selectedClient;

    public string Filter
    {
        get => _filter;
        set
        {
            _filter = value;
            OnPropertyChanged();
            // The query is not awaited. If several overlap, whichever finishes last sets
            // ClientsList.
            _ = DoApplyFilter();
        }
    }

    public List<Client> ClientsList
    {
        get => _clientList;
        set => SetProperty(ref _clientList, value);
    }
    
    public ClientsListViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService,
        IClientDataProviderService clientDataProviderService) : base(dialogService, navigationService)
    {
        _clientDataProviderService = clientDataProviderService;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await DoApplyFilter();
    }

    //Click on ListItem and navigate to Patient-ViewModel
    [RelayCommand]
    private async Task ShowClientData(Client item)
    {
        if (item == null)
            return;

        SelectedClient = null;
        // The parameter sets only Id, so Key keeps its default and the overview opens on tab 0.
        await NavigationService.NavigateToAsync<ClientOverviewViewModel, ClientdataViewmodelParameter>(
            new ClientdataViewmodelParameter { Id = item.PatientId });
    }

    private async Task DoApplyFilter()
    {
        ClientsList = await _clientDataProviderService.ClientMatchingLastnameList(Filter);
    }
}
