/*
 * Shows a loading overlay while the bound view model initializes, and logs changes to the view
 * model's state. The constructor subscribes to PropertyChanged, OnAppearing hides the overlay once
 * InitializeAsync completes, and the handler logs mail-list changes and non-blank errors.
 */
using Microsoft.Maui.Controls;
using PeltaVex.Presentation.ViewModels;
using PeltaVex.Domain.Services;
using PeltaVex.Infrastructure.Logging;
using PeltaVex.Pages.Base;
using System.ComponentModel;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage
{
    private readonly IAppLogger _logger;
    private readonly ClientOverviewViewModel _viewModel;

    public ClientOverviewPage(ClientOverviewViewModel viewModel, IAppLogger logger)
    {
        InitializeComponent();
        // The same instance is both the binding source and the field the handler reads from.
        BindingContext = _viewModel = viewModel;
        _logger = logger;

        LoadingIndicator.Content = PeltaVex.Controls.GifLoadingSpinner.Build();

        _viewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.InitializeAsync();
        // Reached only after InitializeAsync finishes; if it throws, the overlay stays visible.
        LoadingOverlay.IsVisible = false;
        _logger.LogInformation("ClientOverviewPage appeared. IsContentVisible={Visible}", !LoadingOverlay.IsVisible);
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ClientOverviewViewModel.MailMessages))
        {
            _logger.LogInformation(
                "ClientOverviewPage observed mail collection change. Count={Count}",
                _viewModel.MailMessages.Count);
        }
        else if (e.PropertyName == nameof(ClientOverviewViewModel.ErrorMessage))
        {
            // Null or whitespace messages, such as a cleared error, are not logged, so only a real
            // error produces a warning.
            if (!string.IsNullOrWhiteSpace(_viewModel.ErrorMessage))
            {
                _logger.LogWarning("ClientOverviewPage now displaying error state. Message='{Message}'",
                    _viewModel.ErrorMessage);
            }
        }
    }
}
