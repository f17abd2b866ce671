/*
 * Gallery popup that gets its view model from the service container, initialises it with the given
 * options and close callback when shown, and sends back-button presses to the view model's done
 * command.
 */
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Core.ViewModels.Popups;
using Mopups.Pages;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

public partial class AttachmentsGalleryPopup : PopupPage
{
    private readonly AttachmentsGalleryPopupViewModel _viewModel;
    private readonly AttachmentsGalleryPopupOptions _options;
    private readonly Action<AttachmentsGalleryPopupOptions> _onClosedPopup;

    public AttachmentsGalleryPopup(AttachmentsGalleryPopupOptions options, Action<AttachmentsGalleryPopupOptions> onClosedPopup)
    {
        InitializeComponent();
        _viewModel = ServiceHelper.Services.GetService<AttachmentsGalleryPopupViewModel>()!;
        BindingContext = _viewModel;

        _options = options;
        _onClosedPopup = onClosedPopup;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // This runs on every appearance, so the view model is initialised again each time the page
        // shows.
        await _viewModel.Init(_options, _onClosedPopup);
    }

    protected override bool OnBackButtonPressed()
    {
        _viewModel.DoneCommand.Execute(null);
        // Returning true stops the default back navigation, so closing is left to the done
        // command.
        return true;
    }
}
