using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.Parameters;

namespace PeltaVex.Popups;

/// <summary>
/// The popup's view: the documentation form (CreateDocumentationForm) over the binding context it
/// is shown in, and a close button.
/// </summary>
public partial class WoundDocumentationPopup
{
    public WoundDocumentationPopup(WoundDocumentationPopupOptions options)
    {
        var closeButton = new Button { Text = AppResources.dialog_ok, HorizontalOptions = LayoutOptions.End };
        closeButton.Clicked += async (_, _) => await CloseAsync(new WoundDocumentationPopupResult());

        Content = new ScrollView
        {
            BackgroundColor = Colors.White,
            Content = new VerticalStackLayout
            {
                Padding = 10,
                Spacing = 5,
                Children = { CreateDocumentationForm(), closeButton },
            }
        };
    }
}
