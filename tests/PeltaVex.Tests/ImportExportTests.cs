/*
 * Opens a client's fluid balance list by navigating to its view model for patient 102 on a
 * signed-in host. It then drives the list and the entry editor with console commands. One test
 * adds an entry and checks both the row the server stored and the shown balance. The other marks a
 * seeded entry unread, opens it, and then checks that a future start date is set back.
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
/// The fluid balance of a client, opened by route as the client overview opens it: the
/// list with its balance, a new entry uploaded, and the read-only details.
/// </summary>
public sealed class ImportExportTests : IAsyncLifetime
{
    private SignedInHost _device;
    private HostConsole _host;

    /// <summary>
    /// _host is set in OpenList, not here, so each test calls OpenList before it uses _host.
    /// </summary>
    public async Task InitializeAsync() => _device = await SignedInHost.StartLoggedInAsync();

    public async Task DisposeAsync() => await _device.DisposeAsync();

    /// <summary>
    /// Casts the current page, so it is valid only while the editor page is shown.
    /// </summary>
    private ImportExportViewModel Editor => (ImportExportViewModel)((ImportExportPage)_host.CurrentPage).BindingContext;

    private async Task OpenList()
    {
        _host = _device.Host;
        await _device.Open<ImportExportListViewModel>(102);
    }

    [Fact]
    public async Task A_new_entry_is_uploaded_listed_with_its_balance_and_shown_read_only_in_details()
    {
        await OpenList();
        // The seeded entry alone: intake 250 minus output 0 gives a balance of 250.
        Assert.Contains("Intake: | 250 | ml | Output: | 0 | ml | Balance: | 250 | ml", _host.Render());
        await _host.Execute($"tap {_host.Find("image button")}");
        await _host.SettleAsync();

        await _host.Execute($"type {_host.Find("entry \"Intake amount\"")} 500");
        await _host.Execute($"type {_host.Find("entry \"Output amount\"")} 200");
        // Picks item 2 of the intake type picker. The server row below shows which type that is.
        await _host.Execute($"pick {_host.Find("picker \"Type of intake\"")} 2");
        await _host.Execute($"type {_host.Find("editor \"Comment on intake\"")} Tee");
        await _host.Execute($"tap {_host.Find("image button")}");
        // Saving returns to the list page.
        Assert.True(await _host.WaitForTextAsync("(ImportExportListPage)"), _host.Render());

        // The server stores the entry with its own column names. The row is matched by patient 102
        // and intake 500.
        var row = Assert.Single(_device.Server.Store().Rows("ein_ausfuhr"), r => (int)r["patientnummer"] == 102 && (double)r["einfuhr"] == 500);
        Assert.Equal(200, (double)row["ausfuhr"]);
        Assert.Equal("Trinken", (string)row["einfuhrart"]);
        Assert.Equal("Tee", (string)row["einfuhr_bem"]);
        // The list now shows 500 in and 200 out, so the balance is 500 − 200 = 300.
        Assert.True(await _host.WaitForTextAsync("Intake: | 500 | ml | Output: | 200 | ml | Balance: | 300 | ml"), _host.Render());

        await _host.Execute($"tap {_host.Find("item:")}");
        await _host.SettleAsync();
        // An entry opened from the list is read-only, and the editor has no save button (Find
        // gives 0).
        Assert.False(Editor.CanEdit);
        Assert.Equal(500, Editor.CurrentImportExport.Import);
        Assert.Contains("picker \"Type of intake\": Trinken", _host.Render());
        Assert.Equal(0, _host.Find("image button"));
    }

    [Fact]
    public async Task Opening_an_unread_entry_marks_it_read_and_a_future_time_is_set_back_to_now()
    {
        var provider = _device.Get<IImportExportDataProviderService>();
        var seeded = Assert.Single(await provider.GetImportExportListByClientId(102));
        // Marked unread through the data manager, the same path the app uses for updates.
        seeded.EntryHasBeenRead = false;
        await _device.Get<IDataManagerService>().UpdateImportExport(seeded);

        await OpenList();
        await _host.Execute($"tap {_host.Find("item:")}");
        await _host.SettleAsync();
        // Opening the details marks the stored entry read again.
        Assert.True((await provider.GetImportExportById(seeded.Id)).EntryHasBeenRead);

        await _host.Execute("back");
        await _host.SettleAsync();
        await _host.Execute($"tap {_host.Find("image button")}");
        await _host.SettleAsync();
        // Set on the dispatcher. A start on the next day lies in the future, so the editor must
        // move date plus time back to no later than now and show its toast.
        HostConsole.Dispatcher.Invoke(() => Editor.SelectedStartDate = DateTime.Today.AddDays(1));
        Assert.True(Editor.SelectedStartDate.Add(Editor.SelectedStartTime) <= DateTime.Now);
        Assert.True(await TestDevice.Until(() => CommunityToolkit.Maui.Alerts.Toast.Last?.Text == Core.Localization.AppResources.toast_featureTime));
    }
}
