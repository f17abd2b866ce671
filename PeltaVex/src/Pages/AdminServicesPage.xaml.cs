using PeltaVex.Core.ViewModels;


namespace PeltaVex.Pages;

public partial class AdminServicesPage : PeltaVex.Pages.Base.TallevioContentPage
{
    public AdminServicesPage(AdminServicesViewModel adminServicesViewModel)
    {
        InitializeComponent();
        
        // Shows the page modally and hides the tab bar while it is open.
        Shell.SetPresentationMode(this, PresentationMode.ModalAnimated);
        Shell.SetTabBarIsVisible(this, false);

        // Set view model
        ViewModel = adminServicesViewModel;
    }

    private void CurrentOnMainDisplayInfoChanged(object sender, Microsoft.Maui.Devices.DisplayInfoChangedEventArgs e)
    {
        // Re-layout the UI based in the orientation:
        MoveFilterGrid();
    }
    
    private void MoveFilterGrid()
    {
        var orientation = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Orientation;

        // Remove from both grids first
        TitleGrid.Remove(FilterGrid);
        // Removing from both parents first keeps FilterGrid in only one layout at a time, since a
        // view cannot be added to a second parent while it still belongs to the first.
        MainGrid.Remove(FilterGrid);

        if (orientation == Microsoft.Maui.Devices.DisplayOrientation.Portrait)
        {
            // Portrait → put it in MainGrid, spanning a single row
            Grid.SetRowSpan(FilterGrid, 1);
            // FilterGrid sets no Grid.Row, so in MainGrid it takes row 0, above the list.
            MainGrid.Add(FilterGrid);
        }
        else
        {
            // Landscape → put it in TitleGrid, spanning both rows
            Grid.SetRowSpan(FilterGrid, 2);
            TitleGrid.Add(FilterGrid);
        }
    }
    
    protected override void OnAppearing()
    {
        base.OnAppearing();
        
        // The XAML places FilterGrid in MainGrid, which already suits portrait, so only other
        // orientations need moving on appear.
        if (Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Orientation != Microsoft.Maui.Devices.DisplayOrientation.Portrait)
        {
             // This call is to restore FilterGrid position in case of system refresh (for example during change tab)
             MoveFilterGrid(); 
        }
        
        // Subscribe to orientation change events
        Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfoChanged += CurrentOnMainDisplayInfoChanged;
    }

    /// <summary>
    /// Detaching the handler here stops orientation changes from re-laying out this page while
    /// another page is shown.
    /// </summary>
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        
        // Unsubscribe to orientation change events
        Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfoChanged -= CurrentOnMainDisplayInfoChanged;
    }
    
    private async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }
    
    
}
