/*
 * Builds a modal card asking the user to exempt the app from battery optimisation, made of a
 * title, a message and an OK button that removes this popup from the Mopups stack. Styles are
 * looked up by key in the application resources through Resource.
 */
using Mopups.Pages;
using Mopups.Services;
using PeltaVex.Core.Localization;

namespace PeltaVex.Popups;

/// <summary>
/// Asks the user to exempt the app from the phone's battery optimisation, which would otherwise
/// hold back the new-message notices; OK closes it.
/// </summary>
public class BatterySettingsPopup : PopupPage
{
    // Texts that AppResources does not hold yet.
    private const string TitleText = "Battery settings";
    private const string MessageText = "To receive messages in time, please exclude PeltaVex from the battery optimisation in the settings of your phone.";

    public BatterySettingsPopup()
    {
        BackgroundColor = Color.FromArgb("#80000000");
        // Tapping the backdrop does nothing, so the OK button is the close path this class
        // provides.
        CloseWhenBackgroundIsClicked = false;

        // If the style key is missing, Resource returns null, so the button keeps its default
        // look.
        var okButton = new Button { Text = AppResources.dialog_ok, Style = Resource("PopupButtonStyle") as Style, HorizontalOptions = LayoutOptions.End };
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
                    new Label { Text = TitleText, Style = Resource("SubHeadline") as Style, FontAttributes = FontAttributes.Bold },
                    new Label { Text = MessageText },
                    okButton,
                }
            }
        };
    }

    /// <summary>
    /// Returns null both when no application is running and when the key is absent.
    /// </summary>
    private static object Resource(string key) =>
        Application.Current?.Resources.TryGetValue(key, out var value) == true ? value : null;
}
