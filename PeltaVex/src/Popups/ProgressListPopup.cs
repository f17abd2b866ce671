/*
 * Shows a wound's progress reports above the current page. The view model comes from the service
 * container, and the options are only handed to it when the popup appears. Each report is a card
 * built in code. Its photos button passes the report itself to the view model's ShowPhotosCommand.
 * OK removes the popup from the Mopups stack and returns no result.
 */
using Mopups.Pages;
using Mopups.Services;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Popups;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

/// <summary>
/// The progress reports of a client's wound above the current page (ProgressListSimpleViewModel):
/// date, initials, catchphrase and text of each, its attachments on a button; closes with OK.
/// </summary>
public class ProgressListPopup : PopupPage
{
    private readonly ProgressListSimpleViewModel _viewModel;
    private readonly ProgressListPopupOptions _options;

    public ProgressListPopup(ProgressListPopupOptions options)
    {
        // The null-forgiving operator only silences the compiler; a missing registration still
        // yields null here.
        _viewModel = ServiceHelper.Services.GetService<ProgressListSimpleViewModel>()!;
        _options = options;
        BindingContext = _viewModel;
        BackgroundColor = Color.FromArgb("#80000000");

        var okButton = new Button { Text = AppResources.dialog_ok, HorizontalOptions = LayoutOptions.End };
        okButton.Clicked += async (_, _) => await MopupService.Instance.RemovePageAsync(this);

        // The template factory runs once per shown item, so every card gets its own controls bound
        // to that item.
        var list = new CollectionView { ItemTemplate = new DataTemplate(CreateProgressItem), MaximumHeightRequest = 500 };
        list.SetBinding(ItemsView.ItemsSourceProperty, nameof(ProgressListSimpleViewModel.ProgressList));

        Content = new Border
        {
            BackgroundColor = Colors.White,
            Padding = 15,
            MaximumWidthRequest = 400,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Content = new VerticalStackLayout
            {
                Spacing = 10,
                Children =
                {
                    new Label { Text = AppResources.progress_addtitle, FontAttributes = FontAttributes.Bold },
                    list,
                    okButton,
                }
            }
        };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Init gets the same options on every appearing, so the list is loaded again each time the
        // popup shows.
        await _viewModel.Init(_options);
    }

    private object CreateProgressItem()
    {
        var title = new Label { FontAttributes = FontAttributes.Bold };
        // The three values are joined as date, a space, the initials, a colon and the catchphrase.
        title.SetBinding(Label.TextProperty, new MultiBinding
        {
            StringFormat = "{0} {1}: {2}",
            Bindings = { new Binding(nameof(Progress.DateToString)), new Binding(nameof(Progress.Initials)), new Binding(nameof(Progress.Catchphrase)) }
        });
        var text = new Label();
        text.SetBinding(Label.TextProperty, nameof(Progress.Text1));
        var photos = new Button { Command = _viewModel.ShowPhotosCommand };
        // The "." path binds the whole Progress item, so the command receives the report whose
        // attachments to show.
        photos.SetBinding(Button.CommandParameterProperty, ".");
        // With an ImageCount of 3, the text reads the localized attachments label followed by ":
        // 3".
        photos.SetBinding(Button.TextProperty, new Binding(nameof(Progress.ImageCount), stringFormat: AppResources.progress_attachments + ": {0}"));
        photos.SetBinding(IsVisibleProperty, new Binding(nameof(Progress.ImageCount), converter: new PeltaVex.Converters.VisibilityValueConverter()));
        return new VerticalStackLayout { Padding = new Thickness(0, 5), Children = { title, text, photos } };
    }
}
