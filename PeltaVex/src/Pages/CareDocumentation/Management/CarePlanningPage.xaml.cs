using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class CarePlanningPage : TallevioContentPage
{
    public CarePlanningPage(CarePlanningViewModel carePlanningViewModel)
    {
        InitializeComponent();

        Shell.SetPresentationMode(this, PresentationMode.ModalAnimated);
        Shell.SetTabBarIsVisible(this, false);

        ViewModel = carePlanningViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The form is in the delayed view of the code-built part (CarePlanningPage.Layout.cs), loaded as the list pages load theirs.
        MainThread.BeginInvokeOnMainThread(() => CurrentDelayedContentView.LoadView());
    }

    /// <summary>
    /// Always returns true, so the platform never closes the modal page itself; leaving it is up to
    /// the documentation view model's back command.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        bool shouldCallBaseBehavior = base.OnBackButtonPressed();

        // Handle back button press internally
        if (!shouldCallBaseBehavior)
        {
            // Only documentation view models react; with any other view model, back does nothing.
            if (ViewModel is BaseDocumentationViewModel documentationViewModel)
            {
                documentationViewModel.BackPressedCommand.Execute(null);
            }
        }

        return true; // Indicate that back button press was handled internally, prevent base behavior
    }
}
