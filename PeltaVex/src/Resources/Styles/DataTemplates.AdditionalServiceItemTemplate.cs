/*
 * Builds, in code, the visual tree for one list item: a rounded, bordered card holding a
 * three-column, two-row grid with a position label, a thin vertical separator, a name and a basis
 * label, and an icon that shows only when the bound HasChildren value is true. LoadDataTemplate
 * creates every element fresh on each call, sets its properties and bindings, and returns the
 * Border as object. Colours and styles are fetched by key through LookupResource, which checks
 * root first, then the current application's resources, and yields null when neither has the key.
 * The bindings set no Source, so they resolve against the BindingContext the border receives,
 * which the child elements inherit.
 */
namespace PeltaVex.Resources.Styles
{
    using System.Runtime.CompilerServices;


    public partial class DataTemplates : global::Microsoft.Maui.Controls.ResourceDictionary {

        private sealed partial class AdditionalServiceItemTemplate {

            /// <summary>
            /// Each call returns a new, independent Border tree, so no element is shared between
            /// two items.
            /// </summary>
            internal object LoadDataTemplate() {
                Microsoft.Maui.Controls.Border border = new global::Microsoft.Maui.Controls.Border();
                border.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(0D, 0D, 0D, 5D));
                // A key found in neither dictionary yields null, so the property is set to null
                // instead of an exception being thrown.
                border.SetValue(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, LookupResource("ItemBackground"));
                border.SetValue(Microsoft.Maui.Controls.VisualElement.MinimumHeightRequestProperty, 60D);
                border.SetValue(Microsoft.Maui.Controls.Border.PaddingProperty, new Microsoft.Maui.Thickness(10D, 5D));
                border.SetValue(Microsoft.Maui.Controls.Border.StrokeProperty, LookupResource("Gray100"));
                border.SetValue(Microsoft.Maui.Controls.Border.StrokeThicknessProperty, 1D);
                // Values set directly with SetValue take precedence over style setters, so
                // ListItemBorderStyle only affects properties not already set above, whatever
                // order they are set in.
                border.SetValue(Microsoft.Maui.Controls.VisualElement.StyleProperty, LookupResource("ListItemBorderStyle"));
                Microsoft.Maui.Controls.Shapes.RoundRectangle shape = new global::Microsoft.Maui.Controls.Shapes.RoundRectangle();
                shape.SetValue(Microsoft.Maui.Controls.Shapes.RoundRectangle.CornerRadiusProperty, new Microsoft.Maui.CornerRadius(5D, 5D, 5D, 5D));
                // The RoundRectangle with a radius of 5 on every corner gives the outline its
                // rounded shape.
                border.SetValue(Microsoft.Maui.Controls.Border.StrokeShapeProperty, shape);

                Microsoft.Maui.Controls.Grid grid = new global::Microsoft.Maui.Controls.Grid();
                // Column 0 has a fixed width of 60 for the position, column 1 (Star) takes
                // whatever width is left for the name and basis, and column 2 (Auto) sizes to the
                // icon, which is 32 plus a 5 margin on each side, so 42 when the icon is visible.
                grid.SetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, new Microsoft.Maui.Controls.ColumnDefinitionCollection(new Microsoft.Maui.Controls.ColumnDefinition[] {
                                new Microsoft.Maui.Controls.ColumnDefinition(new Microsoft.Maui.GridLength(60D)),
                                new Microsoft.Maui.Controls.ColumnDefinition(Microsoft.Maui.GridLength.Star),
                                new Microsoft.Maui.Controls.ColumnDefinition(Microsoft.Maui.GridLength.Auto)}));
                // The two Star rows split the height left after RowSpacing equally; for example, a
                // grid given 45 of height gives each row (45 − 5) / 2 = 20.
                grid.SetValue(Microsoft.Maui.Controls.Grid.RowDefinitionsProperty, new Microsoft.Maui.Controls.RowDefinitionCollection(new Microsoft.Maui.Controls.RowDefinition[] {
                                new Microsoft.Maui.Controls.RowDefinition(Microsoft.Maui.GridLength.Star),
                                new Microsoft.Maui.Controls.RowDefinition(Microsoft.Maui.GridLength.Star)}));
                grid.SetValue(Microsoft.Maui.Controls.Grid.RowSpacingProperty, 5D);
                grid.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);

