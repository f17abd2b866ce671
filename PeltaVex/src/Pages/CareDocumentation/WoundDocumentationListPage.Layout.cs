using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Sharpnado.Tabs;
using PeltaVex.Core.Localization;
using PeltaVex.Pages.Base;
namespace PeltaVex.Pages.CareDocumentation;
public partial class WoundDocumentationListPage : TallevioContentPage
{
	[GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
	[MemberNotNull("CurrentWoundDocumentationListPage")]
	[MemberNotNull("DelayedContentView")]
	[MemberNotNull("CurrentCollectionView")]
	private void InitializeComponent()
	{
		BackButtonBehavior backButtonBehavior = new BackButtonBehavior();
		Grid titleGrid = new Grid();
		Label clientNameLabel = new Label();
		Label clientIdLabel = new Label();
		FontImageSource addButtonIcon = new FontImageSource();
		ImageButton addButton = new ImageButton();
		Grid pageGrid = new Grid();
		ContentView titleContainer = new ContentView();
		Label titleLabel = new Label();
		ContentView woundNumberContainer = new ContentView();
		Label woundNumberLabel = new Label();
		MultiBinding woundNumberBinding = new MultiBinding();
		DelayedView delayedView = new DelayedView();
		CollectionView collectionView = new CollectionView();
		DataTemplate itemTemplate = new DataTemplate();
		Grid busyGrid = new Grid();
		ActivityIndicator activityIndicator = new ActivityIndicator();

		NameScope nameScope = NameScope.GetNameScope(this) as NameScope ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);
		((INameScope)nameScope).RegisterName("CurrentWoundDocumentationListPage", this);
		if (StyleId == null)
		{
			StyleId = "CurrentWoundDocumentationListPage";
		}
		((INameScope)nameScope).RegisterName("DelayedContentView", delayedView);
		if (delayedView.StyleId == null)
		{
			delayedView.StyleId = "DelayedContentView";
		}
		((INameScope)nameScope).RegisterName("CurrentCollectionView", collectionView);
		if (collectionView.StyleId == null)
		{
			collectionView.StyleId = "CurrentCollectionView";
		}
		CurrentWoundDocumentationListPage = this;
		DelayedContentView = delayedView;
		CurrentCollectionView = collectionView;

		IsBusy = false;
		backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "BackPressedCommand");
		Shell.SetBackButtonBehavior(this, backButtonBehavior);

