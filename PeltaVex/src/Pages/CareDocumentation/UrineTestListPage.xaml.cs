/*
 * Hosts the urine test list view model on a page shown without animation and with the tab bar
 * hidden, loads its delayed content view whenever it appears, and hands the hardware back button
 * to the view model.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation
{
	public partial class UrineTestListPage : TallevioContentPage
	{
		public UrineTestListPage(UrineTestListViewModel urineTestListViewModel)
		{
			InitializeComponent();
			Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
			Shell.SetTabBarIsVisible(this, false);
			ViewModel = urineTestListViewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			MainThread.BeginInvokeOnMainThread(() =>
			{
				DelayedContentView.LoadView();
			});
		}

		protected override bool OnBackButtonPressed()
		{
			if (ViewModel is BaseDocumentationViewModel documentationViewModel)
			{
				documentationViewModel.BackPressedCommand.Execute(null);
			}
			// Returning true stops the platform's own back navigation, even when the view model is
			// not a BaseDocumentationViewModel.
			return true;
		}

		private void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}
	}
}
