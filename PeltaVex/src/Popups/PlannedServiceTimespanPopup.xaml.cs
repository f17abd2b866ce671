/*
 * Popup that returns a ServiceTimespanPopupResult; its view model comes from the service
 * container, is set up with the caller's options, and is told when the popup opens and closes.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using PeltaVex.Core.ViewModels.Popups;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

public partial class PlannedServiceTimespanPopup : Popup<ServiceTimespanPopupResult>
{
    private readonly PlannedServiceTimespanPopupViewModel _viewModel;

    public PlannedServiceTimespanPopup(PlannedServiceTimespanPopupOptions options)
    {
        InitializeComponent();

        _viewModel = ServiceHelper.Services.GetService<PlannedServiceTimespanPopupViewModel>();
        BindingContext = _viewModel;
        // Runs before any Opened event, so OnAppearing already sees the options.
        _viewModel.Init(options);
        Opened += async (s, e) => { await _viewModel.OnAppearing(); };
        Closed += async (s, e) => { await _viewModel.ViewDisappearing(); };

    }
}
