/*
 * Shows a page bound to an injected vital-values view model, presented without animation and with
 * the tab bar hidden, which routes the back button to the view model and loads its delayed content
 * after appearing.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Models.Patients.CareDocumenation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation
{
    public partial class VitalValuesListPage : TallevioContentPage
    {
        public VitalValuesListPage(
            VitalValuesListViewModel vitalValuesListViewModel
        )
        {
            InitializeComponent();

            Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
            Shell.SetTabBarIsVisible(this, false);
            ViewModel = vitalValuesListViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            if (ViewModel is BaseDocumentationViewModel bdvm)
                bdvm.BackPressedCommand.Execute(null);

            // Always consuming the press means back navigation happens only through the view
            // model's command; any other view model leaves back doing nothing.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Queuing the load lets OnAppearing return before LoadView runs.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DelayedContentView.LoadView();
            });
        }
    }
}
