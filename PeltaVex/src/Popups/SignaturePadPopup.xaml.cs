/*
 * Hosts a signature-pad popup whose view model comes from the service container, is initialized
 * with the caller's options and close callback, and then serves as binding context. The hardware
 * back button is routed to the view model's cancel command.
 */
using System;
using CommunityToolkit.Maui.Core;
using Microsoft.Extensions.DependencyInjection;
using Mopups.Interfaces;
using Mopups.Pages;
using PeltaVex.Controls;
using PeltaVex.Core.ViewModels.Popups;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

public partial class SignaturePadPopup : PopupPage
{
    private SignaturePadPopupViewModel _viewModel;
    
    public SignaturePadPopup(SignaturePadPopupOptions options, Action<SignaturePadPopupResult> onClosedPopup)
    {
        InitializeComponent();
        
        _viewModel = ServiceHelper.Services.GetService<SignaturePadPopupViewModel>();
        _viewModel.Init(options, onClosedPopup);

        BindingContext = _viewModel;
    }
    protected override bool OnBackButtonPressed()
    {
        _viewModel.CancelCommand.Execute(null);

        // Returning true marks the back press as handled, so the platform does not dismiss the
        // page itself and closing is left to the cancel command.
        return true;
    }
    
}
