/*
 * A popup page that binds to its own Message text, which defaults to the localized loading string,
 * and ignores back-button presses.
 */
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;
using PeltaVex.Core.Localization;

namespace PeltaVex.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoadingPopup : PopupPage
{
    public string Message
    {
        get { return _message; }
        set
        {
            _message = value;
            // Raising the change notification lets bound XAML refresh when Message changes after
            // the page is shown.
            OnPropertyChanged(nameof(Message));
        }
    }
    private string _message = AppResources.dialog_loading;
    public LoadingPopup(string message)
    {
        InitializeComponent();
        BindingContext = this;
        // A null or empty message keeps the default loading text.
        if (!string.IsNullOrEmpty(message))
        {
            Message = message;
        }
    }

    /// <summary>
    /// Returning true marks the press as handled, so the popup stays open.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        // Disable the back button on Android
        return true;
    }
}
