using Microsoft.Maui.Controls.Shapes;

namespace PeltaVex.Resources.Styles;

/// <summary>
/// The builders that InitializeComponent names: each list item is made by one of the code-built
/// template parts (client: DataTemplates.ClientItemTemplate.cs, services: .ServiceItemTemplate.cs
/// and .AdditionalServiceItemTemplate.cs, messages: .MyMessageTemplate.cs and
/// .TheirMessageTemplate.cs); the staff item of the messenger has no part and is built here.
/// </summary>
public partial class DataTemplates
{
    private object CreateClientItemView() => LoadDataTemplate();

    private object CreateAdminServiceItemView() => new ServiceItemTemplate { root = this }.LoadDataTemplate();

    private object CreateAddAdditionalServiceItemView() => new AdditionalServiceItemTemplate { root = this }.LoadDataTemplate();

    /// <summary>
    /// The user's own messages: the bubble on the right.
    /// </summary>
    private object CreateMyMessageView() => new MyMessageTemplate { root = this }.LoadDataTemplate();

    /// <summary>
    /// Messages of the other person: the bubble on the left.
    /// </summary>
    private object CreateTheirMessageView() => new TheirMessageTemplate { root = this }.LoadDataTemplate();

    /// <summary>
    /// One colleague of the messenger list: "Lastname, Firstname" and the count of unread messages.
    /// </summary>
    private object CreateMessengerStaffItemView()
    {
        var border = new Border
        {
            Margin = new Thickness(0, 0, 0, 5),
            MinimumHeightRequest = 50,
            Padding = new Thickness(10, 5),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
            BackgroundColor = FindResource("ItemBackground") as Color,
            Stroke = FindResource("Gray100") as Color,
            Style = FindResource("ListItemBorderStyle") as Style,
        };

        var grid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            VerticalOptions = LayoutOptions.Center,
        };

        var nameLabel = new Label { Style = FindResource("SubHeadline") as Style, VerticalOptions = LayoutOptions.Center };
        var name = new MultiBinding { StringFormat = "{0}, {1}" };
        name.Bindings.Add(new Binding("Lastname"));
        name.Bindings.Add(new Binding("Firstname"));
        nameLabel.SetBinding(Label.TextProperty, name);
        grid.Children.Add(nameLabel);

        var badge = new Border
        {
            BackgroundColor = Colors.DarkRed,
            HeightRequest = 25,
            MinimumWidthRequest = 25,
            Padding = new Thickness(5, 0),
            StrokeThickness = 0,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
            VerticalOptions = LayoutOptions.Center,
        };
        badge.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNewMessages"));
        var badgeLabel = new Label { TextColor = FindResource("FontWhite") as Color, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        badgeLabel.SetBinding(Label.TextProperty, new Binding("NewMessagesCount"));
        badge.Content = badgeLabel;
        Grid.SetColumn(badge, 1);
        grid.Children.Add(badge);

        border.Content = grid;
        return border;
    }

    // The dictionary the code-built templates look their resources up in first.
    private sealed partial class ServiceItemTemplate
    {
        internal DataTemplates root;
    }

    private sealed partial class AdditionalServiceItemTemplate
    {
        internal DataTemplates root;
    }

    private sealed partial class MyMessageTemplate
    {
        internal DataTemplates root;
    }

    private sealed partial class TheirMessageTemplate
    {
        internal DataTemplates root;
        internal object[] parentValues;
    }
}
