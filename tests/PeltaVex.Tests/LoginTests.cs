/*
 * Logs in on a host started without a session, against the test server, through the two-step form
 * that SignedInHost fills. The outcome is read from the rendered screen, the last toast, the
 * dialog list, the local database and the stored settings. The licence test first takes licences
 * directly in the server's store, so the third user is refused.
 */
using CommunityToolkit.Maui.Alerts;
using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Pages;

namespace PeltaVex.Tests;

/// <summary>
/// The login as a user does it on the device stand-in, against the server stand-in on a free
/// port: company id and personnel number, then user id and password, then the first sync and the
/// main page; and the login's refusals.
/// </summary>
public sealed class LoginTests : IAsyncLifetime
{
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        _device = await SignedInHost.StartAsync();
        _host = _device.Host;
    }

    public async Task DisposeAsync() => await _device.DisposeAsync();

    [Fact]
    public async Task The_seeded_user_logs_in_and_reaches_the_main_page_with_the_data()
    {
        // Fills both login steps with this user id and password.
        await _device.LogIn("4711", "Secret1");

        // The first login includes the first sync, so the wait is longer.
        Assert.True(await _host.WaitForTextAsync("(MainPage)", TimeSpan.FromSeconds(30)), _host.Render());
        Assert.IsType<MainPage>(_host.CurrentPage);
        // The main page's heading carries the staff member's name once the data is loaded.
        Assert.True(await _host.WaitForTextAsync("== Anna Muster (MainPage) =="), _host.Render());
        // The sync must have written clients into the local database.
        Assert.NotEmpty(await _host.Services.GetRequiredService<IDatabaseService>().GetAllAsync<Client>());
        Assert.True(await _host.Services.GetRequiredService<ISettingsService>().GetIsLoggedIn());
    }

    [Fact]
    public async Task A_wrong_password_gives_its_message_and_stays_on_the_login_page()
    {
        // Toast.Last is shared, so the toast shown before is kept. The wait must then see a new
        // toast, not a leftover one.
        var toastBefore = Toast.Last;

        await _device.LogIn("4711", "wrong");

        Assert.True(await TestDevice.Until(() => !ReferenceEquals(toastBefore, Toast.Last)));
        Assert.Equal(AppResources.toast_loginunknownpassword, Toast.Last.Text);
        Assert.IsType<LoginPage>(_host.CurrentPage);
        Assert.False(await _host.Services.GetRequiredService<ISettingsService>().GetIsLoggedIn());
    }

    [Fact]
    public async Task An_empty_company_id_gives_the_forms_message()
    {
        // Stops at the first step with no company id.
        await _device.EnterOrganization(companyId: null, personnelNumber: "4711");

        Assert.Contains(AppResources.login_company_id_required, _host.Render());
        // The asterisk marks the company id field as required.
        Assert.Contains("item *: Company ID", _host.Render());
        // No server url is stored when the company step fails.
        Assert.Null(await _host.Services.GetRequiredService<ISettingsService>().GetServerUrl());
    }

    [Fact]
    public async Task The_licence_refusal_gives_its_message_and_no_login()
    {
        // Both licences are held by users logged in on other devices.
        var store = _device.Server.Store();
        // Each login uses a different device id, so each takes a licence.
        Assert.Equal(LoginOutcome.Ok, store.Login("4711", "Secret1", "device-a", out _, out _));
        Assert.Equal(LoginOutcome.Ok, store.Login("4712", "Pflege2", "device-b", out _, out _));

        await _device.LogIn("4713", "Spitex3");

        Assert.True(await _host.WaitForTextAsync(AppResources.licenses_exceeded_title), _host.Render());
        var dialog = Assert.Single(_host.Dialogs);
        Assert.Equal(AppResources.licenses_exceeded_title, dialog.Title);
        // Dismisses the refusal dialog with its first button.
        await _host.Execute("answer 1");
        Assert.IsType<LoginPage>(_host.CurrentPage);
        Assert.False(await _host.Services.GetRequiredService<ISettingsService>().GetIsLoggedIn());
        // The refused user must not hold a licence on the server.
        Assert.DoesNotContain(4713, store.LicenceHolders());
    }
}
