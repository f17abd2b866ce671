/*
 * Drives the admin menu through the host console the way a user would. Each test gets a fresh data
 * directory, starts the app, navigates to the admin menu by its view model and waits for the page
 * to settle. Taps look up a control by its visible text and run a numbered tap command, and
 * dialogs are answered with console commands. The export test opens the produced zip with
 * SharpZipLib to check its single entry, the entry's header bytes and that only the export
 * password reads it.
 */
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Maui.Controls;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Pages;
using DevicePlatform = PeltaVex.Host.DevicePlatform;

namespace PeltaVex.Tests;

/// <summary>
/// The admin menu on the device stand-in: the database export, the server url, and the
/// admin API and admin UI pages. The menu is opened by its route.
/// </summary>
public sealed class AdminMenuTests : IAsyncLifetime
{
    /// <summary>
    /// A new directory name for each test class instance, so no two tests share a database file.
    /// DisposeAsync removes it.
    /// </summary>
    private readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), $"peltavex-admin-{Guid.NewGuid():N}");
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        // Installed before the app is started, so the app runs on this instance's directory.
        DevicePlatform.Install(_dataDirectory);
        _host = await HostConsole.StartAsync(MauiProgram.CreateMauiApp);
        var navigation = _host.Services.GetRequiredService<ITallevioNavigationService>();
        // Navigation runs on the host's dispatcher thread, where UI work belongs.
        await HostConsole.Dispatcher.InvokeAsync(async () => { await navigation.NavigateToAsync<AdminMenuViewModel>(); return 0; });
        // Waits for the navigation's pending work to finish before the current page type is
        // checked.
        await _host.SettleAsync();
        Assert.IsType<AdminMenuPage>(_host.CurrentPage);
    }

    public async Task DisposeAsync()
    {
        // The database is disposed first, so its file is closed before the recursive directory
        // delete.
        await _host.Services.GetRequiredService<IDatabaseService>().DisposeAsync();
        Directory.Delete(_dataDirectory, true);
    }

    [Fact]
    public async Task Export_database_shares_a_zip_of_the_database_that_opens_only_with_the_export_password()
    {
        var zipPath = TallevioConstants.ZipDatabasePath;

        await Tap("Export database");
        // The share happens asynchronously, so the list is polled. It is read under the lock that
        // guards it.
        Assert.True(await TestDevice.Until(() => { lock (DevicePlatform.SharedFiles) return DevicePlatform.SharedFiles.Contains(zipPath); }));

        // With the right password the single entry must open. Its first 16 bytes come back and the
        // entry itself through the out parameter.
        var header = ReadEntry(zipPath, TallevioConstants.ExportDbPassword, out var entry);
        Assert.Equal(TallevioConstants.DATABASE_FILENAME, entry.Name);
        Assert.True(entry.Size >= 4096);
        // Every SQLite database file starts with this 16-byte header, so the entry is a real
        // database and not an empty or garbled file.
        Assert.Equal("SQLite format 3\0", Encoding.ASCII.GetString(header));
        // A wrong password and no password both make SharpZipLib throw when the entry is read,
        // which shows the entry is encrypted.
        Assert.Throws<ZipException>(() => ReadEntry(zipPath, "PeltaVex_0", out _));
        Assert.Throws<ZipException>(() => ReadEntry(zipPath, null, out _));
        Assert.True(await TestDevice.Until(() => CommunityToolkit.Maui.Alerts.Toast.Last?.Text == "Database exported"));
    }

    [Fact]
    public async Task Server_url_prompt_shows_the_current_url_and_stores_a_valid_new_one()
    {
        var settings = _host.Services.GetRequiredService<ISettingsService>();
        await settings.SetServerUrl("https://old.example:13999");

        await Tap("View/Edit server url");
        // The prompt is the only dialog, and its initial value is the url stored just before.
        Assert.Equal("https://old.example:13999", Assert.Single(_host.Dialogs, d => d.Kind == "prompt").InitialValue);
        await _host.Execute("answer not a url");
        // An answer that is not a url replaces the prompt with an alert.
        Assert.Equal("alert", Assert.Single(_host.Dialogs).Kind);
        // Dismisses the alert with its first button. The stored url must be unchanged.
        await _host.Execute("answer 1");
        Assert.Equal("https://old.example:13999", await settings.GetServerUrl());

        await Tap("View/Edit server url");
        await _host.Execute("answer http://127.0.0.1:5080");
        // The valid url is stored asynchronously, so it is polled. Result blocks inside each poll.
        Assert.True(await TestDevice.Until(() => settings.GetServerUrl().Result == "http://127.0.0.1:5080"));
        Assert.Empty(_host.Dialogs);
    }

    [Fact]
    public async Task Admin_API_and_admin_UI_pages_open_from_the_menu_and_their_cells_run_their_commands()
    {
        await Tap("Admin API");
        var apiPage = Assert.IsType<AdminMenuApiPage>(_host.CurrentPage);
        // Assert.Same checks that the cell is bound to the view model's own command instance, not
        // to a copy or another command.
        Assert.Same(((AdminApiViewModel)apiPage.BindingContext).GetBackendCommand, Cell(apiPage, "Get backend").Command);

        // Returns to the admin menu, where the next cell is tapped.
        await _host.Execute("back");
        await Tap("Admin UI");
        Assert.IsType<AdminMenuUIPage>(_host.CurrentPage);
        await Tap("Clients list");
        Assert.IsType<ClientsListPage>(_host.CurrentPage);
    }

    private async Task Tap(string text)
    {
        var number = _host.Find(text);
        // A number of 0 or less means no control matched. The failure message then includes the
        // rendered screen.
        Assert.True(number > 0, $"no control '{text}' on the screen:\n{_host.Render()}");
        await _host.Execute($"tap {number}");
    }

    /// <summary>
    /// Runs on the dispatcher. It flattens the page's TableView sections and takes the single
    /// TextCell with that text, and throws if there is none or more than one.
    /// </summary>
    private static TextCell Cell(Page page, string text) => HostConsole.Dispatcher.Invoke(() =>
        ((TableView)((ContentPage)page).Content).Root.SelectMany(section => section).OfType<TextCell>().Single(c => c.Text == text));

    /// <summary>The first 16 bytes of the zip's only entry, read with <paramref name="password"/>.</summary>
    private static byte[] ReadEntry(string zipPath, string password, out ZipEntry entry)
    {
        // A null password opens the archive without one, which the export test uses to expect a
        // failure.
        using var zip = new ZipFile(zipPath) { Password = password };
        // The zip must hold exactly one entry.
        entry = Assert.Single(zip.Cast<ZipEntry>());
        using var stream = zip.GetInputStream(entry);
        var header = new byte[16];
        // ReadExactly throws if the entry is shorter than 16 bytes.
        stream.ReadExactly(header);
        return header;
    }
}
