/*
 * Chat screen that binds the injected ChatViewModel, hides the Shell tab bar, disables navigation
 * animation and scrolls to each added message.
 */
namespace PeltaVex.Pages;

using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

public partial class ChatPage : TallevioContentPage
{
    public ChatPage(ChatViewModel chatViewModel)
	{
		this.InitializeComponent();

        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        this.ViewModel = chatViewModel;

        chatViewModel.OnMessageAdded = message =>
        {
            // Scrolling is sent to the main thread so the callback works whatever thread raises
            // it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.ChatCollectionView.ScrollTo(message, position: Microsoft.Maui.Controls.ScrollToPosition.End, animate: false);
            });
        };
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();

        DeviceDisplay.Current.MainDisplayInfoChanged += this.Current_MainDisplayInfoChanged;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Pairs with OnAppearing so the device-wide display event stops referencing this page once
        // it is hidden.
        DeviceDisplay.Current.MainDisplayInfoChanged -= this.Current_MainDisplayInfoChanged;
    }

    private async void Current_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
    {
    }
}
