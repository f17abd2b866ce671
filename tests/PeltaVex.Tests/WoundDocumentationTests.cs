/*
 * Drives the wound documentation of patient 102, whose seeded data hold one entry for wound number
 * 1. Some tests add entries directly through the data manager, then check what the list and
 * history show. Others fill the form through the host console and follow the result into the local
 * providers and the server's store. Find fails with the rendered screen when a target is missing.
 * Do settles the host after every command, so each next lookup sees the updated screen.
 */
using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Pages.CareDocumentation;
using PeltaVex.Pages.CareDocumentation.Management;
using PeltaVex.Popups;
using SkiaSharp;

namespace PeltaVex.Tests;

/// <summary>
/// The wound documentation of a client on the device stand-in against the server stand-in:
/// a new wound with its pick lists, body map and photo; the history of one wound; the actions a
/// wound offers (a copy edited as a new version) and the read-only details.
/// </summary>
public sealed class WoundDocumentationTests : IAsyncLifetime
{
    private const int PatientId = 102;
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        _device = await SignedInHost.StartLoggedInAsync();
        _host = _device.Host;
    }

    public async Task DisposeAsync() => await _device.DisposeAsync();

    [Fact]
    public async Task A_wound_documented_with_its_pick_lists_and_a_photo_reaches_the_database_and_the_server()
    {
        // A throwaway 8×8 PNG that serves as the photo for the file pick.
        var photo = Path.Combine(Path.GetTempPath(), $"wound-{Guid.NewGuid():N}.png");
        using (var bitmap = new SKBitmap(8, 8))
        using (var file = File.Create(photo))
            bitmap.Encode(file, SKEncodedImageFormat.Png, 100);

        await OpenList();
        await Tap("toolbar");
        Assert.IsType<WoundDocumentationPage>(_host.CurrentPage);
        // Each pick chooses an entry by its shown text.
        await Do($"pick {Find("picker \"Origin\"")} Spital");
        await Do($"pick {Find("picker \"Location\"")} 3-Ferse rechts");
        await Do($"pick {Find("picker \"Wound type\"")} acute");
        await Do($"pick {Find("picker \"Kind of wound\"")} Operationswunde");
        await Do($"pick {Find("picker \"Wound cleaning\"")} Ringerlösung");

        // The body map marks the chosen localisation's number.
        await Tap("button: Body map");
        var map = Assert.IsType<LocalisationOverviewPopup>(_host.CurrentPage);
        // Read by reflection from a private field. The map shows number 3, the number in front of
        // the chosen location.
        Assert.Equal(3, typeof(LocalisationOverviewPopup).GetField("_selectedLocalisationNumber", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(map));
        // A click on the background closes the popup.
        await HostConsole.Dispatcher.InvokeAsync(async () => { await map.SendBackgroundClick(); return 0; });
        await _host.SettleAsync();

        // The "file" command gives the host this path for the next file choice. "Choose picture"
        // then asks for a source, which is answered with "Choose file".
        await Do($"file {photo}");
        await Tap("button: Choose picture");
        await Do("answer Choose file");
        Assert.Contains("button: Attachments: 1", _host.Render());
        await Tap("button: Done");

        Assert.True(await _host.WaitForTextAsync("(WoundDocumentationListPage)"), _host.Render());
        // The new wound is the one whose number differs from the seeded wound 1.
        var wound = (await _device.Get<IWoundDocuDataProviderService>().GetWounddocuListByClientId(PatientId)).Single(w => w.WoundNr != 1);
        // The test expects "acute" to be stored as wound type 0, and IsNew to be false once the
        // upload is done.
        Assert.Equal(("Operationswunde", "Ringerlösung", 0, false), (wound.WoundArt, wound.WoundCleaning, wound.WoundType, wound.IsNew));
        // The photo is kept on the progress entry whose Point is the wound number as text.
        var progress = (await _device.Get<IProgressDataProviderService>().GetProgressListForCurrentClient(PatientId)).Single(p => p.Point == wound.WoundNr.ToString());
        Assert.Single(progress.Images);

        var store = _device.Server.Store();
        var row = store.Rows("wunddoku").Single(r => (int)r["wundnr"] == wound.WoundNr);
        // The server row carries the location as the number 3.
        Assert.Equal(("Operationswunde", 3), ((string)row["wundart"], (int)row["lokalisation"]));
        Assert.Contains(store.Pictures(), p => p.ClientId == PatientId);
        Assert.Contains("Attachments: 1", _host.Render());
    }

    [Fact]
    public async Task A_new_wound_without_a_localisation_is_refused_with_its_message()
    {
        await OpenList();
        await Tap("toolbar");
        await Do($"pick {Find("picker \"Wound type\"")} acute");
        await Tap("button: Done");

        // Done is refused with exactly one dialog, whose title is the missing-location message.
        Assert.Equal(AppResources.dialog_woundlocalisationnotset, Assert.Single(_host.Dialogs).Title);
        await Do("answer OK");
        Assert.IsType<WoundDocumentationPage>(_host.CurrentPage);
        // Nothing was saved: only the seeded wound remains.
        Assert.Single(await _device.Get<IWoundDocuDataProviderService>().GetWounddocuListByClientId(PatientId));
    }

    [Fact]
    public async Task The_list_shows_the_newest_entry_of_each_wound_and_a_wounds_history_its_entries_newest_first()
    {
        var data = _device.Get<IDataManagerService>();
        var seeded = Assert.Single(await _device.Get<IWoundDocuDataProviderService>().GetWounddocuListByClientId(PatientId));
        // Wound 1 gets entries dated two days and one day after the seeded one. Wound 7 gets one
        // on the seeded date.
        await data.AddItemAsync(new WoundDocu { PatientId = PatientId, WoundNr = 1, Date = seeded.Date.AddDays(2), WoundArt = "second", EntryHasBeenRead = true });
        await data.AddItemAsync(new WoundDocu { PatientId = PatientId, WoundNr = 1, Date = seeded.Date.AddDays(1), WoundArt = "first", EntryHasBeenRead = true });
        await data.AddItemAsync(new WoundDocu { PatientId = PatientId, WoundNr = 7, Date = seeded.Date, WoundArt = "other wound", EntryHasBeenRead = true });

        await OpenList();
        var list = (WoundDocumentationListViewModel)_host.CurrentPage.BindingContext;
        // One row per wound, the newest of each. For wound 1 that is "second", dated two days
        // after the seed.
        Assert.Equal(["second", "other wound"], list.DisplayedList.Select(w => w.WoundArt));
        Assert.True(list.DisplayedList[0].HasHistory);

        // Tapping the first row switches the same view model to that wound's history.
        await Tap("item:", 1);
        Assert.True(list.IsHistoryView);
        Assert.Contains("Wound no. 1", _host.Render());
        // All three entries of wound 1, newest first: +2 days, +1 day, then the seeded entry.
        Assert.Equal(["second", "first", seeded.WoundArt], list.DisplayedList.Select(w => w.WoundArt));

        await Do("back");
        Assert.IsType<WoundDocumentationListPage>(_host.CurrentPage);
        // Back leaves the history inside the list page and restores one row per wound.
        Assert.Equal(2, list.DisplayedList.Count);
    }

    [Fact]
    public async Task A_wound_in_treatment_offers_its_actions_and_a_copy_is_edited_into_a_new_version_that_is_uploaded()
    {
        var data = _device.Get<IDataManagerService>();
        // Wound 8 has a healing date in the past.
        await data.AddItemAsync(new WoundDocu { PatientId = PatientId, WoundNr = 8, Date = DateTime.Now.AddDays(-3), WoundHealDate = DateTime.Now.AddDays(-1), EntryHasBeenRead = true });
        await OpenList();

        // A healed wound offers nothing.
        await Do($"long {Find("Wound no.: | 8")}");
        Assert.Empty(_host.Dialogs);

        await Do($"long {Find("Wound no.: | 1")}");
        // An active wound offers four actions besides Cancel.
        Assert.Equal(4, Assert.Single(_host.Dialogs).Buttons.Count(b => b != "Cancel"));
        // "Document" asks for confirmation. "Yes" opens an editable copy prefilled with the
        // wound's values.
        await Do("answer Document");
        await Do("answer Yes");
        var form = Assert.IsType<WoundDocumentationPage>(_host.CurrentPage);
        Assert.True(((WoundDocumentationViewModel)form.BindingContext).CanEdit);
        Assert.Contains("picker \"Kind of wound\": Dekubitus", _host.Render());
        await Do($"type {Find("entry \"Other\"")} smaller");
        await Tap("button: Done");

        Assert.True(await _host.WaitForTextAsync("(WoundDocumentationListPage)"), _host.Render());
        var entries = (await _device.Get<IWoundDocuDataProviderService>().GetWounddocuListByClientId(PatientId)).Where(w => w.WoundNr == 1).ToList();
        // The copy is saved as a second entry of wound 1, not over the seeded one.
        Assert.Equal(2, entries.Count);
        Assert.Equal("smaller", entries.OrderByDescending(w => w.Date).First().Others);
        Assert.Contains(_device.Server.Store().Rows("wunddoku"), r => (int)r["wundnr"] == 1 && (string)r["sonstiges"] == "smaller");
    }

    [Fact]
    public async Task An_entry_of_the_history_opens_read_only_with_its_values_and_is_marked_read()
    {
        var seeded = Assert.Single(await _device.Get<IWoundDocuDataProviderService>().GetWounddocuListByClientId(PatientId));
        // Marked unread first, so the test can see that opening the entry sets the flag again.
        seeded.EntryHasBeenRead = false;
        await _device.Get<IDataManagerService>().UpdateWounddocu(seeded);
        await OpenList();
        // The first tap opens the wound's history. The second opens its first entry, the seeded
        // one, as details.
        await Tap("item:", 1);
        await Tap("item:", 1);

        var details = Assert.IsType<WoundDocumentationPage>(_host.CurrentPage);
        var screen = _host.Render();
        Assert.False(((WoundDocumentationViewModel)details.BindingContext).CanEdit);
        Assert.DoesNotContain("button: Done", screen);
        Assert.Contains("picker \"Location\": 1-Sakrum", screen);
        Assert.Contains("picker \"Kind of wound\": Dekubitus ", screen);
        Assert.Contains("(disabled)", screen);
        // Opening the details marked the seeded entry as read.
        Assert.True(Assert.Single(await _device.Get<IWoundDocuDataProviderService>().GetWounddocuListByClientId(PatientId)).EntryHasBeenRead);

        await Do("back");
        Assert.IsType<WoundDocumentationListPage>(_host.CurrentPage);
    }

    private async Task OpenList()
    {
        await _device.Open<WoundDocumentationListViewModel>(PatientId);
        Assert.IsType<WoundDocumentationListPage>(_host.CurrentPage);
    }

    private Task Tap(string text, int occurrence = 1) => Do($"tap {Find(text, occurrence)}");

    /// <summary>
    /// Returns the target's number as the host counts it. A result of 0 means not found and fails
    /// the test with the screen.
    /// </summary>
    private int Find(string text, int occurrence = 1)
    {
        var number = _host.Find(text, occurrence);
        Assert.True(number > 0, $"{text} not on the screen:\n{_host.Render()}");
        return number;
    }

    private async Task Do(string command)
    {
        // SettleAsync waits until the host is idle, so assertions after Do see the finished
        // screen.
        await _host.Execute(command);
        await _host.SettleAsync();
    }
}
