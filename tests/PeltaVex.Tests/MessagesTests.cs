using PeltaVex.Backend;
using PushMessage = PeltaVex.Core.Models.DataBase.PushMessage;
using PeltaVex.Core.ViewModels;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Pages;

namespace PeltaVex.Tests;

/// <summary>
/// The messages on the device stand-in against the server stand-in: the staff list with its
/// filter, opened by the main page's button, the chat, and sending through the server.
/// </summary>
public sealed class MessagesTests : IAsyncLifetime
{
    private const string Text = "Bitte Frau Frei anrufen";
    private SignedInHost _device;
    private HostConsole _host;

    public async Task InitializeAsync()
    {
        _device = await SignedInHost.StartLoggedInAsync();
        _host = _device.Host;
    }

    public async Task DisposeAsync() => await _device.DisposeAsync();

    [Fact]
    public async Task A_message_sent_by_4711_in_the_chat_reaches_4712_through_the_server_and_shows_in_4712s_chat()
    {
        // "Kel" narrows the list to Keller, who is 4712 (see the number filter below).
        await OpenChat("Kel", "Keller, Beat");
        await _host.Execute($"type {_host.Find("editor")} {Text}");
        await _host.Execute($"tap {_host.Find("image button")}");

        Assert.Contains(Text, _host.Render());
        // Until polls every 50 ms for up to ten seconds, because the send reaches the server in
        // the background.
        Assert.True(await TestDevice.Until(() => _device.Server.Store().PushFor(4712).Any(m => m.Sid == 4711 && m.Message == Text)));

        // 4712 logs in on this device, whose database then holds no message (as another device).
        await _host.Execute("back");
        // Chat, then messenger, back to the main page, where the Log out button is.
        await _host.Execute("back");
        await _host.Execute($"tap {_host.Find("button: Log out")}");
        // Emptying the local messages means the text can only reappear by coming from the server.
        await _device.Get<IDatabaseService>().ExecuteNonQueryAsync("delete from PushMessage");
        // The device knows 4712 by name now (LogIn waits for the number).
        await _device.EnterOrganization("2346", "4712");
        Assert.True(await _host.WaitForTextAsync("item *: Beat Keller"), _host.Render());
        await _host.Execute($"type {_host.Find("entry \"Password\"")} Pflege2");
        // The user step's Login button is the second one on the page.
        await _host.Execute($"tap {_host.Find("button: Login", 2)}");
        // The first sync after login can take longer, hence the 30-second wait.
        Assert.True(await _host.WaitForTextAsync("(MainPage)", TimeSpan.FromSeconds(30)), _host.Render());

        await OpenChat("Muster", "Muster, Anna");
        // Anna Muster is the first user, so her chat must now show the text sent to 4712.
        Assert.True(await _host.WaitForTextAsync(Text), _host.Render());
    }

    [Fact]
    public async Task The_staff_filter_matches_last_name_first_name_or_number_and_never_the_user()
    {
        await _host.Execute($"tap {_host.Find("button: Messages")}");
        var messenger = Assert.IsType<MessengerViewModel>(Assert.IsType<MessengerPage>(_host.CurrentPage).BindingContext);

        // Both colleagues have an unread message; the later one comes first.
        Assert.True(await TestDevice.Until(() => messenger.StaffList.Select(s => s.Lastname).SequenceEqual(["Rossi", "Keller"])));
        // The lowercase "kel" still lists Keller, so last names match regardless of case.
        Assert.True(await Lists(messenger, "kel", "Keller"));
        Assert.True(await Lists(messenger, "Carla", "Rossi"));
        Assert.True(await Lists(messenger, "4712", "Keller"));
        // "Anna" is the logged-in user's own first name, and the expected list is empty.
        Assert.True(await Lists(messenger, "Anna"));
    }

    [Fact]
    public async Task Sending_an_empty_message_sends_and_stores_nothing()
    {
        var sentBefore = _device.Server.Store().PushFor(4712).Count;
        var chat = await OpenChat("Kel", "Keller, Beat");
        var shownBefore = chat.PushMessageList.Count;

        // Only spaces are typed after the editor reference.
        await _host.Execute($"type {_host.Find("editor")}    ");
        await _host.Execute($"tap {_host.Find("image button")}");

        Assert.True(string.IsNullOrEmpty(chat.MessageText));
        Assert.Equal(shownBefore, chat.PushMessageList.Count);
        Assert.Equal(sentBefore, _device.Server.Store().PushFor(4712).Count);
        // A message stored with id "0" would be a local record that never got a server id.
        Assert.DoesNotContain(await _device.Get<IDatabaseService>().GetAllAsync<PushMessage>(), m => m.MessageId == "0");
    }

    /// <summary>
    /// The messages button of the main page, the filter typed into the search bar, the colleague tapped.
    /// </summary>
    private async Task<ChatViewModel> OpenChat(string filter, string name)
    {
        await _host.Execute($"tap {_host.Find("button: Messages")}");
        Assert.IsType<MessengerPage>(_host.CurrentPage);
        await _host.Execute($"type {_host.Find("search")} {filter}");
        // Waiting for the name shows that the filter has been applied before the tap.
        Assert.True(await _host.WaitForTextAsync(name), _host.Render());
        await _host.Execute($"tap {_host.Find(name)}");
        Assert.True(await _host.WaitForTextAsync("(ChatPage)"), _host.Render());
        Assert.Contains($"{name}", _host.Render());
        return (ChatViewModel)_host.CurrentPage.BindingContext;
    }

    private static Task<bool> Lists(MessengerViewModel messenger, string filter, params string[] lastnames)
    {
        // The filter is set on the dispatcher, like a UI change; with no last names given, Until
        // waits for an empty list.
        HostConsole.Dispatcher.Invoke(() => messenger.Filter = filter);
        return TestDevice.Until(() => messenger.StaffList.Select(s => s.Lastname).SequenceEqual(lastnames));
    }
}
