using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

/// <summary>
/// The children (RAI codes) of an additional service. Not joined yet: the page shows its client.
/// </summary>
public class AddAdditionalServicesChildrenPage : TallevioContentPage
{
    public AddAdditionalServicesChildrenPage(AddAdditionalServicesChildrenViewModel addAdditionalServicesChildrenViewModel)
    {
        Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
        Shell.SetTabBarIsVisible(this, false);

        var clientLabel = new Label { Margin = 10 };
        clientLabel.SetBinding(Label.TextProperty, "CurrentClient.FullnameWithComma");
        Content = clientLabel;

        ViewModel = addAdditionalServicesChildrenViewModel;
    }
}
