/*
 * Builds the page's views in code: a Shell title view with client name, id and add button, a title
 * bar, a vital-values list inside a DelayedView, and a busy overlay, all bound by path to the
 * binding context.
 */
#pragma warning disable
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace PeltaVex.Pages.CareDocumentation;

partial class VitalValuesListPage : global::PeltaVex.Pages.Base.TallevioContentPage
{
	// The named views of the page; InitializeComponent builds them.
	private Sharpnado.Tabs.DelayedView DelayedContentView;
	private CollectionView CurrentCollectionView;

	/// <summary>
	/// The busy overlay is added last, so it draws above the list in row 1.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("DelayedContentView")]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("CurrentCollectionView")]
	private void InitializeComponent()
	{
		var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);

		IsBusy = false;
		// The item template (LoadDataTemplate) takes its converters and styles from the page's Resources.
		Resources.MergedDictionaries.Add(Application.Current.Resources);

		var backButtonBehavior = new BackButtonBehavior();
		backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "BackPressedCommand");
		Shell.SetBackButtonBehavior(this, backButtonBehavior);

		var titleGrid = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(new GridLength(40)),
			},
			RowDefinitions =
			{
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Auto),
			},
		};

		var clientNameLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Fill,
			HorizontalTextAlignment = TextAlignment.Start,
			Style = FindStaticResource("Headline") as Style,
			MaxLines = 1,
			LineBreakMode = LineBreakMode.TailTruncation,
			TextColor = Colors.White,
			VerticalOptions = LayoutOptions.Fill,
			VerticalTextAlignment = TextAlignment.End,
		};
		Grid.SetRow(clientNameLabel, 0);
		clientNameLabel.SetBinding(Label.TextProperty, "CurrentClient.Fullname");
		titleGrid.Children.Add(clientNameLabel);

		var clientIdLabel = new Label
		{
			FontAutoScalingEnabled = true,
			HorizontalOptions = LayoutOptions.Fill,
			HorizontalTextAlignment = TextAlignment.Start,
			Margin = new Thickness(0, 0, 0, 5),
			Style = FindStaticResource("MicroLabelStyle") as Style,
			TextColor = Colors.White,
			VerticalOptions = LayoutOptions.Fill,
			VerticalTextAlignment = TextAlignment.Start,
		};
		Grid.SetRow(clientIdLabel, 1);
		clientIdLabel.SetBinding(Label.TextProperty, "CurrentClient.IdString");
		titleGrid.Children.Add(clientIdLabel);

		var imageButton = new ImageButton
		{
			Margin = new Thickness(5, 0),
			Padding = new Thickness(4),
			VerticalOptions = LayoutOptions.Center,
			WidthRequest = 40,
			Source = new FontImageSource
			{
				Color = Colors.White,
				FontFamily = "MaterialDesignIcons",
				Glyph = "\U000F0415",
				Size = 48,
			},
		};
		imageButton.SetBinding(ImageButton.CommandProperty, "OpenAddVitalValuesViewCommand");
		imageButton.SetBinding(VisualElement.IsVisibleProperty, "CanAddItems");
		Grid.SetColumn(imageButton, 1);
		Grid.SetRowSpan(imageButton, 2);
		titleGrid.Children.Add(imageButton);

		Shell.SetTitleView(this, titleGrid);

		var rootGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(new GridLength(40)),
				new RowDefinition(GridLength.Star),
			},
		};

		var contentView = new ContentView();
		if (FindStaticResource("PrimaryDark") is Color primaryDark)
			contentView.BackgroundColor = primaryDark;

		var titleLabel = new Label
		{
			FontAutoScalingEnabled = true,
			Style = FindStaticResource("MainTitleLabelStyle") as Style,
			Text = global::PeltaVex.Core.Localization.AppResources.vitalvalues_title,
		};
		contentView.Content = titleLabel;
		rootGrid.Children.Add(contentView);

		var delayedView = new global::Sharpnado.Tabs.DelayedView
		{
			Animate = false,
			DelayInMilliseconds = 0,
			UseActivityIndicator = false,
			StyleId = "DelayedContentView",
		};
		Grid.SetRow(delayedView, 1);
		nameScope.RegisterName("DelayedContentView", delayedView);

		var collectionView = new CollectionView
		{
			Margin = new Thickness(5),
			SelectionMode = SelectionMode.None,
			EmptyViewTemplate = FindStaticResource("CollectionEmptyViewTemplate") as DataTemplate,
			VerticalOptions = LayoutOptions.Fill,
			StyleId = "CurrentCollectionView",
			ItemTemplate = new DataTemplate(LoadDataTemplate),
		};
		nameScope.RegisterName("CurrentCollectionView", collectionView);
		collectionView.SetBinding(ItemsView.ItemsSourceProperty, "VitalValuesList");

		DelayedContentView = delayedView;
		CurrentCollectionView = collectionView;

		delayedView.View = collectionView;
		rootGrid.Children.Add(delayedView);

		var busyOverlay = new Grid();
		if (FindStaticResource("LightShadow") is Color lightShadow)
			busyOverlay.BackgroundColor = lightShadow;
		Grid.SetRow(busyOverlay, 1);
		busyOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

		var activityIndicator = new ActivityIndicator
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
		};
		activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
		busyOverlay.Children.Add(activityIndicator);
		rootGrid.Children.Add(busyOverlay);

		Content = rootGrid;
	}

	/// <summary>
	/// Checks the page's resources, then the application's; a miss returns null, so the callers'
	/// "as" casts and "is" checks keep the control's defaults.
	/// </summary>
	private object FindStaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
