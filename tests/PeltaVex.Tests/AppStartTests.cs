/*
 * Starts the whole app through the host console and checks what it builds: the shell as the
 * window's page with the login page on top, every page in the shell's route table, the app-level
 * data templates and the dialog service's popups. Each test gets its own temporary data directory,
 * installed before the start. Disposal closes the database and then deletes the directory. UI
 * objects are created and walked only inside HostConsole.Dispatcher calls.
 */
using Microsoft.Maui.Controls;
using PeltaVex.Core.ViewModels;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Pages;
using DevicePlatform = PeltaVex.Host.DevicePlatform;

namespace PeltaVex.Tests;

/// <summary>
/// The program starts on the device stand-in as the host starts it (MauiProgram, App, its
/// window, AppShell) and shows the login page.
/// </summary>
public sealed class AppStartTests : IAsyncLifetime
{
    private readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), $"peltavex-start-{Guid.NewGuid():N}");
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        DevicePlatform.Install(_dataDirectory);
        _host = await HostConsole.StartAsync(MauiProgram.CreateMauiApp);
    }

    public async Task DisposeAsync()
    {
        await _host.Services.GetRequiredService<IDatabaseService>().DisposeAsync();
        Directory.Delete(_dataDirectory, true);
    }

    [Fact]
    public void Start_shows_the_login_page_with_its_fields_and_buttons()
    {
        // The window's root page is the shell itself. The login page is what the shell currently
        // shows.
        Assert.IsType<AppShell>(_host.Window.Page);
        var page = Assert.IsType<LoginPage>(_host.CurrentPage);

        // The lazy walk is materialised with ToList inside the dispatcher call, so no element is
        // touched off the dispatcher thread.
        var views = HostConsole.Dispatcher.Invoke(() => Views(page).ToList());
        // Step 1: company id and personnel number; step 2: user id and password.
        Assert.Equal(4, views.OfType<Entry>().Count());
        Assert.Single(views.OfType<Entry>(), entry => entry.IsPassword);
        // Each of the two login steps has its own Login button.
        Assert.Equal(2, views.OfType<Button>().Count(button => button.Text == "Login"));
    }

    [Fact]
    public async Task Main_page_and_login_page_are_the_roots_of_the_shell()
    {
        var navigation = _host.Services.GetRequiredService<ITallevioNavigationService>();

        // ShowMainPage switches the shell's root, and the settle waits for the switch before the
        // page is checked.
        await HostConsole.Dispatcher.InvokeAsync(async () => { await navigation.ShowMainPage(); return 0; });
        await _host.SettleAsync();
        Assert.IsType<MainPage>(_host.CurrentPage);

        // Switching back must put the login page on top again.
        await HostConsole.Dispatcher.InvokeAsync(async () => { await navigation.ShowLoginPage(); return 0; });
        await _host.SettleAsync();
        Assert.IsType<LoginPage>(_host.CurrentPage);
    }

    [Fact]
    public void Every_route_builds_its_page()
    {
        // The shell's route table (AppShell.Routes: view model name → page type).
        var shell = (AppShell)_host.Window.Page;
        // Routes is a non-public instance property, so it is read by reflection. If it is renamed,
        // GetProperty returns null and the test throws.
        var routes = (Dictionary<string, Type>)typeof(AppShell)
            .GetProperty("Routes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
            .GetValue(shell)!;
        // The route table is expected to hold 36 entries. Adding or removing a route needs this
        // count changed.
        Assert.Equal(36, routes.Count);

        // The main page is a root of the shell (AppShell.xaml), not a global route.
        foreach (var (route, pageType) in routes.Where(r => r.Key != nameof(MainViewModel)))
        {
            // Builds the page the shell would create for the route, resolving it from the app's
            // service provider.
            var page = HostConsole.Dispatcher.Invoke(() => Routing.GetOrCreateContent(route, _host.Services));
            Assert.IsType(pageType, page);
        }
    }

    [Fact]
    public void The_app_data_templates_build_their_views()
    {
        // Each key must exist in the application's resources.
        var keys = new[] { "CollectionEmptyViewTemplate", "ClientItemTemplate", "MessengerStaffItemTemplate",
            "AdminServiceItemTemplate", "AddAdditionalServiceItemTemplate", "MyMessageDataTemplate", "TheirMessageDataTemplate" };

        var views = HostConsole.Dispatcher.Invoke(() => keys.Select(key =>
            _host.Application.Resources.TryGetValue(key, out var template) ? ((DataTemplate)template).CreateContent() : null).ToList());

        Assert.All(views, view => Assert.IsAssignableFrom<View>(view));
    }

    [Fact]
    public async Task The_dialog_service_shows_its_popups()
    {
        var dialogs = _host.Services.GetRequiredService<PeltaVex.Core.Interfaces.ITallevioDialogService>();

        await HostConsole.Dispatcher.InvokeAsync(async () => { await dialogs.ShowLoadingPopup("Loading"); return 0; });
        await _host.SettleAsync();
        // While the loading popup is shown, it counts as the host's current page.
        Assert.IsType<PeltaVex.Popups.LoadingPopup>(_host.CurrentPage);

        await HostConsole.Dispatcher.InvokeAsync(async () => { await dialogs.HideCurrentPopup(); return 0; });
        await _host.SettleAsync();
        // Hiding the popup leaves the login page on top again.
        Assert.IsType<LoginPage>(_host.CurrentPage);
    }

    /// <summary>
    /// The page's views, the items of its lists included (the login steps are views given to a
    /// carousel as its items).
    /// </summary>
    private static IEnumerable<Element> Views(Element element)
    {
        yield return element;
        // LogicalChildren holds the element tree, but the items of an ItemsView are not in it.
        // Those are added from ItemsSource.
        var children = ((IElementController)element).LogicalChildren.AsEnumerable();
        if (element is ItemsView { ItemsSource: System.Collections.IEnumerable items })
        {
            // OfType skips plain data items, so only items that are elements themselves are
            // walked.
            children = children.Concat(items.OfType<Element>());
        }

        // The walk is depth-first, with each element yielded before its children.
        foreach (var child in children)
        {
            foreach (var view in Views(child))
            {
                yield return view;
            }
        }
    }
}
