/*
 * Runs the device's network, sync, document and push services against a backend started in-process
 * on a local port. Each test gets its own server and online TestDevice from InitializeAsync.
 * DisposeAsync tears them down device first, then server. LogIn points the network service and the
 * stored settings at that server, then authenticates and saves the result. The sync, upload,
 * download and push tests all need that call before they run. Results are checked in the device's
 * database or in the server's Store().
 */
using Microsoft.AspNetCore.Builder;
using PeltaVex.Backend;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Api;

namespace PeltaVex.Tests;

/// <summary>
/// The app's network and sync layer against the server stand-in on a free local port.
/// </summary>
public sealed class ServerTests : IAsyncLifetime
{
    /// <summary>
    /// Set anew in InitializeAsync before each test; null until then.
    /// </summary>
    private WebApplication _server;
    private TestDevice _device;

    public async Task InitializeAsync()
    {
        _server = await BackendServer.StartAsync();
        _device = new TestDevice(online: true);
    }

    public async Task DisposeAsync()
    {
        // Closes the device's database and deletes its data folder before the server stops.
        await _device.DisposeAsync();
        await _server.DisposeAsync();
    }

    private async Task<INetworkDataService> LogIn(string userId = "4711", string password = "Secret1")
    {
        var network = _device.Get<INetworkDataService>();
        var settings = _device.Get<ISettingsService>();
        // The network service gets the address directly, and the settings keep their own copy;
        // both must point at the same server.
        network.Init(_server.BaseAddress());
        await settings.SetServerUrl(_server.BaseAddress());
        var auth = await network.Authenticate(userId, password);
        Assert.True(auth.IsSuccess);
        // Stores the session under this user. The push inbox call below passes no credentials and
        // relies on the user saved here.
        await settings.UpdateSettings(auth, userId, password);
        return network;
    }

    [Fact]
    public async Task Login_checks_the_password_and_the_licence_count()
    {
        var network = _device.Get<INetworkDataService>();
        network.Init(_server.BaseAddress());

        var wrong = await network.Authenticate("4711", "wrong");
        Assert.False(wrong.IsSuccess);
        // A wrong password is refused with error code 0.
        Assert.Equal(0, wrong.ErrorCode);
        Assert.True((await network.Authenticate("4711", "Secret1")).IsSuccess);
        Assert.True((await network.Authenticate("4712", "Pflege2")).IsSuccess);

        // After two different users have logged in, the test expects a third user to be refused
        // with -4.
        var third = await network.Authenticate("4713", "Spitex3");
        Assert.False(third.IsSuccess);
        Assert.Equal(-4, third.ErrorCode);
    }

    [Fact]
    public async Task A_full_sync_fills_the_tables()
    {
        await LogIn();

        // true asks for a full sync, which is needed before the tables below can be non-empty.
        Assert.Equal(SyncResult.Success, await _device.Get<ISyncDataService>().SyncData(true));

        var database = _device.Get<IDatabaseService>();
        Assert.NotEmpty(await database.GetAllAsync<Client>());
        Assert.NotEmpty(await database.GetAllAsync<Service>());
        Assert.NotEmpty(await database.GetAllAsync<SpinnerModel>());
        Assert.NotEmpty(await database.GetAllAsync<Progress>());
        Assert.NotEmpty(await database.GetAllAsync<Medication>());
        Assert.NotEmpty(await database.GetAllAsync<Document>());
        // Dates are compared in local time, so an added service stored in UTC still counts as
        // today's.
        Assert.Contains(await database.GetAllAsync<AddedService>(), s => s.Date.ToLocalTime().Date == DateTime.Today);
    }

    [Fact]
    public async Task A_new_vital_value_is_uploaded_and_comes_back_synced()
    {
        await LogIn();
        var sync = _device.Get<ISyncDataService>();
        await sync.SyncData(true);
        // First throws if the full sync brought no client.
        var patientId = (await _device.Get<IDatabaseService>().GetAllAsync<Client>()).First().PatientId;

        // IsNew marks the value as created on the device. The date lies five minutes in the past.
        var result = await _device.Get<IDataManagerService>().AddNewVitalValues(
            new VitalValues { PatientId = patientId, Date = DateTime.Now.AddMinutes(-5), Pulse = "88", IsNew = true });
        Assert.Equal(SyncResult.Success, result);
        // An incremental sync that brings the uploaded value back from the server.
        await sync.SyncData(false);

        var rows = (await _device.Get<IVitalValuesDataProviderService>().GetVitalvalueListByClientId(patientId))
            .Where(v => v.Pulse == "88").ToList();
        // Exactly one row: the value came back without a duplicate, with IsNew cleared and a
        // ServerId set.
        var row = Assert.Single(rows);
        Assert.False(row.IsNew);
        Assert.NotNull(row.ServerId);
    }

    [Fact]
    public async Task A_client_document_downloads_and_opens_from_the_database()
    {
        await LogIn();
        await _device.Get<ISyncDataService>().SyncData(true);
        var documents = _device.Get<IDocumentService>();
        var document = (await _device.Get<IDatabaseService>().GetAllAsync<Document>()).First(d => d.Name.EndsWith(".txt"));

        // Fetches the file by id and server path and stores its bytes in the local database.
        var downloaded = await documents.DownloadDocumentToDatabase(document.Id, document.Path);

        Assert.True(downloaded.IsSuccess);
        var bytes = await documents.LoadDocumentFromDatabase(document.Id);
        Assert.NotEmpty(bytes);
        // The loaded bytes must match the server's copy byte for byte, matched by document name.
        Assert.Equal(_server.Store().Documents().Single(d => d.Name == document.Name).Bytes, bytes);
    }

    [Fact]
    public async Task A_message_sent_by_one_staff_member_reaches_another()
    {
        var network = await LogIn();
        // The sender's credentials travel in the request itself.
        var sent = await network.AuthenticateAndSendPush(new AuthSetPushRequest
            { UserId = "4711", Password = "Secret1", PushTo = "4712", Visibility = "1", Message = "Please call Mrs Meier", Command = "0" });
        Assert.True(sent.IsSuccess);

        // Logs in again as the recipient. The service obtained by the first LogIn is reused
        // afterwards.
        await LogIn("4712", "Pflege2");
        var inbox = await network.AuthenticateAndGetPush();

        Assert.True(inbox.IsSuccess);
        // StaffId identifies the sender, 4711.
        Assert.Contains(inbox.Messages, m => m.Message == "Please call Mrs Meier" && m.StaffId == 4711);
    }
}
