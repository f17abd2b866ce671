/*
 * Page code-behind that hides the tab bar, turns off presentation animation, loads its delayed
 * content view on appearing, and routes the back button to the view model.
 */
#region

using Microsoft.Maui.ApplicationModel;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Pages.Base;

#endregion

namespace PeltaVex.Pages.CareDocumentation;

public partial class PainProtocolListPage
{
    public PainProtocolListPage(PainProtocolListViewModel painProtocolListViewModel)
    {
        InitializeComponent();
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);
        ViewModel = painProtocolListViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Loading goes through the main thread because it builds UI.
        MainThread.BeginInvokeOnMainThread(() => {
                                               DelayedContentView.LoadView();
                                           });
    }

    protected override bool OnBackButtonPressed()
    {
        if (ViewModel is BaseDocumentationViewModel viewModel) viewModel.BackPressedCommand.Execute(null);
        // Returning true always consumes the back press, so the page leaves only if the view
        // model's command navigates; with any other view model type the press does nothing.
        return true;
    }

    private async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }
}
