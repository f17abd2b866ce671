/*
 * Page that receives its view model through the constructor, appears without a navigation
 * animation and hides the Shell tab bar.
 */
using PeltaVex.Pages.Base;
using PeltaVex.Core.ViewModels;
using Microsoft.Maui.Controls;

namespace PeltaVex.Pages
{
    public partial class OperationsPlanPage : TallevioContentPage
    {
        public OperationsPlanPage(OperationsPlanViewModel operationsPlanViewModel)
        {
            InitializeComponent();
            Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
            Shell.SetTabBarIsVisible(this, false);
            // Assigned after InitializeComponent, so the XAML-defined elements already exist.
            ViewModel = operationsPlanViewModel;
        }
    }
}
