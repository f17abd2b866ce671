/*
 * Contract for dialogs whose tasks finish with the user's answer: a string from action sheets and
 * prompts, a bool from confirms, and no value from alerts.
 */
using Microsoft.Maui;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IBaseDialogService
    {
        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
        Task<bool> DisplayConfirm(string title, string message, string accept, string cancel);
        Task<string> DisplayPrompt(string title, string message, string accept, string cancel, string initialValue = "", Keyboard keyboard = null);
        Task DisplaySimpleAlert(string title, string message, string cancel);
        Task HideCurrentPopup(bool animate = true);
    }
}
