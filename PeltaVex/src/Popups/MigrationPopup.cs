using Mopups.Pages;
using PeltaVex.Core.Localization;

namespace PeltaVex.Popups;

/// <summary>
/// Shown while the database is brought to the app's version; it cannot be closed by the user, the
/// dialog service hides it when the migration is done.
/// </summary>
public class MigrationPopup : PopupPage
{
    // Text that AppResources does not hold yet.
    private const string MigrationText = "The data on this device is being updated. Please wait.";

    public MigrationPopup()
    {
        BackgroundColor = Color.FromArgb("#80000000");
        CloseWhenBackgroundIsClicked = false;
        Content = new Border
        {
            BackgroundColor = Colors.White,
            Padding = 15,
            WidthRequest = 260,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Content = new VerticalStackLayout
            {
                Spacing = 10,
                Children =
                {
                    new ActivityIndicator { IsRunning = true },
                    new Label { Text = MigrationText, HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = AppResources.dialog_loading, HorizontalTextAlignment = TextAlignment.Center },
                }
            }
        };
    }

    protected override bool OnBackButtonPressed() => true;
}
