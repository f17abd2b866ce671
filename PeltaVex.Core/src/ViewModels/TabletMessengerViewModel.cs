using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The tablet messenger: the staff list of <see cref="MessengerViewModel"/> beside the chat of the
/// selected colleague, which is a <see cref="ChatViewModel"/> of its own whose members the page
/// binds through this one. MainViewModel opens it on a tablet.
/// </summary>
public partial class TabletMessengerViewModel : MessengerViewModel
{
    private readonly ChatViewModel _chat;

    public TabletMessengerViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService,
        IMessagesDataProviderService messagesDataProviderService, ISyncDataService syncDataService,
        ISettingsService settingsService, ChatViewModel chatViewModel)
        : base(dialogService, navigationService, messagesDataProviderService, syncDataService, settingsService)
    {
        _chat = chatViewModel;
        _chat.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(MessageText))
                OnPropertyChanged(e);
        };
    }

    public ObservableCollection<PushMessage> PushMessageList => _chat.PushMessageList;

    public string MessageText
    {
        get => _chat.MessageText;
        set => _chat.MessageText = value;
    }

    /// <summary>
    /// Called with a message added to the chat; the page scrolls to it.
    /// </summary>
    public Action<PushMessage> OnMessageAdded
    {
        get => _chat.OnMessageAdded;
        set => _chat.OnMessageAdded = value;
    }

    public override async Task ViewAppearing()
    {
        await base.ViewAppearing();
        await _chat.ViewAppearing();
    }

    public override async Task ViewDisappearing()
    {
        await base.ViewDisappearing();
        await _chat.ViewDisappearing();
    }

    /// <summary>
    /// The selected colleague's chat.
    /// </summary>
    [RelayCommand]
    private async Task UpdateMessages(Staff staff)
    {
        if (staff == null)
            return;
        await _chat.Prepare(new MessageTreeViewModelParameter { Id = staff.Id, Fullname = staff.FullNameWithComma });
        // The chat has marked the colleague's messages read: the list drops the badge.
        await LoadStaffList();
    }

    /// <summary>
    /// Sent in the chat of the selected colleague; nothing is sent before one is selected.
    /// </summary>
    [RelayCommand]
    private async Task SendMessage()
    {
        if (SelectedStaff != null)
            await _chat.SendMessageCommand.ExecuteAsync(null);
    }
}
