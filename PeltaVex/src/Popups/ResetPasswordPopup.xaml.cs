/*
 * Shows a popup that takes its view model from the app's service container, binds to it, hands it
 * the options, and runs the view model's appearing and disappearing work when the popup opens and
 * closes.
 */
using CommunityToolkit.Maui.Views;

using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.Popups;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Popup;

using System.Runtime.CompilerServices;

namespace PeltaVex.Popups;

public partial class ResetPasswordPopup : Popup<OperationsTimespanPopupResult>
{
    #region Fields

    private readonly ResetPasswordPopupViewModel _viewModel;

    #endregion Fields

    public ResetPasswordPopup(ResetPasswordPopupOptions options)
    {
        InitializeComponent();

        _viewModel = ServiceHelper.Services.GetService<ResetPasswordPopupViewModel>();
        BindingContext = _viewModel;
        // Init runs in the constructor, so the options are set before the Opened handler calls
        // OnAppearing.
        _viewModel.Init(options);

        Opened += async (s, e) =>
        {
            await _viewModel.OnAppearing();
            // Focus is set only after OnAppearing has completed.
            CurrentPasswordEntry.Focus();
        };
        Closed += async (s, e) =>
        {
            await _viewModel.ViewDisappearing();
        };
    }
}
