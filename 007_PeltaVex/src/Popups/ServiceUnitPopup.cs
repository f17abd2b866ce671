using CommunityToolkit.Maui.Views;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

/// <summary>
/// The units of a service. Not joined yet: it shows its title and closes with OK or Cancel.
/// </summary>
public class ServiceUnitPopup : Popup<ServiceUnitPopupResult>
{
    public ServiceUnitPopup(ServiceUnitPopupOptions options)
    {
        var cancelButton = new Button { Text = AppResources.dialog_cancel };
        cancelButton.Clicked += async (_, _) => await CloseAsync(new ServiceUnitPopupResult());
        var okButton = new Button { Text = AppResources.dialog_ok };
        okButton.Clicked += async (_, _) => await CloseAsync(new ServiceUnitPopupResult());

        Content = new VerticalStackLayout
        {
            Padding = 15,
            Spacing = 10,
            BackgroundColor = Colors.White,
            Children =
            {
                new Label { Text = AppResources.dialog_timespan_title, FontAttributes = FontAttributes.Bold },
                new HorizontalStackLayout { Spacing = 5, HorizontalOptions = LayoutOptions.End, Children = { cancelButton, okButton } },
            }
        };
    }
}
