using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation;

public partial class MedicationListPage : TallevioContentPage
{
	public MedicationListPage(MedicationListViewModel medicationListViewModel)
	{
        InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);   // Important: prevent other tabs from also being launched in modal
        Shell.SetTabBarIsVisible(this, false);
        ViewModel = medicationListViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Prevent blocking of UI when loading, due to tab lazy loading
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
        // Returning true consumes the back press, so the page never pops itself; navigation back
        // happens only if the documentation view model's command does it, and nothing happens when
        // ViewModel is not a BaseDocumentationViewModel.
        return true;
    }
}
