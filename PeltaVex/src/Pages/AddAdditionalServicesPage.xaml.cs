/*
 * Code-behind for a Shell page that takes its view model through the constructor, opens without a
 * navigation animation and hides the tab bar while shown.
 */
using CommunityToolkit.Mvvm.Input;
using InputKit.Shared.Controls;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Pages.Base;
using Label = Microsoft.Maui.Controls.Label;
using RadioButton = UraniumUI.Material.Controls.RadioButton;

namespace PeltaVex.Pages;

public partial class AddAdditionalServicesPage
{
    public AddAdditionalServicesPage(AddAdditionalServicesViewModel addAdditionalServicesViewModel)
    {
        InitializeComponent();
        // These Shell settings are attached to this page only, so other pages keep their own
        // animation and tab bar.
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);
        ViewModel = addAdditionalServicesViewModel;
    }

    private async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e) { }
}
