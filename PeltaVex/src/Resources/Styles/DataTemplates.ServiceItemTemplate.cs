/*
 * Builds the visual tree for one list item bound to a Service, in code: a rounded, bordered card
 * holding a two-row grid. The left column shows KkPos across both rows, with a thin vertical line
 * at its right edge. The right column shows Name in bold above Basis. All colors and styles come
 * through GetStaticResource, which checks root first and then the application's resources. The
 * bindings use relative paths, so each item's BindingContext supplies the text.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Resources.Styles;

public partial class DataTemplates : ResourceDictionary
{
	private sealed partial class ServiceItemTemplate
	{
		/// <summary>
		/// Each call creates a fresh Border and children, so every item gets its own tree. The
		/// bindings resolve once the list assigns the item as BindingContext.
		/// </summary>
		internal object LoadDataTemplate()
		{
			var border = new Border();
			border.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 0.0, 5.0));
			border.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("ItemBackground"));
			border.SetValue(VisualElement.MinimumHeightRequestProperty, 60.0);
			border.SetValue(Border.PaddingProperty, new Thickness(10.0, 5.0));
			border.SetValue(Border.StrokeProperty, GetStaticResource("Gray100"));
			border.SetValue(Border.StrokeThicknessProperty, 1.0);
			// The Style is applied after the local values above, and in MAUI local values outrank
			// style setters. So ListItemBorderStyle can only fill properties not already set here.
			border.SetValue(VisualElement.StyleProperty, GetStaticResource("ListItemBorderStyle"));
			border.SetValue(Border.StrokeShapeProperty, new RoundRectangle { CornerRadius = new CornerRadius(5.0, 5.0, 5.0, 5.0) });

			// Column 0 is a fixed 60 units for the position, and column 1 takes the rest of the
			// width. The two star rows split the height equally between Name and Basis.
			var grid = new Grid
			{
				ColumnDefinitions = { new ColumnDefinition(new GridLength(60)), new ColumnDefinition(GridLength.Star) },
				RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star) },
				RowSpacing = 5.0,
				VerticalOptions = LayoutOptions.Center
			};

			var positionLabel = new Label
			{
				FontAutoScalingEnabled = true,
				HorizontalOptions = LayoutOptions.Start
			};
			Grid.SetRow(positionLabel, 0);
			Grid.SetRowSpan(positionLabel, 2);
			positionLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("MediumLabelStyle"));
			positionLabel.SetBinding(Label.TextProperty, new Binding(nameof(Service.KkPos)));
			positionLabel.SetValue(Label.TextColorProperty, GetStaticResource("FontGray"));
			positionLabel.VerticalOptions = LayoutOptions.Center;
			grid.Children.Add(positionLabel);

			// No column is set, so the line sits in column 0 next to the position. End alignment
			// with a width of 1 draws it at that column's right edge, which divides position from
			// name.
			var separator = new BoxView();
			separator.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("FontDark"));
			Grid.SetRowSpan(separator, 2);
			separator.HorizontalOptions = LayoutOptions.End;
			separator.Margin = new Thickness(5.0, 2.0);
			separator.WidthRequest = 1.0;
			grid.Children.Add(separator);

			var nameLabel = new Label
			{
				FontAutoScalingEnabled = true,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start
			};
			Grid.SetColumn(nameLabel, 1);
			Grid.SetRow(nameLabel, 0);
			nameLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("SubHeadline"));
			nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(Service.Name)));
			nameLabel.SetValue(Label.TextColorProperty, GetStaticResource("FontDark"));
			nameLabel.VerticalOptions = LayoutOptions.Center;
			grid.Children.Add(nameLabel);

			var basisLabel = new Label
			{
				FontAutoScalingEnabled = true,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start
			};
			Grid.SetColumn(basisLabel, 1);
			Grid.SetRow(basisLabel, 1);
			basisLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("MediumLabelStyle"));
			basisLabel.SetBinding(Label.TextProperty, new Binding(nameof(Service.Basis)));
			basisLabel.SetValue(Label.TextColorProperty, GetStaticResource("FontGray"));
			basisLabel.VerticalOptions = LayoutOptions.Start;
			grid.Children.Add(basisLabel);

			border.Content = grid;
			return border;
		}

		/// <summary>
		/// A key found in root wins over the application resources. When neither has the key, or
		/// Application.Current is null, this throws, so a missing key fails while the template is
		/// built rather than showing a blank value.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (root is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
