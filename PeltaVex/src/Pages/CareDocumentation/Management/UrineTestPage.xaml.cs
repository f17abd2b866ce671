/*
 * Shows the urine test view model in a Shell page that animates in without a tab bar and loads its
 * delayed content once the page appears. If the base handler does not take the back button, the
 * view model's back command does.
 */
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace PeltaVex.Pages.CareDocumentation.Management
{
    public partial class UrineTestPage : TallevioContentPage
    {
        public UrineTestPage(UrineTestViewModel urineTestViewModel)
        {
            InitializeComponent();

            Shell.SetPresentationMode(this, PresentationMode.Animated);
            Shell.SetTabBarIsVisible(this, false);

            ViewModel = urineTestViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CurrentDelayedContentView.LoadView();

            });
        }
        protected override bool OnBackButtonPressed()
        {
            var result = base.OnBackButtonPressed();
            if (!result)
            {
                // Other view model types get no back handling.
                if (ViewModel is BaseDocumentationViewModel viewmodel)
                {
                    viewmodel.BackPressedCommand.Execute(null);
                }
            }

            // Returning true in every case stops the platform's own back navigation.
            return true;
        }
    }
}
