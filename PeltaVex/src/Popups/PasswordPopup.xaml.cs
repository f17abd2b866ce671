using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

public partial class PasswordPopup : Popup<string>
{
    private string _password = string.Empty;
    public string Password
    {
        get => _password;
        set
        {
            _password = value;
            OnPropertyChanged(nameof(Password));
        }
    }

    private string _title = string.Empty;
    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    private string _message = string.Empty;
    public string Message
    {
        get => _message;
        set
        {
            _message = value;
            OnPropertyChanged(nameof(Message));
        }
    }

    private string _promtTitle = string.Empty;
    public string PromtTitle
    {
        get => _promtTitle;
        set
        {
            _promtTitle = value;
            OnPropertyChanged(nameof(PromtTitle));
        }
    }

    public PasswordPopup(PasswordPopupOptions options)
    {
        InitializeComponent();
        MainScrollView.WidthRequest = Math.Min((DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density) - 20, 400);
        Init(options);

        BindingContext = this;

        this.Opened += PasswordPopup_Opened;
    }

    private async void PasswordPopup_Opened(object? sender, EventArgs e)
    {
#if IOS
        PasswordEntry.Focus();
#else
        await Task.Delay(200);
        PasswordEntry.Focus();
#endif
    }

    private void Init(PasswordPopupOptions options)
    {
        Title = options.Title;
        Message = options.Message;
        PromtTitle = options.Placeholder;
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await CloseAsync(string.Empty);
    }

    [RelayCommand]
    private async Task Done()
    {
        await CloseAsync(Password);
    }
}
