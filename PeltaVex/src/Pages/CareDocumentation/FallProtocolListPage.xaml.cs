/*
 * Shows the fall protocol list through its view model, hides Shell's tab bar, loads delayed
 * content once visible and hands the back button to the view model.
 */
using Sharpnado.Tabs;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation;

public partial class FallProtocolListPage : TallevioContentPage
{
    public FallProtocolListPage(FallProtocolListViewModel fallProtocolListViewModel)
    {
        InitializeComponent();

        this.SetValue(Shell.PresentationModeProperty, PresentationMode.NotAnimated);
        this.SetValue(Shell.TabBarIsVisibleProperty, false);

        ViewModel = fallProtocolListViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // iOS 18 Picker on empty LazyView fix. Delayed calling LazyView.LoadView as workaround.
        // [https://github.com/dotnet/maui/issues/24599#issuecomment-2485002292]
        MainThread.BeginInvokeOnMainThread(() =>
        {
            DelayedContentView.LoadView();
        });
    }

    protected override bool OnBackButtonPressed()
    {
        if (ViewModel is BaseDocumentationViewModel viewModel)
        {
            viewModel.BackPressedCommand.Execute(null);
        }

        // Returning true consumes the back press, so the page is not popped here; only a
        // BaseDocumentationViewModel's command handles it, otherwise the press does nothing.
        return true;
    }
}
