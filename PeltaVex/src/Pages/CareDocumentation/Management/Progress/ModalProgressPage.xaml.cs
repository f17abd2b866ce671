/*
 * Shows a modal progress page with no navigation animation and no tab bar, whose hardware back
 * button is ignored; the brick item template is captured once from the XAML content and later
 * inflated on demand.
 */
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Pages.CareDocumentation.Management;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class ModalProgressPage : Base.TallevioContentPage
{
    public ModalProgressPage(ModalProgressViewModel modalProgressViewModel)
    {
        // Must run first so Content exists when its item template is read.
        InitializeComponent();
        // The XAML holds the brick template; the code-built part (ModalProgressPage.Layout.cs) builds the view around it.
        _progressBrickTemplate = BindableLayout.GetItemTemplate(Content);
        BuildView();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);
        ViewModel = modalProgressViewModel;
    }

    private readonly DataTemplate _progressBrickTemplate;

    /// <summary>
    /// Each call inflates a new, separate view from the stored template.
    /// </summary>
    private object LoadProgressBrickTemplate() => _progressBrickTemplate.CreateContent();

    /// <summary>
    /// Returning true marks the back press as handled, so the page is not popped by it.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }
}