		titleGrid.ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(new GridLength(40.0)));
		titleGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto));

		Grid.SetRow(clientNameLabel, 0);
		clientNameLabel.HorizontalOptions = LayoutOptions.Fill;
		clientNameLabel.HorizontalTextAlignment = TextAlignment.Start;
		clientNameLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("Headline"));
		clientNameLabel.SetBinding(Label.TextProperty, "CurrentClient.Fullname");
		clientNameLabel.MaxLines = 1;
		clientNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
		clientNameLabel.TextColor = Colors.White;
		clientNameLabel.VerticalOptions = LayoutOptions.Fill;
		clientNameLabel.VerticalTextAlignment = TextAlignment.End;
		titleGrid.Children.Add(clientNameLabel);

		clientIdLabel.FontAutoScalingEnabled = true;
		Grid.SetRow(clientIdLabel, 1);
		clientIdLabel.HorizontalOptions = LayoutOptions.Fill;
		clientIdLabel.HorizontalTextAlignment = TextAlignment.Start;
		clientIdLabel.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
		clientIdLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("MicroLabelStyle"));
		clientIdLabel.SetBinding(Label.TextProperty, "CurrentClient.IdString");
		clientIdLabel.TextColor = Colors.White;
		clientIdLabel.VerticalOptions = LayoutOptions.Fill;
		clientIdLabel.VerticalTextAlignment = TextAlignment.Start;
		titleGrid.Children.Add(clientIdLabel);

		addButton.SetBinding(ImageButton.CommandProperty, "OpenAddWoundDocumentationViewCommand");
		Grid.SetColumn(addButton, 1);
		Grid.SetRowSpan(addButton, 2);
		addButton.Margin = new Thickness(5.0, 0.0);
		addButton.Padding = new Thickness(4.0);
		addButton.VerticalOptions = LayoutOptions.Center;
		addButton.SetBinding(VisualElement.IsVisibleProperty, "CanAddItems");
		addButton.WidthRequest = 40.0;
		addButtonIcon.Color = Colors.White;
		addButtonIcon.FontFamily = "MaterialDesignIcons";
		addButtonIcon.Glyph = "\uDB81\uDC15";
		addButtonIcon.Size = 48.0;
		addButton.Source = addButtonIcon;
		titleGrid.Children.Add(addButton);
		Shell.SetTitleView(this, titleGrid);

		pageGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(new GridLength(40.0)), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star));

		titleContainer.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("PrimaryDark"));
		titleLabel.FontAutoScalingEnabled = true;
		titleLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("MainTitleLabelStyle"));
		titleLabel.Text = AppResources.wounddocu_title;
		titleContainer.Content = titleLabel;
		pageGrid.Children.Add(titleContainer);

		woundNumberContainer.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("PrimaryLight"));
		Grid.SetRow(woundNumberContainer, 1);
		woundNumberContainer.SetBinding(VisualElement.IsVisibleProperty, "IsHistoryView");
		woundNumberContainer.Padding = new Thickness(10.0, 4.0);
		woundNumberLabel.FontAutoScalingEnabled = true;
		woundNumberLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("MicroLabelStyle"));
		woundNumberLabel.TextColor = Colors.White;
		woundNumberBinding.StringFormat = "{0} {1}";
		woundNumberBinding.Bindings.Add(new Binding(".", source: AppResources.wounddocu_woundnumber));
		woundNumberBinding.Bindings.Add(new Binding("SelectedWoundNr"));
		woundNumberLabel.SetBinding(Label.TextProperty, woundNumberBinding);
		woundNumberContainer.Content = woundNumberLabel;
		pageGrid.Children.Add(woundNumberContainer);

		delayedView.SetValue(ALazyView.AnimateProperty, false);
		delayedView.DelayInMilliseconds = 0;
		Grid.SetRow(delayedView, 2);
		delayedView.SetValue(ALazyView.UseActivityIndicatorProperty, false);

		collectionView.SetValue(ItemsView.EmptyViewTemplateProperty, GetStaticResource("CollectionEmptyViewTemplate"));
		collectionView.ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems;
		collectionView.SetBinding(ItemsView.ItemsSourceProperty, "DisplayedList");
		collectionView.Margin = new Thickness(5.0);
		collectionView.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedWoundDocumentation");
		collectionView.SelectionChanged += CollectionView_OnSelectionChanged;
		collectionView.SelectionMode = SelectionMode.Single;
		collectionView.VerticalOptions = LayoutOptions.Fill;
		ItemTemplateLoader itemTemplateLoader = new ItemTemplateLoader();
		itemTemplateLoader.parentValues = new object[] { itemTemplate, collectionView, delayedView, pageGrid, this };
		itemTemplateLoader.root = this;
		itemTemplate.LoadTemplate = itemTemplateLoader.LoadDataTemplate;
		collectionView.ItemTemplate = itemTemplate;
		delayedView.SetValue(DelayedView.ViewProperty, collectionView);
		pageGrid.Children.Add(delayedView);

		busyGrid.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("LightShadow"));
		Grid.SetRow(busyGrid, 2);
		busyGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
		activityIndicator.HorizontalOptions = LayoutOptions.Center;
		activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
		activityIndicator.VerticalOptions = LayoutOptions.Center;
		busyGrid.Children.Add(activityIndicator);
		pageGrid.Children.Add(busyGrid);

		Content = pageGrid;
	}

	private object GetStaticResource(string key)
	{
		if (Resources.TryGetValue(key, out object value))
		{
			return value;
		}
		return Application.Current.Resources[key];
	}
}
