/*
 * Drives the urine test screens of patient 103 through the host console. Each test gets its own
 * server, data folder and logged-in program from SignedInHost. OpenList must run before any use of
 * _host, because it assigns it. Uploads are checked as rows of the server's store, and the read
 * flag through the data provider.
 */
using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Pages.CareDocumentation.Management;

namespace PeltaVex.Tests;

/// <summary>
/// The urine tests of a client, opened by route as the client overview opens them: the
/// list, a new test uploaded, and the read-only details.
/// </summary>
public sealed class UrineTestTests : IAsyncLifetime
{
    private SignedInHost _device;
    /// <summary>
    /// Null until OpenList assigns it.
    /// </summary>
    private HostConsole _host;

    public async Task InitializeAsync() => _device = await SignedInHost.StartLoggedInAsync();

    public async Task DisposeAsync() => await _device.DisposeAsync();

    /// <summary>
    /// Valid only while the editor page is on screen; on any other page the cast throws.
    /// </summary>
    private UrineTestViewModel Editor => (UrineTestViewModel)((UrineTestPage)_host.CurrentPage).BindingContext;

    private async Task OpenList()
    {
        _host = _device.Host;
        await _device.Open<UrineTestListViewModel>(103);
    }

    [Fact]
    public async Task A_new_test_is_uploaded_listed_and_shown_read_only_in_details()
    {
        await OpenList();
        // The seeded test lists its leukocytes before anything is added.
        Assert.Contains("Leukocytes: | negativ", _host.Render());
        // The image button opens an empty editor for a new test.
        await _host.Execute($"tap {_host.Find("image button")}");
        await _host.SettleAsync();

        await _host.Execute($"pick {_host.Find("picker \"Tested by\"")} 1"); // Muster, Anna
        // The test expects picker position 0 to be uploaded as "+" and pH position 2 to be
        // uploaded as "7".
        await _host.Execute($"pick {_host.Find("picker \"Leukocytes\"")} 0");
        await _host.Execute($"pick {_host.Find("picker \"pH\"")} 2");
        await _host.Execute($"tap {_host.Find("button: Done")}");
        Assert.True(await _host.WaitForTextAsync("(UrineTestListPage)"), _host.Render());

        // Single fails if the upload produced no row or more than one for this patient with pH 7.
        var row = Assert.Single(_device.Server.Store().Rows("comburtest"), r => (int)r["patientnummer"] == 103 && (string)r["ph"] == "7");
        Assert.Equal("+", (string)row["lc"]);
        Assert.Equal(4711, (int)row["fachpersonid"]);
        Assert.True(await _host.WaitForTextAsync("Leukocytes: | +"), _host.Render());

        // The first list item is the new test; tapping it opens its details.
        await _host.Execute($"tap {_host.Find("item:")}");
        await _host.SettleAsync();
        Assert.False(Editor.CanEdit);
        Assert.Contains("picker \"pH\": 7   (0=7) (disabled)", _host.Render());
        // Find returns 0 when nothing matches, so the read-only details show no Done button.
        Assert.Equal(0, _host.Find("button: Done"));
    }

    [Fact]
    public async Task Opening_an_unread_test_marks_it_read_and_a_future_time_is_set_back_to_now()
    {
        var provider = _device.Get<IUrinetestDataProviderService>();
        var seeded = Assert.Single(await provider.GetUrinetestListByClientId(103));
        // Marked unread first, so the test can see that opening the entry sets the flag again.
        seeded.EntryHasBeenRead = false;
        await _device.Get<IDataManagerService>().UpdateUrineTest(seeded);

        await OpenList();
        await _host.Execute($"tap {_host.Find("item:")}");
        await _host.SettleAsync();
        Assert.True((await provider.GetUrinetestById(seeded.Id)).EntryHasBeenRead);

        await _host.Execute("back");
        await _host.SettleAsync();
        await _host.Execute($"tap {_host.Find("image button")}");
        await _host.SettleAsync();
        // Set on the dispatcher because the view model is bound to the page. The date is tomorrow,
        // so it lies in the future.
        HostConsole.Dispatcher.Invoke(() => Editor.SelectedStartDate = DateTime.Today.AddDays(1));
        Assert.True(Editor.SelectedStartDate <= DateTime.Now);
        // The toast appears asynchronously, so Until polls for it for up to ten seconds.
        Assert.True(await TestDevice.Until(() => CommunityToolkit.Maui.Alerts.Toast.Last?.Text == Core.Localization.AppResources.toast_featureTime));
    }
}
