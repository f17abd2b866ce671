/*
 * Page bound to the injected view model, opened without navigation animation and with the Shell
 * tab bar hidden.
 */
using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

public partial class EditOperationChildrenPage : TallevioContentPage
{
    public EditOperationChildrenPage(EditOperationChildrenViewModel editOperationChildrenViewModel)
    {
        InitializeComponent();
        // Shell reads these attached properties when navigating to the page, so they are set at
        // construction.
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);
        ViewModel = editOperationChildrenViewModel;
    }
}
