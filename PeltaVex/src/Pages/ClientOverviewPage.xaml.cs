/*
 * Code-behind for a client overview page that sizes its tab headers and additional-info border to
 * the screen orientation. The constructor sets the view model, the document item template and four
 * label bindings. Size-change handlers, attached only while the page is visible, split the tab
 * view's size four ways, push header dimensions into the view model and then resize the border.
 * Portrait puts tabs on top at a fixed height; landscape puts them on the left.
 */
using Microsoft.Maui.Layouts;
using Mopups.Services;
using PeltaVex.Controls;
using PeltaVex.Core.Models.Lookups;
using PeltaVex.Core.ViewModels;
using PeltaVex.Modals;
using PeltaVex.Pages.Base;
using UraniumUI.Material.Controls;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage
{
    /// <summary>
    /// The tab view's width or height is divided by this to get one header's share.
    /// </summary>
    private const int UTILIZED_TAB_HEADER_COUNT = 4;

    private int MIN_TAB_HEADER_ITEM_HEIGHT = 110;
    private int DEFAULT_TAB_HEADER_ITEM_WIDTH = 200;

    public ClientOverviewPage(ClientOverviewViewModel clientOverviewViewModel)
    {
        InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        ViewModel = clientOverviewViewModel;

        DocumentsCollectionView.ItemTemplate = new DataTemplate(CreateDocumentItem);
        Ext5Label.SetBinding(Label.TextProperty, CreateExt5Binding());
        Ext6Label.SetBinding(Label.TextProperty, CreateExt6Binding());
        Ext7Label.SetBinding(Label.TextProperty, CreateExt7Binding());
        Ext8Label.SetBinding(Label.TextProperty, CreateExt8Binding());
    }

    private void MainTabViewOnSizeChanged(object sender, EventArgs e)
    {
        // Either dimension being positive is enough, so a width of 800 with height 0 still gives
        // tabWidth 200 and tabHeight 0.
        if (MainTabView.Height > 0 || MainTabView.Width > 0)
        {
            int tabWidth = (int)MainTabView.Width / UTILIZED_TAB_HEADER_COUNT;
            int tabHeight = (int)MainTabView.Height / UTILIZED_TAB_HEADER_COUNT;

            UpdateTabViewLayout(tabWidth, tabHeight);
            UpdateTabViewContent();
        }
    }

    private void MainVerticalStackLayoutOnSizeChanged(object sender, EventArgs e) { UpdateTabViewContent(); }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Removing before adding keeps repeated appearances from attaching each handler twice.
        MainTabView.SizeChanged -= MainTabViewOnSizeChanged;
        MainTabView.SizeChanged += MainTabViewOnSizeChanged;
        MainVerticalStackLayout.SizeChanged -= MainVerticalStackLayoutOnSizeChanged;
        MainVerticalStackLayout.SizeChanged += MainVerticalStackLayoutOnSizeChanged;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Detaching here stops layout changes on a hidden page from updating the view model.
        MainTabView.SizeChanged -= MainTabViewOnSizeChanged;
        MainVerticalStackLayout.SizeChanged -= MainVerticalStackLayoutOnSizeChanged;
    }

    private void UpdateTabViewLayout(int itemWidth, int itemHeight)
    {
        // Orientations other than portrait and landscape leave the header size and placement
        // unchanged.
        if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
        {
            ((ClientOverviewViewModel)ViewModel).TabHeaderItemWidth = itemWidth;
            ((ClientOverviewViewModel)ViewModel).TabHeaderItemHeight = MIN_TAB_HEADER_ITEM_HEIGHT;
            MainTabView.TabPlacement = TabViewTabPlacement.Top;
        }
        else if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
        {
            ((ClientOverviewViewModel)ViewModel).TabHeaderItemWidth = DEFAULT_TAB_HEADER_ITEM_WIDTH;
            ((ClientOverviewViewModel)ViewModel).TabHeaderItemHeight = Math.Max(MIN_TAB_HEADER_ITEM_HEIGHT, itemHeight);
            MainTabView.TabPlacement = TabViewTabPlacement.Left;
        }
    }

    private void UpdateTabViewContent()
    {
        if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
        {
            // do not set any height 
            AdditionalInfoTitledBorder.HeightRequest = -1;
        }
        else if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
        {
            // The border stretches to the taller of the tab view and the stack layout.
            AdditionalInfoTitledBorder.HeightRequest = Math.Max(MainTabView.Height, MainVerticalStackLayout.Height);
        }
    }

    private async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e) { }
}
