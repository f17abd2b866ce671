/*
 * Shows the import/export view model in a Shell page with animated presentation and no tab bar. On
 * appearing it loads the page's delayed form, and it passes back presses the base class leaves
 * unhandled to the documentation view model's back command.
 */
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class ImportExportPage : TallevioContentPage
{
    public ImportExportPage(ImportExportViewModel importExportViewModel)
    {
        InitializeComponent();

        Shell.SetPresentationMode(this, PresentationMode.Animated);
        Shell.SetTabBarIsVisible(this, false);

        ViewModel = importExportViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The form is in a delayed view (ImportExportPage.Layout.cs), loaded once the page appears, as
        // on the other documentation pages.
        MainThread.BeginInvokeOnMainThread(() => CurrentDelayedContentView.LoadView());
    }

    protected override bool OnBackButtonPressed()
    {
        var handled = base.OnBackButtonPressed();
        if (!handled && ViewModel is BaseDocumentationViewModel documentationViewModel)
        {
            documentationViewModel.BackPressedCommand.Execute(null);
        }
        // Returning true stops the platform's own back navigation, so leaving the page rests on
        // the back command.
        return true;
    }
}
