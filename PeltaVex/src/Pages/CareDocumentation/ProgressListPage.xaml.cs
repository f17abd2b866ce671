/*
 * Code-behind for a progress list page that opens without animation or tab bar, loads its content
 * view when it appears, and passes any unhandled hardware back press to the view model.
 */
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;
using Microsoft.Maui.ApplicationModel;

namespace PeltaVex.Pages.CareDocumentation;

public partial class ProgressListPage : TallevioContentPage
{
    #region Constructors

    public ProgressListPage( ProgressListViewModel progressListViewModel )
    {
        InitializeComponent();
        Shell.SetPresentationMode( this, PresentationMode.NotAnimated );
        Shell.SetTabBarIsVisible( this, false );
        ViewModel = progressListViewModel;
    }

    #endregion

    #region Page Lifecycle Overrides

    protected override void OnAppearing()
    {
        base.OnAppearing();
        MainThread.BeginInvokeOnMainThread( () => { DelayedContentView.LoadView(); } );
    }

    protected override bool OnBackButtonPressed()
    {
        var isHandled = base.OnBackButtonPressed();
        // The command runs only when the base page left the press unhandled and the view model is
        // a documentation view model.
        if( !isHandled && ViewModel is BaseDocumentationViewModel vm )
            vm.BackPressedCommand.Execute( null );
        // Returning true in every case stops the platform from doing its own back navigation.
        return true;
    }

    #endregion
   
}
