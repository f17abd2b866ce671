/*
 * Shows the progress screen for the injected view model without navigation animation or tab bar,
 * and passes any back press the base page leaves unhandled to that view model's back command.
 */
using PeltaVex.Core.ViewModels.Base;
using Maui.Tabs;
using Maui.Tabs.Enums;
using PeltaVex.Core.Enums;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class ProgressPage : TallevioContentPage
{
    public ProgressPage(ProgressViewModel progressViewModel)
    {
        InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        ViewModel = progressViewModel;
    }

    protected override bool OnBackButtonPressed()
    {
        var isHandled = base.OnBackButtonPressed();
        if (!isHandled)
        {
            if (ViewModel is BaseDocumentationViewModel viewModel)
                viewModel.BackPressedCommand.Execute(null);
        }

        // Always true, so the platform never pops this page itself; with any other view model the
        // press does nothing.
        return true;
    }
}
