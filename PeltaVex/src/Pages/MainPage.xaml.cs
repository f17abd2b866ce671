using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Storage;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Pages;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

/// <summary>
/// The main page (the hub after the login), built in code: the logged-in user's name as title and
/// one button per destination, each bound to its command of <see cref="MainViewModel"/>.
/// </summary>
public partial class MainPage : TallevioContentPage
{
    public MainPage(MainViewModel mainViewModel)
    {
        Shell.SetTabBarIsVisible(this, false);
        // The main page is a root of the shell: there is no page to go back to.
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });

        SetBinding(TitleProperty, new Binding(nameof(MainViewModel.UserName)));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(30, 20),
                Spacing = 10,
                Children =
                {
                    MenuButton(AppResources.home_operationalplan, nameof(MainViewModel.ShowOperationsPlanCommand)),
                    MenuButton(AppResources.home_doneservices, nameof(MainViewModel.ShowDoneServicesCommand)),
                    MenuButton(AppResources.adminserviceslist_title, nameof(MainViewModel.ShowAdminServicesCommand)),
                    MenuButton(AppResources.clientlist_title, nameof(MainViewModel.ShowClientsCommand)),
                    MenuButton(AppResources.home_messages, nameof(MainViewModel.ShowMessagesCommand)),
                    MenuButton(AppResources.home_logout, nameof(MainViewModel.LogoutCommand)),
                },
            },
        };

        ViewModel = mainViewModel;
    }

    private static Button MenuButton(string text, string commandPath)
    {
        var button = new Button { Text = text, MinimumHeightRequest = 44 };
        button.SetBinding(Button.CommandProperty, new Binding(commandPath));
        return button;
    }
}
