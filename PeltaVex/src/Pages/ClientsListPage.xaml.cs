/*
 * Hosts a clients list page that takes its view model by injection, opens without animation and
 * with the Shell tab bar hidden, and loads its delayed content view each time the page appears.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages
{
    public partial class ClientsListPage : TallevioContentPage
    {
        public ClientsListPage(ClientsListViewModel clientsListViewModel)
        {
            InitializeComponent();
            Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
            Shell.SetTabBarIsVisible(this, false);
            ViewModel = clientsListViewModel;
        }

        private async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not only the first, and the load is routed through
            // the main thread so the view is built on the UI thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DelayedContentView.LoadView();
            });
        }
    }
}
