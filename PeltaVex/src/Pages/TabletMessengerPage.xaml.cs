/*
 * Chat page that opens without animation, hides the tab bar, binds the injected view model and
 * scrolls its message list to each newly added message.
 */
using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

public partial class TabletMessengerPage : TallevioContentPage
{
    public TabletMessengerPage(TabletMessengerViewModel tabletMessengerViewModel)
    {
        InitializeComponent();

        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        ViewModel = tabletMessengerViewModel;
        tabletMessengerViewModel.OnMessageAdded = message =>
        {
            // Runs the scroll on the UI thread, whichever thread raised the callback, and pins the
            // new message to the bottom without animation.
            MainThread.BeginInvokeOnMainThread(() => { ChatCollectionView.ScrollTo(message, position: ScrollToPosition.End, animate: false); });
        };
    }
}
