/*
 * Shows the import/export list page with no presentation animation and no tab bar, loads its
 * DelayedContentView on the main thread each time the page appears, and hands hardware back
 * presses to the view model.
 */
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation
{
    public partial class ImportExportListPage : TallevioContentPage
    {
        public ImportExportListPage(ImportExportListViewModel importExportListViewModel)
        {
            InitializeComponent();
            Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
            Shell.SetTabBarIsVisible(this, false);
            ViewModel = importExportListViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MainThread.BeginInvokeOnMainThread(() => DelayedContentView.LoadView());
        }

        protected override bool OnBackButtonPressed()
        {
            if (ViewModel is Core.ViewModels.Base.BaseDocumentationViewModel documentationViewModel)
                documentationViewModel.BackPressedCommand.Execute(null);

            // Returning true consumes the back press, so the platform never navigates back itself;
            // any other view model type leaves the press ignored.
            return true;
        }
    }
}
