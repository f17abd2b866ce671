/*
 * Shows a list of care plannings without tab bar or animated presentation, sends the hardware back
 * button to the view model, and opens details for a tapped item.
 */
using Microsoft.Maui.Controls.Shapes;

namespace PeltaVex.Pages.CareDocumentation;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.Form.SHOs;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Pages.Base;

public partial class CarePlanningListPage : TallevioContentPage
{
	public CarePlanningListPage(CarePlanningListViewModel carePlanningListViewModel)
	{
		InitializeComponent();
		Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
		Shell.SetTabBarIsVisible(this, false);
		ViewModel = carePlanningListViewModel;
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
		if (ViewModel is BaseDocumentationViewModel vm)
		{
			vm.BackPressedCommand.Execute(null);
		}
		// Returning true consumes the back press in every case, so the system never navigates back
		// by itself.
		return true;
	}
	
	private async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (BindingContext is CarePlanningListViewModel vm)
		{
			var currentCollectionView = (CollectionView)sender;
			
			try
			{
				// Blocks further selections while the details command is awaited; finally
				// re-enables the list even if it throws.
				currentCollectionView.IsEnabled = false;
			
				// A cleared selection yields null here and is ignored.
				if (e.CurrentSelection?.FirstOrDefault() is CarePlanning cp)
				{
					if (vm.ShowCarePlanningDetailsCommand.CanExecute(cp))
					{
						await vm.ShowCarePlanningDetailsCommand.ExecuteAsync(cp);
					}
				}
			}
			finally
			{
				currentCollectionView.IsEnabled = true;
			}
		}
	}
}
