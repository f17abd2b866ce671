using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

/// <summary>
/// The view model of an entry of vital values. Placeholder until its screen is joined: the route and
/// the page are there; of the screen's own members only those its code-built view
/// (VitalValuesPage.2) names are, without logic.
/// </summary>
public partial class VitalValuesViewModel : BaseDocumentationViewModel
{
    public VitalValuesViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
    }

    [ObservableProperty]
    private bool _canEdit;

    [ObservableProperty]
    private DateTime _selectedStartDate = DateTime.Today;

    [ObservableProperty]
    private TimeSpan _selectedStartTime;

    [ObservableProperty]
    private DateTime _minSelectedDate = DateTime.MinValue;

    [ObservableProperty]
    private DateTime _maxSelectedDate = DateTime.MaxValue;

    [ObservableProperty]
    private string _bmi;

    /// <summary>
    /// Saves the entry; no command yet.
    /// </summary>
    public IAsyncRelayCommand DoneCommand { get; protected set; }
}
