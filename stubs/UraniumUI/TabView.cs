// Stand-in for UraniumUI.Material's TabView (the package is not served here), written from the
// app's calls only: ClientOverviewPage's code reads MainTabView's Width/Height/SizeChanged and
// sets TabPlacement to TabViewTabPlacement.Top or .Left. The page's XAML names the tab view but
// does not hold it yet, so the tabs are given as TabItems (Title and Content or ContentTemplate).
//
// The view is a Grid of a strip of tab headers (a Button per tab, or TabHeaderItemTemplate's view)
// and the selected tab's content; TabPlacement puts the strip above, below, left or right.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace UraniumUI.Material.Controls
{
    public enum TabViewTabPlacement
    {
        Top,
        Bottom,
        Left,
        Right,
    }

    [ContentProperty(nameof(Content))]
    public class TabItem : BindableObject
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(TabItem), null);

        public static readonly BindableProperty ContentProperty = BindableProperty.Create(
            nameof(Content), typeof(View), typeof(TabItem), null);

        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(
            nameof(ContentTemplate), typeof(DataTemplate), typeof(TabItem), null);

        public static readonly BindableProperty DataProperty = BindableProperty.Create(
            nameof(Data), typeof(object), typeof(TabItem), null);

        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected), typeof(bool), typeof(TabItem), false);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// Makes the content the first time the tab is shown (when Content is not given).
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        /// <summary>
        /// Anything the app keeps with the tab.
        /// </summary>
        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            internal set => SetValue(IsSelectedProperty, value);
        }

        internal View GetOrCreateContent()
        {
            if (Content == null && ContentTemplate != null)
            {
                Content = ContentTemplate.CreateContent() as View;
            }
            return Content;
        }
    }

    [ContentProperty(nameof(Items))]
    public class TabView : Grid
    {
        public static readonly BindableProperty TabPlacementProperty = BindableProperty.Create(
            nameof(TabPlacement), typeof(TabViewTabPlacement), typeof(TabView), TabViewTabPlacement.Top,
            propertyChanged: (b, _, _) => ((TabView)b).Arrange());

        public static readonly BindableProperty SelectedTabProperty = BindableProperty.Create(
            nameof(SelectedTab), typeof(TabItem), typeof(TabView), null, BindingMode.TwoWay,
            propertyChanged: (b, _, _) => ((TabView)b).ShowSelectedTab());

        public static readonly BindableProperty TabHeaderItemTemplateProperty = BindableProperty.Create(
            nameof(TabHeaderItemTemplate), typeof(DataTemplate), typeof(TabView), null,
            propertyChanged: (b, _, _) => ((TabView)b).BuildHeaders());

        private readonly StackLayout _headers = new() { Spacing = 0 };
        private readonly ContentView _contentHost = new();

        public TabView()
        {
            var items = new ObservableCollection<TabItem>();
            items.CollectionChanged += OnItemsChanged;
            Items = items;
            Children.Add(_headers);
            Children.Add(_contentHost);
            Arrange();
        }

        public IList<TabItem> Items { get; }

        public TabViewTabPlacement TabPlacement
        {
            get => (TabViewTabPlacement)GetValue(TabPlacementProperty);
            set => SetValue(TabPlacementProperty, value);
        }

        public TabItem SelectedTab
        {
            get => (TabItem)GetValue(SelectedTabProperty);
            set => SetValue(SelectedTabProperty, value);
        }

        /// <summary>
        /// The view of each tab's header; its BindingContext is the TabItem. A Button with the
        /// tab's Title when not set.
        /// </summary>
        public DataTemplate TabHeaderItemTemplate
        {
            get => (DataTemplate)GetValue(TabHeaderItemTemplateProperty);
            set => SetValue(TabHeaderItemTemplateProperty, value);
        }

        public event EventHandler SelectedTabChanged;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
            {
                SetInheritedBindingContext(item, BindingContext);
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.NewItems?.OfType<TabItem>() ?? [])
            {
                SetInheritedBindingContext(item, BindingContext);
            }
            if (SelectedTab == null || !Items.Contains(SelectedTab))
            {
                SelectedTab = Items.FirstOrDefault();
            }
            BuildHeaders();
        }

        private void BuildHeaders()
        {
            _headers.Children.Clear();
            foreach (var item in Items)
            {
                View header;
                if (TabHeaderItemTemplate?.CreateContent() is View templated)
                {
                    templated.BindingContext = item;
                    var tab = item;
                    templated.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedTab = tab) });
                    header = templated;
                }
                else
                {
                    var button = new Button { BindingContext = item };
                    button.SetBinding(Button.TextProperty, new Binding(nameof(TabItem.Title)));
                    var tab = item;
                    button.Clicked += (_, _) => SelectedTab = tab;
                    header = button;
                }
                _headers.Children.Add(header);
            }
        }

        private void ShowSelectedTab()
        {
            foreach (var item in Items)
            {
                item.IsSelected = item == SelectedTab;
            }
            _contentHost.Content = SelectedTab?.GetOrCreateContent();
            SelectedTabChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Arrange()
        {
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            var placement = TabPlacement;
            var vertical = placement is TabViewTabPlacement.Left or TabViewTabPlacement.Right;
            _headers.Orientation = vertical ? StackOrientation.Vertical : StackOrientation.Horizontal;
            var headersFirst = placement is TabViewTabPlacement.Top or TabViewTabPlacement.Left;
            var headerIndex = headersFirst ? 0 : 1;
            var contentIndex = headersFirst ? 1 : 0;
            if (vertical)
            {
                ColumnDefinitions.Add(new ColumnDefinition(headersFirst ? GridLength.Auto : GridLength.Star));
                ColumnDefinitions.Add(new ColumnDefinition(headersFirst ? GridLength.Star : GridLength.Auto));
                SetRow((BindableObject)_headers, 0);
                SetRow((BindableObject)_contentHost, 0);
                SetColumn((BindableObject)_headers, headerIndex);
                SetColumn((BindableObject)_contentHost, contentIndex);
            }
            else
            {
                RowDefinitions.Add(new RowDefinition(headersFirst ? GridLength.Auto : GridLength.Star));
                RowDefinitions.Add(new RowDefinition(headersFirst ? GridLength.Star : GridLength.Auto));
                SetColumn((BindableObject)_headers, 0);
                SetColumn((BindableObject)_contentHost, 0);
                SetRow((BindableObject)_headers, headerIndex);
                SetRow((BindableObject)_contentHost, contentIndex);
            }
        }
    }
}
