/*
 * Sets up a page whose view model arrives through the constructor, with content built in code, no
 * Shell animation and a hidden tab bar. An unhandled back press goes to the documentation view
 * model's back command.
 */
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class PainProtocolPage : TallevioContentPage
{
	public PainProtocolPage(PainProtocolViewModel painProtocolViewModel)
	{
		InitializeComponent();
        // This replaces any content set by InitializeComponent.
        Content = CreateProtocolLayout();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        ViewModel = painProtocolViewModel;
    }

   

    protected override bool OnBackButtonPressed()
    {
        var result = base.OnBackButtonPressed();
        if (!result)
        {
            if (ViewModel is BaseDocumentationViewModel baseDocumentationViewModel)
                baseDocumentationViewModel.BackPressedCommand.Execute(null);
        }
        // Returning true even when no command ran stops the default back navigation, so leaving
        // the page is up to the view model.
        return true;
    }

}
