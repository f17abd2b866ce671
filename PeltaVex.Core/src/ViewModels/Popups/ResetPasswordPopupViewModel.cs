using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Core.ViewModels.Popups;

/// <summary>
/// The change-password popup (ResetPasswordPopup): the current and the new password. The popup's
/// validations check the current one against LastPassword and the new one against the rules and
/// the user's names; the caller sends the new password to the server.
/// </summary>
public partial class ResetPasswordPopupViewModel : BaseNavigationViewModel
{
    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _message = string.Empty;

    [ObservableProperty]
    private string _currentPassword = string.Empty;

    [ObservableProperty]
    private string _newPassword = string.Empty;

    [ObservableProperty]
    private string _lastPassword = string.Empty;

    [ObservableProperty]
    private string _firstname = string.Empty;

    [ObservableProperty]
    private string _lastname = string.Empty;

    public ResetPasswordPopupViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService)
        : base(dialogService, navigationService)
    {
        TrackBusyState = false;
    }

    public void Init(ResetPasswordPopupOptions options)
    {
        Title = options.Title ?? string.Empty;
        Message = options.Message ?? string.Empty;
        LastPassword = options.LastPassword ?? string.Empty;
        Firstname = options.Firstname ?? string.Empty;
        Lastname = options.Lastname ?? string.Empty;
        CurrentPassword = string.Empty;
        NewPassword = string.Empty;
    }

    [RelayCommand]
    private Task Cancel() => DialogService.ClosePopup(new ResetPasswordPopupResult { IsSuccess = false });

    /// <summary>
    /// The form's submit: it runs only when every validation of the form passes.
    /// </summary>
    [RelayCommand]
    private Task Done() => DialogService.ClosePopup(new ResetPasswordPopupResult
    {
        IsSuccess = true,
        NewPassword = NewPassword,
    });
}
