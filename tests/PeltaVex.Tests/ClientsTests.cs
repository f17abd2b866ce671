/*
 * Exercises the clients list and the client overview on a host already signed in against the test
 * server. Each test starts from the clients list, reached through the main page's Clients button.
 * Taps look a control up by its rendered text and then wait for the host to settle, so every
 * assertion sees the finished screen. Rows are changed directly in the local database before a
 * client is opened to set up unread entries, a missing first name or an added service. The
 * server's store is read to compare the bytes of downloaded documents.
 */
using PeltaVex.Backend;
using PeltaVex.Core.Constants;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Pages;
using PeltaVex.Pages.CareDocumentation;
using DevicePlatform = PeltaVex.Host.DevicePlatform;

namespace PeltaVex.Tests;

/// <summary>
/// The clients list (search, open) and the client overview (documentation tiles
/// with their new-items badges, the client's documents), as a user drives them from the main page.
/// </summary>
public sealed class ClientsTests : IAsyncLifetime
{
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        // The host returned is already past the login and on the main page.
        _device = await SignedInHost.StartLoggedInAsync();
        _host = _device.Host;
        await Tap("button: Clients");
        Assert.IsType<ClientsListPage>(_host.CurrentPage);
    }

    public async Task DisposeAsync() => await _device.DisposeAsync();

    [Fact]
    public async Task A_client_opened_from_the_list_shows_its_tiles_with_the_unread_entries_and_a_tile_opens_its_list()
    {
        // The client's progress report comes as unread.
        Assert.Equal(1, await _device.Get<IDatabaseService>().ExecuteNonQueryAsync(
            "UPDATE Progress SET EntryHasBeenRead = 0 WHERE PatientId = ?", 101));

        await Tap("Meier, Hedwig");

        var page = Assert.IsType<ClientOverviewPage>(_host.CurrentPage);
        var viewModel = (ClientOverviewViewModel)page.BindingContext;
        Assert.Equal(101, viewModel.CurrentClient.PatientId);
        // One tile for each CareDocumentationType value, in the enum's order.
        Assert.Equal(Enum.GetValues<CareDocumentationType>(), viewModel.CareDocumentationList.Select(t => t.DocumentationType));
        // The badges sum to 1 because only the one progress row is unread.
        Assert.Equal(1, viewModel.CareDocumentationList.Sum(t => t.BadgeValue));
        // The rendered tile carries its badge value beside its title.
        Assert.Contains("item: Progress report | 1 |", _host.Render());
        Assert.Contains("Seestrasse 12", _host.Render());

        await Tap("item: Vital values");
        var list = Assert.IsType<VitalValuesListPage>(_host.CurrentPage);
        // The list page opened from the tile is bound to the same client.
        Assert.Equal(101, ((VitalValuesListViewModel)list.BindingContext).CurrentPatientId);
    }

    [Fact]
    public async Task A_document_is_downloaded_once_and_then_opened_from_the_device_and_a_failed_download_is_told()
    {
        await Tap("Meier, Hedwig");
        await Tap("button: Documents");

        await Tap("item: Pflegebericht.txt");
        // The last file handed to the platform to open is the downloaded document.
        var opened = LastOpened();
        Assert.EndsWith("Pflegebericht.txt", opened);
        // The file on the device must hold exactly the bytes the server stores for that document.
        Assert.Equal(_device.Server.Store().Documents().Single(d => d.Name == "Pflegebericht.txt").Bytes, File.ReadAllBytes(opened));
        // Opening the document does not leave the client overview.
        Assert.IsType<ClientOverviewPage>(_host.CurrentPage);

        // Without the server the downloaded document still opens, the other one cannot be had.
        await _device.Server.StopAsync();
        // With the server stopped and the opened file deleted, the next tap must produce the file
        // again without the server.
        File.Delete(opened);
        await Tap("item: Pflegebericht.txt");
        Assert.True(File.Exists(LastOpened()));

        await Tap("item: Arztbericht.pdf");
        // The failed download shows one dialog with the download error text, and no new file is
        // launched.
        Assert.Equal(AppResources.toast_errorwhiledownloading, Assert.Single(_host.Dialogs).Message);
        Assert.EndsWith("Pflegebericht.txt", LastOpened());
    }

    [Fact]
    public async Task An_additional_service_of_the_client_is_listed_and_deleted_by_a_long_press_after_the_confirmation()
    {
        var data = _device.Get<IDataManagerService>();
        var database = _device.Get<IDatabaseService>();
        // Takes the first service that has a server id.
        var service = (await database.GetAllAsync<Service>()).First(s => s.ServerId != null);
        var day = await data.GetChoosenDateForDataBase();
        // Adds a service for client 101 on the app's chosen day, running from 09:00 to 10:00.
        Assert.True(await data.AddNewService(service, 101, day, day.AddHours(9), day.AddHours(10), "1", "", true, true, null,
            (int)ServiceData.ServiceType.Additional));

        await Tap("Meier, Hedwig");
        await Tap("button: Additional services");
        // The list item shows the name and the 09:00 - 10:00 range taken from the start and end
        // hours.
        Assert.Contains($"item: {service.Name} | 09:00 - 10:00", _host.Render());
        // A long press on the item asks for confirmation before deleting.
        await _host.Execute($"long {_host.Find(service.Name)}");
        Assert.Equal(AppResources.dialog_deleteservice_title, Assert.Single(_host.Dialogs).Title);
        await _host.Execute($"answer {AppResources.dialog_ok}");
        await _host.SettleAsync();

        Assert.DoesNotContain(service.Name, _host.Render());
        // No added service of the additional type is left in the local database at all.
        Assert.DoesNotContain(await database.GetAllAsync<AddedService>(), a => a.ServiceType == (int)ServiceData.ServiceType.Additional);
    }

    [Fact]
    public async Task The_search_narrows_the_list_to_the_matching_first_or_last_names()
    {
        // A client without a first name is passed over, not the end of the search.
        await _device.Get<IDatabaseService>().ExecuteNonQueryAsync("UPDATE Client SET Firstname = NULL WHERE PatientId = ?", 103);
        Assert.Contains("Brunner, Josef", _host.Render());

        // "Mei" matches the last name Meier and drops Brunner.
        await _host.Execute($"type {_host.Find("search")} Mei");
        await _host.SettleAsync();
        Assert.Contains("Meier, Hedwig", _host.Render());
        Assert.DoesNotContain("Brunner, Josef", _host.Render());

        // "Josef" matches a first name only.
        await _host.Execute($"type {_host.Find("search")} Josef");
        await _host.SettleAsync();
        // Exactly one client is left in the view model's list.
        Assert.Equal(["Brunner, Josef"], ((ClientsListViewModel)_host.CurrentPage.BindingContext).ClientsList.Select(c => c.FullnameWithComma));
    }

    private async Task Tap(string text)
    {
        // Unlike the admin menu's Tap, this does not check that the control was found. It waits
        // for the host to settle after the tap.
        await _host.Execute($"tap {_host.Find(text)}");
        await _host.SettleAsync();
    }

    private static string LastOpened()
    {
        // Read under the lock that guards the launched-files list.
        lock (DevicePlatform.LaunchedFiles)
            return DevicePlatform.LaunchedFiles.LastOrDefault();
    }
}
