/*
 * Shows a popup that takes its view model from the shared service provider, binds it, hands it the
 * options, and runs the view model's appearing and disappearing work when the popup opens and
 * closes.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using PeltaVex.Core.ViewModels.Popups;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

public partial class ServiceTimespanPopup : Popup<ServiceTimespanPopupResult>
{
    private readonly ServiceTimespanPopupViewModel _viewModel;

    public ServiceTimespanPopup(ServiceTimespanPopupOptions options)
    {
        InitializeComponent();
        _viewModel = ServiceHelper.Services.GetService<ServiceTimespanPopupViewModel>();
        BindingContext = _viewModel;
        _viewModel.Init(options);

        // That work runs on each Opened and Closed event, not in the constructor.
        Opened += async (s, e) => await _viewModel.OnAppearing();
        Closed += async (s, e) => await _viewModel.ViewDisappearing();
    }
}
