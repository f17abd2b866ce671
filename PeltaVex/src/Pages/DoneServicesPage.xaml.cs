/*
 * Builds the page from its XAML, shows it without a transition animation and without the Shell tab
 * bar, and assigns the injected view model.
 */
using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

public partial class DoneServicesPage : TallevioContentPage
{
    public DoneServicesPage(DoneServicesViewModel doneServicesViewModel)
    {
        InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        // Assigned only after InitializeComponent has created the XAML-defined elements.
        this.ViewModel = doneServicesViewModel;
    }
}
