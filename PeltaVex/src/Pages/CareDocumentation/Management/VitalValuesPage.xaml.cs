/*
 * Shows the vital values screen without animation or tab bar and sends an unhandled back press to
 * the view model's back command.
 */
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.ViewModels.CareDocumentation.DynamicDocuments;
using PeltaVex.Core.ViewModels.CareDocumentation.DynamicDocuments.Elements;

namespace PeltaVex.Pages.CareDocumentation.Management;

using PeltaVex.Pages.Base;

public partial class VitalValuesPage : TallevioContentPage
{
    public VitalValuesPage(VitalValuesViewModel vitalValuesViewModel)
    {
        InitializeComponent();

        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        ViewModel = vitalValuesViewModel;
    }
    
    protected override bool OnBackButtonPressed()
    {
        var value = base.OnBackButtonPressed();

        // The command runs only if the base page left back unhandled and the view model is a
        // documentation view model.
        if (value == false)
        {
            if (ViewModel is BaseDocumentationViewModel vm)
            {
                vm.BackPressedCommand.Execute(null);
            }
        }

        // Returning true consumes every back press, so the system never closes the page by itself
        // here.
        return true;
    }
}
