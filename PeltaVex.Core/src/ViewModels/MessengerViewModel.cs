using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// The messenger staff list: the colleagues from the database (without the user), matched by
/// Filter against last name, first name and number, those with new messages first, then by their
/// last message. The messages are loaded from the server each time the list is shown and when a
/// push message arrives. A tap opens the chat with that colleague.
/// </summary>
public partial class MessengerViewModel : BaseNavigationViewModel
{
    private readonly IMessagesDataProviderService _messagesDataProviderService;
    private readonly ISyncDataService _syncDataService;
    private readonly ISettingsService _settingsService;

    [ObservableProperty]
    private string _filter;

    [ObservableProperty]
    private List<Staff> _staffList = new();

    [ObservableProperty]
    private Staff _selectedStaff;

    public MessengerViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService,
        IMessagesDataProviderService messagesDataProviderService, ISyncDataService syncDataService,
        ISettingsService settingsService)
        : base(dialogService, navigationService)
    {
        _messagesDataProviderService = messagesDataProviderService;
        _syncDataService = syncDataService;
        _settingsService = settingsService;
    }

    public override async Task ViewAppearing()
    {
        TallevioMessagingService.Register<TallevioMessagingService.RemoteNotificationMessage>(this, async _ => await LoadMessages());
        await LoadMessages();
    }

    public override Task ViewDisappearing()
    {
        TallevioMessagingService.Unregister<TallevioMessagingService.RemoteNotificationMessage>(this);
        return Task.CompletedTask;
    }

    partial void OnFilterChanged(string value) => _ = LoadStaffList();

    private async Task LoadMessages()
    {
        await _syncDataService.SyncMessages();
        await LoadStaffList();
    }

    protected async Task LoadStaffList()
    {
        StaffList = await _messagesDataProviderService.StaffMatchingLastnameListSorted(await _settingsService.GetStaffId(), Filter ?? string.Empty);
    }

    /// <summary>
    /// The selection is cleared again (which calls this with null), so that the same colleague
    /// can be tapped again after coming back.
    /// </summary>
    [RelayCommand]
    private async Task ShowChat(Staff staff)
    {
        if (staff == null)
            return;
        SelectedStaff = null;
        await NavigationService.NavigateToAsync<ChatViewModel, MessageTreeViewModelParameter>(
            new MessageTreeViewModelParameter { Id = staff.Id, Fullname = staff.FullNameWithComma });
    }
}
