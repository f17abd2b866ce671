/*
 * Hosts a progress page for access documentation, shown through Shell without animation and with
 * the tab bar hidden; hardware back presses not handled by the base page go to the view model's
 * back command.
 */
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class AccessDocumentationProgressPage : TallevioContentPage

{
    public AccessDocumentationProgressPage(AccessDocumentationProgressViewModel progressViewModel)
    {
        InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        
        ViewModel = progressViewModel;
    }

    protected override bool OnBackButtonPressed()
    {

        // A false result means the base page did not handle the press.
        if (!base.OnBackButtonPressed())
        {
            if (ViewModel is BaseDocumentationViewModel documentationViewModel)
            {
                documentationViewModel.BackPressedCommand.Execute(null);
            }
        }
        // Returning true always blocks the default back navigation, even when the view model is
        // not a documentation view model.
        return true;
    }
}
