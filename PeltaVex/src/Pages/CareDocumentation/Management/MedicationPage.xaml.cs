/*
 * Hosts the medication documentation screen, shown without navigation animation or tab bar and
 * bound to the injected view model. When the base back handling declines a back press, a
 * documentation view model's back command handles it instead.
 */
using CommunityToolkit.Maui.Views;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class MedicationPage : TallevioContentPage
{
    public MedicationPage(MedicationViewModel medicationViewModel)
    {
        this.InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        this.ViewModel = medicationViewModel;
    }

    protected override bool OnBackButtonPressed()
    {
        var result = base.OnBackButtonPressed();
        if (!result)
        {
            if (ViewModel is BaseDocumentationViewModel documentationViewModel)
            {
                documentationViewModel.BackPressedCommand.Execute(null);
            }
        }
        // Returning true marks every press as handled, so the platform never navigates back on its
        // own.
        return true;
    }
}
