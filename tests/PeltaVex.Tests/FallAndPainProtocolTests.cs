using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModelParameters;
using PeltaVex.Pages.CareDocumentation;
using PeltaVex.Pages.CareDocumentation.Management;

namespace PeltaVex.Tests;

/// <summary>
/// The fall protocol and the pain protocol of a client, opened by route as the
/// client overview opens them, on the device stand-in logged in against the server stand-in.
/// </summary>
public sealed class FallAndPainProtocolTests : IAsyncLifetime
{
    // The seeded fall protocol belongs to client 103, the seeded pain protocol to client 101.
    private const int FallClient = 103;
    private const int PainClient = 101;

    /// <summary>
    /// Created in InitializeAsync; _host is only a shortcut to _device.Host, so both stay valid for
    /// exactly one test.
    /// </summary>
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        _device = await SignedInHost.StartLoggedInAsync();
        _host = _device.Host;
    }

    public async Task DisposeAsync() => await _device.DisposeAsync();

    /// <summary>
    /// Forwards to SignedInHost.Open, which wraps the id in a PatientViewModelParameter, navigates
    /// on the dispatcher and waits until the host has settled.
    /// </summary>
    private Task OpenList<TListViewModel>(int patientId) where TListViewModel : Infrastructure.ViewModels.BaseViewModel =>
        _device.Open<TListViewModel>(patientId);

    [Fact]
    public async Task A_fall_protocol_is_added_with_its_pickers_and_comments_and_uploaded()
    {
        await OpenList<FallProtocolListViewModel>(FallClient);
        Assert.IsType<FallProtocolListPage>(_host.CurrentPage);
        // Waiting for the seeded fall site proves the list has loaded before anything is tapped;
        // the rendered screen is the failure message, so a failed run shows what was on the
        // screen.
        Assert.True(await _host.WaitForTextAsync("Bad"), _host.Render());

        await _host.Execute($"tap {_host.Find("image button")}");
        Assert.IsType<FallProtocolPage>(_host.CurrentPage);
        await _host.Execute($"pick {_host.Find(AppResources.fallprotocol_fallsite)} Küche");
        await _host.Execute($"pick {_host.Find(AppResources.fallprotocol_aid)} Rollator");
        await _host.Execute($"pick {_host.Find(AppResources.fallprotocol_situationafter)} Arzt informiert");
        // A comment longer than FallProtocol.MaxCommentLength is cut to it.
        await _host.Execute($"type {_host.Find(AppResources.add_commenthint)} {new string('k', FallProtocol.MaxCommentLength + 20)}");
        // The eighth match of the comment hint is the aid's comment field: the upload check below
        // expects "mit Rollator" in hilfsmittel_bem.
        await _host.Execute($"type {_host.Find(AppResources.add_commenthint, 8)} mit Rollator");
        // Only the first checkbox is ticked, so the upload check expects one flag as "1" and the
        // other as "0".
        await _host.Execute($"tap {_host.Find("checkbox")}");
        await _host.Execute($"tap {_host.Find(AppResources.fallprotocol_save)}");

        // The new fall site shows only after saving has returned to the list and the list has
        // reloaded.
        Assert.True(await _host.WaitForTextAsync("Küche"), _host.Render());
        Assert.IsType<FallProtocolListPage>(_host.CurrentPage);
        // The predicate keeps the seeded row out, so Single checks that exactly one row was
        // uploaded with this fall site.
        var uploaded = Assert.Single(_device.Server.Store().Rows("sturzprotokoll"), r => (string)r["sturzort_st"] == "Küche");
        Assert.Equal((FallClient, "Rollator", "mit Rollator", "Arzt informiert", "1", "0"),
            ((int)uploaded["patientnummer"], (string)uploaded["hilfsmittel"], (string)uploaded["hilfsmittel_bem"],
                (string)uploaded["bettgitter"], (string)uploaded["ang_informiert"], (string)uploaded["zeugen"]));
        // The typed comment is MaxCommentLength + 20 characters long; the stored one must be
        // exactly MaxCommentLength characters, so the 20 extra were cut.
        Assert.Equal(new string('k', FallProtocol.MaxCommentLength), (string)uploaded["sturzort_bem"]);
        // After a successful upload, the local copy must no longer be flagged as new.
        Assert.False(Assert.Single(await _device.Get<IDatabaseService>().GetAllAsync<FallProtocol>(), f => f.Fallsite == "Küche").IsNew);
    }

    [Fact]
    public async Task Fall_protocol_details_show_the_report_read_only_and_mark_it_read()
    {
        await OpenList<FallProtocolListViewModel>(FallClient);
        Assert.True(await _host.WaitForTextAsync("Bad"), _host.Render());

        await _host.Execute($"tap {_host.Find("Bad")}");

        var page = Assert.IsType<FallProtocolPage>(_host.CurrentPage);
        var screen = _host.Render();
        Assert.Contains($"picker \"{AppResources.fallprotocol_fallsite}\": Bad", screen);
        Assert.Contains("Hüftprotektor empfohlen", screen);
        // The absence of the save button from the rendered screen is how read-only mode is
        // detected.
        Assert.DoesNotContain(AppResources.fallprotocol_save, screen);
        await _host.Execute($"pick {_host.Find(AppResources.fallprotocol_fallsite)} Küche");
        // The pick command runs, but the bound selection must still be the seeded "Bad".
        Assert.Equal("Bad", ((FallProtocolViewModel)page.BindingContext).SelectedFallsite.Designation);
        // The local database holds only the seeded protocol, and opening its details must have
        // marked it as read.
        Assert.True(Assert.Single(await _device.Get<IDatabaseService>().GetAllAsync<FallProtocol>()).EntryHasBeenRead);

        // Back from read-only details closes without asking.
        await _host.Execute("back");
        Assert.IsType<FallProtocolListPage>(_host.CurrentPage);
        Assert.Empty(_host.Dialogs);
    }

    [Fact]
    public async Task A_pain_protocol_is_added_on_its_scale_and_uploaded()
    {
        await OpenList<PainProtocolListViewModel>(PainClient);
        Assert.IsType<PainProtocolListPage>(_host.CurrentPage);
        Assert.True(await _host.WaitForTextAsync("Dafalgan"), _host.Render());

        await _host.Execute($"tap {_host.Find("image button")}");
        Assert.IsType<PainProtocolPage>(_host.CurrentPage);
        // Like its sibling lists, the list and the form it opens are pushed in the Shell, not modally.
        Assert.DoesNotContain(", modal)", _host.Render());
        // The pain pickers carry empty labels (see the details test), so they are found by their
        // position, 1 to 3.
        await _host.Execute($"pick {_host.Find("picker", 1)} Bewegungsschmerz");
        await _host.Execute($"pick {_host.Find("picker", 2)} dumpf");
        await _host.Execute($"pick {_host.Find("picker", 3)} Rücken");
        // The page's buttons are back and done (PainProtocolPage.ProtocolLayout.cs).
        await _host.Execute($"tap {_host.Find("button:", 2)}");

        var list = Assert.IsType<PainProtocolListPage>(_host.CurrentPage);
        // Two entries: the seeded record plus the one just saved.
        Assert.Equal(2, ((PainProtocolListViewModel)list.BindingContext).PainProtocolList.Count);
        var spinners = _device.Get<ISpinnerDataProviderService>();
        // The upload stores spinner ids, not texts, so the expected values are looked up by
        // designation in the same lists the pickers show.
        int Id(List<SpinnerModel> items, string designation) => items.Single(s => s.Designation == designation).Id;
        // Single over every row except id 701 asserts that exactly one new row reached the server.
        var uploaded = Assert.Single(_device.Server.Store().Rows("schmerzprot"), r => (int)r["id"] != 701);
        // item4 is expected as 0 because no fourth value was picked.
        Assert.Equal((PainClient, Id(await spinners.GetPainprotocolItem1List(), "Bewegungsschmerz"), Id(await spinners.GetPainprotocolItem2List(), "dumpf"),
                Id(await spinners.GetPainprotocolItem3List(), "Rücken"), 0),
            ((int)uploaded["patientnummer"], (int)uploaded["item1"], (int)uploaded["item2"], (int)uploaded["item3"], (int)uploaded["item4"]));
    }

    [Fact]
    public async Task Pain_protocol_details_show_the_record_read_only_and_mark_it_read()
    {
        await OpenList<PainProtocolListViewModel>(PainClient);
        Assert.True(await _host.WaitForTextAsync("Dafalgan"), _host.Render());

        await _host.Execute($"tap {_host.Find("Dafalgan")}");

        Assert.IsType<PainProtocolPage>(_host.CurrentPage);
        var screen = _host.Render();
        Assert.Contains("picker \"\": Ruheschmerz", screen);
        Assert.Contains("picker \"\": dumpf", screen);
        Assert.Contains("picker \"\": Rücken", screen);
        // A Find result of 0 for a second button is taken to mean that the details page has no
        // done button.
        Assert.Equal(0, _host.Find("button:", 2));
        Assert.True(Assert.Single(await _device.Get<IDatabaseService>().GetAllAsync<PainProtocol>()).EntryHasBeenRead);
        await _host.Execute("back");
        Assert.IsType<PainProtocolListPage>(_host.CurrentPage);
    }

    [Fact]
    public async Task The_pain_protocol_asks_items_2_and_3_only_in_the_view_type_that_has_their_lists()
    {
        await OpenList<PainProtocolListViewModel>(PainClient);
        await _host.Execute($"tap {_host.Find("image button")}");
        Assert.Equal(PainProtocolViewType.Variant1, ((PainProtocolViewModel)_host.CurrentPage.BindingContext).ViewType);
        // Splitting on "picker" yields one more part than there are pickers, so 4 parts mean 3
        // pickers.
        Assert.Equal(3, _host.Render().Split("picker").Length - 1);

        var database = _device.Get<IDatabaseService>();
        // Deleting the lists for items 2 and 3 makes the next form open choose the other view
        // type.
        await database.ExecuteNonQueryAsync("DELETE FROM SpinnerModel WHERE SpinnerTableType IN (?, ?)",
            (int)SpinnerTableType.PainprotocolItem2, (int)SpinnerTableType.PainprotocolItem3);
        var navigation = _device.Get<ITallevioNavigationService>();
        // Opened without a parameter, on the dispatcher as the app does, then settled before the
        // screen is read.
        await HostConsole.Dispatcher.InvokeAsync(async () => { await navigation.NavigateToAsync<PainProtocolViewModel>(); return 0; });
        await _host.SettleAsync();

        Assert.Equal(PainProtocolViewType.Variant2, ((PainProtocolViewModel)_host.CurrentPage.BindingContext).ViewType);
        // One picker, labelled item 1; the item 2 label must be absent.
        Assert.Equal(1, _host.Render().Split("picker").Length - 1);
        Assert.Contains(AppResources.painprotocol_item1, _host.Render());
        Assert.DoesNotContain(AppResources.painprotocol_item2, _host.Render());
    }
}
