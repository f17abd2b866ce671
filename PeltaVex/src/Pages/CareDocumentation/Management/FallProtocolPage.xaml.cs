/*
 * Presents the fall protocol view model on a page shown without animation or tab bar, and sends
 * hardware back presses the base page leaves unhandled to the documentation view model's back
 * command.
 */
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;
using PeltaVex.Core.ViewModels.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class FallProtocolPage : TallevioContentPage
{
    public FallProtocolPage(FallProtocolViewModel fallProtocolViewModel)
    {
        InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible (this, false);
        ViewModel = fallProtocolViewModel;
    }

    protected override bool OnBackButtonPressed()
    {
        var handled = base.OnBackButtonPressed();

        if (!handled)
        {
            // A view model of another type gets no back command here.
            if (ViewModel is BaseDocumentationViewModel documentationViewModel)
            {
                documentationViewModel.BackPressedCommand.Execute(null);
            }        
        }
        
        // Returning true marks every back press as handled, so the platform never pops the page
        // itself.
        return true;
    }
}
