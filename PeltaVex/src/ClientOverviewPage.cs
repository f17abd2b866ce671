/*
 * Builds in code the visual for one document row: a rounded, bordered card showing the item's
 * name, a line with its size and last-modified value, and an icon column. Tapping the card runs
 * DownloadOrOpenFileCommand from the page's binding context, with the row's item as the parameter.
 * Which icon shows depends on the item's IsDownloaded flag. Colours and styles are fetched through
 * FindStaticResource, which checks the page's resources before the application's.
 */
namespace PeltaVex
{
	using CommunityToolkit.Maui.Converters;
	using Microsoft.Maui;
	using Microsoft.Maui.Controls;
	using Microsoft.Maui.Controls.Shapes;

	namespace Pages
	{
		public partial class ClientOverviewPage : PeltaVex.Pages.Base.TallevioContentPage
		{
			/// <summary>
			/// A key in the page's own dictionary takes precedence over the same key in the
			/// application's. A key missing from the page falls through to the
			/// Application.Current.Resources indexer.
			/// </summary>
			private object FindStaticResource(string key)
			{
				if (Resources.TryGetValue(key, out var value))
					return value;
				return Application.Current.Resources[key];
			}

			private Border CreateDocumentItem()
			{
				var border = new Border();
				border.Margin = new Thickness(0, 0, 0, 5);
				border.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("ItemBackground"));
				border.HeightRequest = 60;
				border.Padding = new Thickness(10, 5);
				border.SetValue(Border.StrokeProperty, FindStaticResource("Gray100"));
				border.StrokeThickness = 1;
				// Margin, Padding and HeightRequest are set locally above, and local values win
				// over setters of this style.
				border.SetValue(VisualElement.StyleProperty, FindStaticResource("ListItemBorderStyle"));
				border.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5, 5, 5, 5) };

				var tapGesture = new TapGestureRecognizer();
				// The binding source is the page rather than the row, so the command is read from
				// the page's BindingContext while each row's BindingContext stays the item.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DownloadOrOpenFileCommand", source: this));
				// "." passes the row's item itself as the command parameter.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				border.GestureRecognizers.Add(tapGesture);

				// The two star rows split the card height evenly between the name and the info
				// line. The Auto column sizes itself to the icons.
				var grid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection(
						new ColumnDefinition(GridLength.Star),
						new ColumnDefinition(GridLength.Auto)),
					RowDefinitions = new RowDefinitionCollection(
						new RowDefinition(GridLength.Star),
						new RowDefinition(GridLength.Star)),
					VerticalOptions = LayoutOptions.Center
				};

				var nameLabel = new Label
				{
					FontAutoScalingEnabled = true,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.Start
				};
				Grid.SetRow(nameLabel, 0);
				nameLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("SubHeadline"));
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				// A single line with tail truncation stops long names from growing past the fixed
				// 60-unit card height.
				nameLabel.MaxLines = 1;
				nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
				nameLabel.SetValue(Label.TextColorProperty, FindStaticResource("FontDark"));
				nameLabel.VerticalOptions = LayoutOptions.Center;
				grid.Children.Add(nameLabel);

				var infoLabel = new Label
				{
					FontAutoScalingEnabled = true,
					HorizontalOptions = LayoutOptions.Start
				};
				Grid.SetRow(infoLabel, 1);
				infoLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("MicroLabelStyle"));
				infoLabel.SetValue(Label.TextColorProperty, FindStaticResource("FontGray"));
				infoLabel.VerticalOptions = LayoutOptions.Start;
				// Joins the two bound values with " | ", so a Size of "12 KB" and a LastModified
				// of "yesterday" display as "12 KB | yesterday".
				var infoBinding = new MultiBinding { StringFormat = "{0} | {1}" };
				infoBinding.Bindings.Add(new Binding("Size"));
				infoBinding.Bindings.Add(new Binding("LastModified"));
				infoLabel.SetBinding(Label.TextProperty, infoBinding);
				grid.Children.Add(infoLabel);

				var downloadImage = new Image();
				Grid.SetColumn(downloadImage, 1);
				Grid.SetRowSpan(downloadImage, 2);
				downloadImage.HeightRequest = 40;
				// Both images share column 1 across both rows. This inverted binding and the plain
				// one below make only one image visible for any bool IsDownloaded.
				downloadImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloaded", converter: new InvertedBoolConverter()));
				downloadImage.Margin = new Thickness(2);
				downloadImage.VerticalOptions = LayoutOptions.Center;
				downloadImage.WidthRequest = 40;
				var downloadIcon = new FontImageSource();
				downloadIcon.SetValue(FontImageSource.ColorProperty, FindStaticResource("Primary"));
				downloadIcon.FontFamily = "MaterialDesignIcons";
				downloadIcon.Glyph = "\uDB85\uDC63";
				downloadIcon.Size = 24;
				downloadImage.Source = downloadIcon;
				grid.Children.Add(downloadImage);

				var openImage = new Image();
				Grid.SetColumn(openImage, 1);
				Grid.SetRowSpan(openImage, 2);
				openImage.HeightRequest = 40;
				openImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloaded"));
				openImage.Margin = new Thickness(2);
				openImage.VerticalOptions = LayoutOptions.Center;
				openImage.WidthRequest = 40;
				var openIcon = new FontImageSource();
				openIcon.SetValue(FontImageSource.ColorProperty, FindStaticResource("Primary"));
				openIcon.FontFamily = "MaterialDesignIcons";
				openIcon.Glyph = "\uDB82\uDDEE";
				openIcon.Size = 24;
				openImage.Source = openIcon;
				grid.Children.Add(openImage);

				// The bindings on this tree resolve only once the caller's list assigns an item as
				// the BindingContext.
				border.Content = grid;
				return border;
			}
		}
	}
}
