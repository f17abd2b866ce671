/*
 * Sets up the login page to open modally without animation and with no tab bar, and keeps the
 * injected view model as the page's context. Each carousel item that becomes current is given that
 * same view model, so its bindings resolve against it.
 */
using InputKit.Shared.Controls;
using InputKit.Shared.Validations;
using UraniumUI.Material.Controls;
using CommunityToolkit.Maui.Behaviors;
using PeltaVex.Converters;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels;
using PeltaVex.Infrastructure.MarkupExtensions;
using PeltaVex.Pages.Base;
using PeltaVex.Controls;

namespace PeltaVex.Pages;

public partial class LoginPage : TallevioContentPage
{
    public LoginPage(LoginViewModel loginViewModel)
    {
        InitializeComponent();

        Shell.SetPresentationMode(this, PresentationMode.ModalNotAnimated);

        Shell.SetTabBarIsVisible(this, false);

        ViewModel = loginViewModel;
        MainGrid.SizeChanged += MainGrid_SizeChanged;
    }

    private void LoginCarouselView_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
    {
        // Current items that are not Views keep whatever binding context they already had.
        if(e.CurrentItem is View view)
        {
            // The "as" cast yields null when ViewModel is not a LoginViewModel, which clears the
            // item's context.
            view.BindingContext = ViewModel as LoginViewModel;
        }
    }
}
