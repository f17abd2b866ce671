/*
 * Builds, in code, the card shown for each progress brick: a rounded border holding the item's
 * TextBrick text in a star-width column and a white font icon in a 40-unit column. Tapping the
 * card runs the page's SelectProgressBrickCommand with the tapped item as parameter.
 * CreateProgressBrickTemplate wraps the same item factory in a DataTemplate, so every list item
 * gets its own view tree.
 */
using Microsoft.Maui.Controls.Shapes;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class ProgressPage : TallevioContentPage
{
    /// <summary>
    /// The brick template that InitializeComponent (ProgressPage.Layout.cs) gives the bricks list.
    /// </summary>
    private object LoadProgressBrickTemplate() => CreateProgressBrickItem();

    /// <summary>
    /// The DataTemplate calls CreateProgressBrickItem once per realised item, so no view instance
    /// is shared between items.
    /// </summary>
    private DataTemplate CreateProgressBrickTemplate() => new DataTemplate(CreateProgressBrickItem);

    private object CreateProgressBrickItem()
    {
        var border = new Border();
        border.SetValue(VisualElement.BackgroundColorProperty, Resource("Primary"));
        border.MaximumHeightRequest = 80;
        border.MinimumHeightRequest = 50;
        border.Padding = new Thickness(15, 0);
        border.SetValue(Border.StrokeProperty, Resource("Gray100"));
        border.StrokeThickness = 1;
        // Values set directly on the border take precedence over this style's setters, so the
        // style only supplies properties not assigned here.
        border.Style = (Style)Resource("ListItemBorderStyle");
        border.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(20, 20, 20, 20) };

        var tap = new TapGestureRecognizer();
        // Each card's BindingContext is the item itself, so the command is reached through the
        // named page element's BindingContext instead.
        tap.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("BindingContext.SelectProgressBrickCommand", source: FindByName("_newProgressPage")));
        // "." passes the whole bound item, not one of its properties, as the command parameter.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        border.GestureRecognizers.Add(tap);

        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(40))
            }
        };

        // Text longer than two lines is cut at the end with an ellipsis.
        var label = new Label
        {
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Start,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 2,
            Padding = new Thickness(0)
        };
        label.Style = (Style)Resource("MediumLabelStyle");
        label.SetBinding(Label.TextProperty, new Binding(nameof(ProgressBricks.TextBrick)));
        label.SetValue(Label.TextColorProperty, Resource("White"));
        label.VerticalOptions = LayoutOptions.Center;
        grid.Children.Add(label);

        var image = new Image
        {
            Margin = new Thickness(5, 0),
            VerticalOptions = LayoutOptions.Center
        };
        // The label stays in the default column 0, which takes all width left after the icon.
        Grid.SetColumn(image, 1);
        var icon = new FontImageSource();
        icon.SetValue(FontImageSource.ColorProperty, Resource("White"));
        icon.FontFamily = "MaterialDesignIcons";
        icon.Glyph = "\uDB81\uDC15";
        icon.Size = 48;
        image.Source = icon;
        grid.Children.Add(image);

        border.Content = grid;
        return border;
    }
}
