/*
 * View model whose command asks the backend info service for the backend of one fixed project and
 * awaits the call. Dialog and navigation services pass to the base class.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

public partial class AdminApiViewModel : BaseNavigationViewModel
{
    private readonly INetworkDataService _networkDataService;
    private readonly IInfoBackendApiService _infoBackendApiService;

    public AdminApiViewModel(
        ITallevioDialogService tallevioDialogService,
        IInfoBackendApiService infoBackendApiService,
        INetworkDataService networkDataService,
        ITallevioNavigationService navigationService) : base(tallevioDialogService, navigationService)
    {
        _infoBackendApiService = infoBackendApiService;
        _networkDataService = networkDataService;
    }

    /// <summary>
    /// The toolkit's source generator exposes this async method as a GetBackendCommand property for
    /// binding.
    /// </summary>
    [RelayCommand]
    public async Task GetBackend()
    {
        // The identifier is hard-coded, so every run requests the same project.
        var projectId = "2346";
        await _infoBackendApiService.GetBackend(projectId);
    }
}
