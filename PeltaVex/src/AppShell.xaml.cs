/*
 * Root navigation shell that maps view-model names to page types and shows a toast when a remote
 * notification arrives. The constructor fills the Routes table and turns its entries into global
 * Shell routes, so navigation by a view-model name opens the matching page. The notification
 * subscription exists only while the shell is shown: OnAppearing registers it and OnDisappearing
 * removes it. On each notification, the handler checks the current page type and the login state
 * before showing the toast.
 */
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Extensions.DependencyInjection;

using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Resources;
using PeltaVex.Core.ViewModels;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Messages;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Pages;
using PeltaVex.Pages.AdminMenu;
using PeltaVex.Pages.CareDocumentation;
using PeltaVex.Pages.CareDocumentation.Management;
using PeltaVex.Pages.CareDocumentation.Management.Progress;
using PeltaVex.Pages.ListPresetting;
using PeltaVex.Platforms.Android;

namespace PeltaVex;

public partial class AppShell : Shell
{
    /// <summary>
    /// Keys are view-model class names. Dictionary.Add throws on a duplicate key, so each view
    /// model maps to exactly one page, and a repeated entry makes the constructor fail.
    /// </summary>
    private Dictionary<string, Type> Routes { get; } = new Dictionary<string, System.Type>();

    /// <summary>
    /// Tells the trimmer to keep every member of TallevioFirebaseMessagingService whenever this
    /// constructor is kept, because nothing in this class references that type directly.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All, typeof(TallevioFirebaseMessagingService))]

    public AppShell()
    {
        InitializeComponent();
        // Routes are registered during construction, so they exist before any navigation uses
        // them.
        RegisterRoutes();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Pairs with the Unregister in OnDisappearing, so the subscription follows the shell's
        // visibility.
        RegisterNotificationsHandler();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // After this call, notifications that arrive while the shell is hidden produce no toast.
        TallevioMessagingService.Unregister<TallevioMessagingService.RemoteNotificationMessage>(this);
    }

    private void RegisterRoutes()
    {
        Routes.Add(nameof(AdminMenuViewModel), typeof(AdminMenuPage));
	    Routes.Add(nameof(AdminApiViewModel), typeof(AdminMenuApiPage));
	    Routes.Add(nameof(AdminUIViewModel), typeof(AdminMenuUIPage));
	    Routes.Add(nameof(MainViewModel), typeof(MainPage));
	    Routes.Add(nameof(ClientsListViewModel), typeof(ClientsListPage));
	    Routes.Add(nameof(AdminServicesViewModel), typeof(AdminServicesPage));
	    Routes.Add(nameof(DoneServicesViewModel), typeof(DoneServicesPage));
	    Routes.Add(nameof(OperationsPlanViewModel), typeof(OperationsPlanPage));
	    Routes.Add(nameof(EditOperationChildrenViewModel), typeof(EditOperationChildrenPage));
	    Routes.Add(nameof(ClientOverviewViewModel), typeof(ClientOverviewPage));
	    Routes.Add(nameof(AddAdditionalServicesViewModel), typeof(AddAdditionalServicesPage));
	    Routes.Add(nameof(AddAdditionalServicesChildrenViewModel), typeof(AddAdditionalServicesChildrenPage));
	    Routes.Add(nameof(BiographyViewModel), typeof(BiographyPage));
	    Routes.Add(nameof(ImportExportListViewModel), typeof(ImportExportListPage));
	    Routes.Add(nameof(UrineTestListViewModel), typeof(UrineTestListPage));
	    Routes.Add(nameof(PainProtocolListViewModel), typeof(PainProtocolListPage));
	    Routes.Add(nameof(FallProtocolListViewModel), typeof(FallProtocolListPage));
        Routes.Add(nameof(VitalValuesListViewModel), typeof(VitalValuesListPage));
		Routes.Add(nameof(ProgressListViewModel), typeof(ProgressListPage));
		Routes.Add(nameof(MedicationListViewModel), typeof(MedicationListPage));
		Routes.Add(nameof(CarePlanningListViewModel), typeof(CarePlanningListPage));
		Routes.Add(nameof(WoundDocumentationListViewModel), typeof(WoundDocumentationListPage));
		Routes.Add(nameof(ProgressViewModel), typeof(ProgressPage));
		Routes.Add(nameof(MedicationViewModel), typeof(MedicationPage));
		Routes.Add(nameof(CarePlanningViewModel), typeof(CarePlanningPage));
		Routes.Add(nameof(VitalValuesViewModel), typeof(VitalValuesPage));
		Routes.Add(nameof(PainProtocolViewModel), typeof(PainProtocolPage));
		Routes.Add(nameof(FallProtocolViewModel), typeof(FallProtocolPage));
		Routes.Add(nameof(WoundDocumentationViewModel), typeof(WoundDocumentationPage));
		Routes.Add(nameof(ImportExportViewModel), typeof(ImportExportPage));
		Routes.Add(nameof(UrineTestViewModel), typeof(UrineTestPage));
        Routes.Add(nameof(MessengerViewModel), typeof(MessengerPage));
        Routes.Add(nameof(TabletMessengerViewModel), typeof(TabletMessengerPage)); 
        Routes.Add(nameof(ChatViewModel), typeof(ChatPage));
        Routes.Add(nameof(ModalProgressViewModel), typeof(ModalProgressPage));
        Routes.Add(nameof(AccessDocumentationProgressViewModel), typeof(AccessDocumentationProgressPage));

        // Every entry except the main view model becomes a global route, with its key as the route
        // name.
        foreach (var route in Routes)
        {
            // The main page is a root of the shell (AppShell.xaml); a global route of the same
            // name would make every location below it ambiguous, so popping a popup there failed.
            if (route.Key != nameof(MainViewModel))
                Routing.RegisterRoute(route.Key, route.Value);
        }
    }

    private void RegisterNotificationsHandler()
    {
        // Pages on which no toast appears. Matching uses the exact runtime type, so a subclass of
        // these pages still gets the toast.
        var noMessageToastTypes = new List<Type>
        {
            typeof(MessengerPage),
            typeof(TabletMessengerPage),
            typeof(ChatPage),
        };

        TallevioMessagingService.Register<TallevioMessagingService.RemoteNotificationMessage>(this, async message =>
        {
            // Notifications whose Visibility is false are ignored completely.
            if (message.Value.Visibility)
            {
                var page = Current.CurrentPage;
                // If no page is current, type is null. Contains(null) is then false, so the toast
                // path continues.
                var type = page?.GetType();

                if (!noMessageToastTypes.Contains(type))
                {
                    // Both services are resolved again for each notification. GetService returns
                    // null when a service is not registered.
                    var settingsService = ServiceHelper.Services.GetService<ISettingsService>();
                    var dialogService = ServiceHelper.Services.GetService<ITallevioDialogService>();
                    // The login check is awaited on each notification; a user who is logged out
                    // sees nothing, even on a page that allows the toast.
                    var isLoggedIn = await settingsService.GetIsLoggedIn();

                    if (isLoggedIn)
                    {
                        await dialogService.ShowToast(AppResources.home_new_messages);
                    }
                }
            }
        });
    }
}