                Microsoft.Maui.Controls.Label positionLabel = new global::Microsoft.Maui.Controls.Label();
                // No column is set, so Grid.Column defaults to 0, and the row span of 2 lets the
                // vertically centred position text use the full card height.
                positionLabel.SetValue(Microsoft.Maui.Controls.Grid.RowProperty, 0);
                positionLabel.SetValue(Microsoft.Maui.Controls.Grid.RowSpanProperty, 2);
                positionLabel.SetValue(Microsoft.Maui.Controls.Label.FontAutoScalingEnabledProperty, true);
                positionLabel.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
                positionLabel.SetValue(Microsoft.Maui.Controls.VisualElement.StyleProperty, LookupResource("MediumLabelStyle"));
                positionLabel.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("KkPos"));
                positionLabel.SetValue(Microsoft.Maui.Controls.Label.TextColorProperty, LookupResource("FontGray"));
                positionLabel.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
                grid.Children.Add(positionLabel);

                // With no row or column set, the separator sits in column 0 and spans both rows;
                // HorizontalOptions End pushes it to the right edge of the 60-wide column, so its
                // 1-wide line falls between the position and the name, inset 5 horizontally and 2
                // vertically by its margin.
                Microsoft.Maui.Controls.BoxView separator = new global::Microsoft.Maui.Controls.BoxView();
                separator.SetValue(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, LookupResource("FontDark"));
                separator.SetValue(Microsoft.Maui.Controls.Grid.RowSpanProperty, 2);
                separator.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.End);
                separator.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(5D, 2D));
                separator.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 1D);
                // Children are added in order, and later children draw above earlier ones where
                // they overlap, so the separator draws over the position label if the text reaches
                // that far.
                grid.Children.Add(separator);

                // The name sits in row 0 and the basis in row 1 of the stretching middle column,
                // so long text there takes the space left by the fixed and auto columns.
                Microsoft.Maui.Controls.Label nameLabel = new global::Microsoft.Maui.Controls.Label();
                nameLabel.SetValue(Microsoft.Maui.Controls.Label.FontAttributesProperty, Microsoft.Maui.Controls.FontAttributes.Bold);
                nameLabel.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
                nameLabel.SetValue(Microsoft.Maui.Controls.Grid.RowProperty, 0);
                nameLabel.SetValue(Microsoft.Maui.Controls.Label.FontAutoScalingEnabledProperty, true);
                nameLabel.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
                nameLabel.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Start);
                nameLabel.SetValue(Microsoft.Maui.Controls.VisualElement.StyleProperty, LookupResource("SubHeadline"));
                nameLabel.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("Name"));
                nameLabel.SetValue(Microsoft.Maui.Controls.Label.TextColorProperty, LookupResource("FontDark"));
                nameLabel.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
                grid.Children.Add(nameLabel);

                Microsoft.Maui.Controls.Label basisLabel = new global::Microsoft.Maui.Controls.Label();
                basisLabel.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
                basisLabel.SetValue(Microsoft.Maui.Controls.Grid.RowProperty, 1);
                basisLabel.SetValue(Microsoft.Maui.Controls.Label.FontAutoScalingEnabledProperty, true);
                basisLabel.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
                basisLabel.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Start);
                basisLabel.SetValue(Microsoft.Maui.Controls.VisualElement.StyleProperty, LookupResource("MediumLabelStyle"));
                basisLabel.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("Basis"));
                basisLabel.SetValue(Microsoft.Maui.Controls.Label.TextColorProperty, LookupResource("FontGray"));
                // Start keeps the basis text at the top of row 1, directly under the name, while
                // the name is centred within row 0.
                basisLabel.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
                grid.Children.Add(basisLabel);

                Microsoft.Maui.Controls.Image childrenIcon = new global::Microsoft.Maui.Controls.Image();
                childrenIcon.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 2);
                childrenIcon.SetValue(Microsoft.Maui.Controls.Grid.RowSpanProperty, 2);
                // The icon's visibility follows the item's HasChildren value, so it is hidden
                // whenever that value is false.
                childrenIcon.SetBinding(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new Microsoft.Maui.Controls.Binding("HasChildren"));
                childrenIcon.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(5D));
                Microsoft.Maui.Controls.FontImageSource childrenGlyph = new global::Microsoft.Maui.Controls.FontImageSource();
                childrenGlyph.SetValue(Microsoft.Maui.Controls.FontImageSource.ColorProperty, LookupResource("Primary"));
                childrenGlyph.SetValue(Microsoft.Maui.Controls.FontImageSource.FontFamilyProperty, "MaterialDesignIcons");
                // The glyph is drawn from the MaterialDesignIcons font family, which must be
                // registered under that alias for the icon to render as intended.
                childrenGlyph.SetValue(Microsoft.Maui.Controls.FontImageSource.GlyphProperty, "󰑂");
                childrenGlyph.SetValue(Microsoft.Maui.Controls.FontImageSource.SizeProperty, 32D);
                childrenIcon.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, childrenGlyph);
                grid.Children.Add(childrenIcon);

                // The grid is attached as the border's single content only after all of its
                // children have been added, and the border is what callers receive.
                border.SetValue(Microsoft.Maui.Controls.Border.ContentProperty, grid);
                return border;
            }

            /// <summary>
            /// Resolves a resource key for the template without relying on the element tree, which
            /// does not exist yet while the elements are being built.
            /// </summary>
            private object LookupResource(string key) {
                // root is checked first, so an entry there overrides an application resource with
                // the same key.
                if (root != null && root.TryGetValue(key, out object value))
                    return value;
                Microsoft.Maui.Controls.Application application = Microsoft.Maui.Controls.Application.Current;
                // Application.Current can be null when no application object exists, and this
                // check avoids dereferencing it in that case.
                if (application != null && application.Resources.TryGetValue(key, out value))
                    return value;
                // Returning null instead of throwing lets the template still build when a key is
                // missing, leaving that property at null.
                return null;
            }
        }
    }
}
