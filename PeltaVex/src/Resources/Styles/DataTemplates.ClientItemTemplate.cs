/*
 * Builds in code the visual tree for one list item: a rounded, bordered card holding a two-row
 * grid with a bold name label on top, a smaller id label below, and a red badge in a right-hand
 * column. The labels and the badge's visibility bind to the item's properties, so values come from
 * whatever BindingContext the card receives. Colors and styles come from GetStaticResource, which
 * checks this dictionary first, then the application's resources, and throws if neither has the
 * key.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using PeltaVex.Core.Helpers;

namespace PeltaVex.Resources.Styles
{
    public partial class DataTemplates : ResourceDictionary
    {
        object LoadDataTemplate()
        {
            var border = new Border
            {
                Margin = new Thickness(0, 0, 0, 5),
                MinimumHeightRequest = 60,
                Padding = new Thickness(10, 5),
                StrokeThickness = 1,
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = new CornerRadius(5, 5, 5, 5)
                }
            };
            // These values are set locally on the border, so they take precedence over matching
            // setters in the ListItemBorderStyle applied next.
            border.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("ItemBackground"));
            border.SetValue(Border.StrokeProperty, GetStaticResource("Gray100"));
            border.SetValue(VisualElement.StyleProperty, GetStaticResource("ListItemBorderStyle"));

            // Both rows are Star, so they split the height equally; column 0 takes the remaining
            // width and the Auto column 1 is only as wide as the badge.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.Center
            };

            var nameLabel = new Label
            {
                FontAutoScalingEnabled = true,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
                Triggers =
                {
                    new DataTrigger(typeof(Label))
                    {
                        // When the bound IsNoReanimation matches "true", the name text turns
                        // DarkRed, matching the badge shown beside it.
                        Binding = new Binding("IsNoReanimation"),
                        Value = "true",
                        Setters =
                        {
                            new Setter { Property = Label.TextColorProperty, Value = Colors.DarkRed }
                        }
                    }
                }
            };
            // No column is set, so the name sits in column 0, left of the badge.
            Grid.SetRow(nameLabel, 0);
            nameLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("SubHeadline"));
            nameLabel.SetBinding(Label.TextProperty, new Binding("FullnameWithComma"));
            nameLabel.SetValue(Label.TextColorProperty, GetStaticResource("FontDark"));
            grid.Children.Add(nameLabel);

            var idLabel = new Label
            {
                FontAutoScalingEnabled = true,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            // Row 1 places the id under the name in the same column.
            Grid.SetRow(idLabel, 1);
            idLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("MicroLabelStyle"));
            idLabel.SetBinding(Label.TextProperty, new Binding("IdString"));
            idLabel.SetValue(Label.TextColorProperty, GetStaticResource("FontGray"));
            grid.Children.Add(idLabel);

            var badge = new Border
            {
                BackgroundColor = Colors.DarkRed,
                Margin = new Thickness(2),
                Padding = new Thickness(5, 5),
                StrokeThickness = 0,
                VerticalOptions = LayoutOptions.Center,
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = new CornerRadius(5, 5, 5, 5)
                }
            };
            // The badge sits in the Auto column and spans both rows, so it is centered against the
            // name and id together.
            Grid.SetColumn(badge, 1);
            Grid.SetRowSpan(badge, 2);
            // Visibility binds straight to the same flag as the name's trigger, so the badge
            // appears only for those items.
            badge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNoReanimation"));

            var badgeLabel = new Label
            {
                FontAutoScalingEnabled = true
            };
            badgeLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("NanoLabelStyle"));
            // The badge text is a fixed constant, not bound, so it is the same on every item.
            badgeLabel.Text = TallevioConstants.NO_REANIMATION_STRING;
            badgeLabel.SetValue(Label.TextColorProperty, GetStaticResource("FontWhite"));
            badge.Content = badgeLabel;
            grid.Children.Add(badge);

            border.Content = grid;
            return border;
        }

        /// <summary>
        /// Resolves a key as a StaticResource would: a local entry wins over an application-wide
        /// one with the same key.
        /// </summary>
        object GetStaticResource(string key)
        {
            if (TryGetValue(key, out var value))
                return value;
            // Application.Current can be null early in startup, in which case only local keys
            // resolve.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A missing key stops the whole template from being built, rather than leaving that
            // style or color unset.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
