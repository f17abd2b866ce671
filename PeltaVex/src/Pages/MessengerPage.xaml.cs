/*
 * Builds the messenger page's XAML layout, uses the supplied MessengerViewModel as its view model,
 * and is shown by Shell without animation or a tab bar.
 */
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

public partial class MessengerPage : TallevioContentPage
{
    public MessengerPage(MessengerViewModel messengerViewModel)
    {
        InitializeComponent();
        ViewModel = messengerViewModel;
        // These Shell settings are attached to this page only, so other pages keep their own
        // presentation mode and tab bar.
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);
    }

    private async void SelectableItemsView_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
    }

}
