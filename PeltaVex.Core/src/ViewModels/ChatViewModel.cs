/*
 * Shows the conversation with one colleague. Prepare stores the colleague's id and reads this
 * user's staff id and password, then LoadMessages syncs the server into the database and rebuilds
 * PushMessageList from the database. After each rebuild, OnMessageAdded gets the last message, and
 * each unread message from the colleague is marked read locally and then on the server. Any
 * message that cannot reach the server is flagged in the database. A send shows the message at
 * once, posts it, and writes it to the database whether or not the post worked. The push-message
 * handler exists only between ViewAppearing and ViewDisappearing.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Api;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// Chat with one colleague (_currentComStaff). Incoming messages are marked read locally and on
/// the server, and sends that fail are stored for a later retry. While the chat is shown, a push
/// message loads the messages from the server again.
/// </summary>
public partial class ChatViewModel : BaseNavigationViewModel
{
    private readonly IDataManagerService _dataManagerService;
    private readonly INetworkDataService _networkDataService;
    private readonly IMessagesDataProviderService _messagesDataProviderService;
    private readonly ISyncDataService _syncDataService;
    private readonly ISettingsService _settingsService;

    [ObservableProperty]
    private string _messageText;

    [ObservableProperty]
    private string _barTitle;

    /// <summary>
    /// The colleague's staff id. It stays 0 until Prepare runs, and LoadMessages does nothing while
    /// it is 0.
    /// </summary>
    private int _currentComStaff;
    /// <summary>
    /// This user's staff id and password are read once in Prepare and sent with every server
    /// request.
    /// </summary>
    private int _myStaffId;
    private string _myPassword;

    public ChatViewModel(
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService,
        IDataManagerService dataManagerService,
        INetworkDataService networkDataService,
        IMessagesDataProviderService messagesDataProviderService,
        ISyncDataService syncDataService,
        ISettingsService settingsService) : base(dialogService, navigationService)
    {
        _dataManagerService = dataManagerService;
        _networkDataService = networkDataService;
        _messagesDataProviderService = messagesDataProviderService;
        _syncDataService = syncDataService;
        _settingsService = settingsService;
    }

    [ObservableProperty]
    private ObservableCollection<PushMessage> _pushMessageList = new ObservableCollection<PushMessage>();

    /// <summary>
    /// Called with a message added to the chat; the page scrolls to it.
    /// </summary>
    public Action<PushMessage> OnMessageAdded { get; set; }

    protected override async Task InitializeParamAsync(object navigationData)
    {
        await base.InitializeParamAsync(navigationData);
        // Only a MessageTreeViewModelParameter starts the chat; any other parameter leaves
        // _currentComStaff at 0 and the list empty.
        if (navigationData is MessageTreeViewModelParameter parameter)
            await Prepare(parameter);
    }

    public async Task Prepare(MessageTreeViewModelParameter parameter)
    {
        BarTitle = parameter.Fullname;

        _currentComStaff = parameter.Id;

        // The credentials are read before LoadMessages, because marking messages read already
        // needs them for the server.
        _myStaffId = await _settingsService.GetStaffId();
        _myPassword = await _settingsService.GetPassword();

        await LoadMessages();
    }

    public override Task ViewAppearing()
    {
        // The handler is registered with this view model as recipient, so the Unregister in
        // ViewDisappearing removes it. It ignores the message content and reloads the whole
        // conversation.
        TallevioMessagingService.Register<TallevioMessagingService.RemoteNotificationMessage>(this, async _ => await LoadMessages());
        return Task.CompletedTask;
    }

    public override Task ViewDisappearing()
    {
        TallevioMessagingService.Unregister<TallevioMessagingService.RemoteNotificationMessage>(this);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The server's messages into the database, then the conversation from the database.
    /// </summary>
    private async Task LoadMessages()
    {
        if (_currentComStaff == 0)
            return;
        // The sync runs before the refresh, so the database read already contains messages that
        // just arrived on the server.
        await _syncDataService.SyncMessages();
        await RefreshMessageList();
    }

    public async Task RefreshMessageList()
    {
        // Read first and shown at once, so that a second load (a push message) cannot interleave.
        var messages = await _messagesDataProviderService.GetMessageListById(_currentComStaff);
        PushMessageList.Clear();
        foreach (var pushMessage in messages)
            PushMessageList.Add(pushMessage);

        // An empty conversation raises no OnMessageAdded.
        if (PushMessageList.Count > 0)
            OnMessageAdded?.Invoke(PushMessageList[^1]);

        // Each unread message of the colleague is marked read, so one server request goes out
        // per such message.
        foreach (var pushMessage in messages.Where(m => m.StaffId == _currentComStaff && !m.IsViewed))
            await MarkMessagesAsReadByMessageId(pushMessage.MessageId);
    }

    private async Task MarkMessagesAsReadByMessageId(string mid)
    {
        // This runs on every call, so with three unread messages the colleague's row is set read
        // three times.
        await _dataManagerService.UpdateStaffSetAsRead(_currentComStaff);
        await _dataManagerService.MarkMessagesFromMessageTreeAsRead(mid);

        // The local read state is written before the network check, so it stands even when the
        // server step fails. That failure only adds the not-transferred mark.
        if (IsConnectedToNetwork())
        {
            var authMarkByMessage = new AuthMarkByMessageRequest
            {
                UserId = _myStaffId.ToString(),
                Password = _myPassword,
                MessageId = mid
            };
            var response = await _networkDataService.AuthenticateAndMarkMessagesByMessageId(authMarkByMessage);
            if (!response.IsSuccess)
                await _dataManagerService.MarkMessagesFromMessageTreeAsNotTransferedByMessageId(mid);
        }
        else
        {
            await _dataManagerService.MarkMessagesFromMessageTreeAsNotTransferedByMessageId(mid);
        }
    }

    [RelayCommand]
    private async Task SendMessage()
    {
        // The box is cleared before the check, so whitespace-only input is cleared as well but
        // nothing is sent.
        var messageText = MessageText;
        MessageText = string.Empty;

        if (!string.IsNullOrWhiteSpace(messageText))
        {
            // The MessageId "0" is set locally before any post. IsViewed is true, so the message
            // counts as read.
            var message = new PushMessage
            {
                MessageId = "0",
                StaffId = _myStaffId,
                EID = _currentComStaff,
                Date = GetDate(),
                Message = messageText,
                IsViewed = true,
            };

            // The message is shown before the network call, so it appears even if the post fails.
            PushMessageList.Add(message);
            OnMessageAdded?.Invoke(message);

            var authSetPush = new AuthSetPushRequest
            {
                UserId = _myStaffId.ToString(),
                Password = _myPassword,
                PushTo = _currentComStaff.ToString(),
                Visibility = "1",
                Message = messageText,
                Command = "0"
            };
            var response = await _networkDataService.AuthenticateAndSendPush(authSetPush);
            if (!response.IsSuccess)
            {
                // Transfer = 1 marks a failed post. The message is written to the database in both
                // cases, carrying this flag.
                message.Transfer = 1;
            }
            await _dataManagerService.WriteOwnMessageToDb(message);
            // The colleague's date is set to the full local DateTime, not to the formatted string
            // held in the message.
            await _dataManagerService.UpdateStaffNewDate(_currentComStaff,GetDateFull());
        }
    }

    /// <summary>
    /// The day first, as PushMessage.Date is read (dd.MM.yyyy HH:mm:ss).
    /// </summary>
    private string GetDate()
    {
        // This is local time on a 24-hour clock. The dots are literal, but ':' is the current
        // culture's time separator.
        return DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
    }

    private DateTime GetDateFull()
    {
        return DateTime.Now; 
    }

    private bool IsConnectedToNetwork()
    {
        return ConnectivityHelper.IsConnectedToNetwork() ? true : false;
    }
}
