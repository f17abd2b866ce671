/*
 * Shows a popup that returns an OperationsTimespanPopupResult. Its behavior lives in a view model
 * from the service container, which the constructor binds, initializes with the options and
 * notifies when the popup opens and closes.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Xaml;
using PeltaVex.Core.ViewModels.Popups;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OperationsTimespanPopup : Popup<OperationsTimespanPopupResult>
{
    private readonly OperationsTimespanPopupViewModel _viewModel;

    public OperationsTimespanPopup(OperationsTimespanPopupOptions options)
    {
        InitializeComponent();
        _viewModel = ServiceHelper.Services.GetService<OperationsTimespanPopupViewModel>();

        BindingContext = _viewModel;

        _viewModel.Init(options);

        // These async lambdas are fire-and-forget event handlers, so opening or closing does not
        // wait for the view model's work to finish.
        Opened += async (s, e) => await _viewModel.OnAppearing();
        Closed += async (s, e) => await _viewModel.ViewDisappearing();
    }
}
