using Mopups.Pages;
using Mopups.Services;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

/// <summary>
/// The progress reports of a client above the current page. Not joined yet: it shows its title
/// and closes with OK.
/// </summary>
public class ProgressListPopup : PopupPage
{
    public ProgressListPopup(ProgressListPopupOptions options)
    {
        BackgroundColor = Color.FromArgb("#80000000");

        var okButton = new Button { Text = AppResources.dialog_ok, HorizontalOptions = LayoutOptions.End };
        okButton.Clicked += async (_, _) => await MopupService.Instance.RemovePageAsync(this);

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
                    okButton,
                }
            }
        };
    }
}
