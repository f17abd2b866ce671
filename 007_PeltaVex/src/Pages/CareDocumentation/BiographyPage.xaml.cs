using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation
{
    public partial class BiographyPage : TallevioContentPage
    {
        public BiographyPage(BiographyViewModel biographyViewModel)
        {
            InitializeComponent();
            Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
            Shell.SetTabBarIsVisible(this, false);
            ViewModel = biographyViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            if (ViewModel is BaseDocumentationViewModel vm)
            {
                // Runs only when the view model derives from BaseDocumentationViewModel; otherwise
                // the back press does nothing.
                vm.BackPressedCommand.Execute(null);
            }

            // Returning true stops the platform's default back navigation every time, so leaving
            // the page depends on the view model's back command.
            return true;
        }
    }
}
