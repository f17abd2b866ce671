// Stand-in for the Mopups package (not served here): the members the app calls. A popup page is
// shown as a modal page of the app's window and kept on a stack of its own.
using Microsoft.Maui.Controls;
using Mopups.Interfaces;
using Mopups.Pages;

namespace Mopups.Pages
{
    /// <summary>
    /// A page shown above the current page.
    /// </summary>
    public class PopupPage : ContentPage
    {
    }
}

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Mopups.Services
{
    public class MopupService : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new();

        public static IPopupNavigation Instance { get; } = new MopupService();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        private static INavigation Navigation => Application.Current?.Windows.FirstOrDefault()?.Page?.Navigation;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            _stack.Add(page);
            if (Navigation is { } navigation)
                await navigation.PushModalAsync(page, animate);
        }

        public Task PopAsync(bool animate = true) =>
            _stack.Count == 0 ? Task.CompletedTask : RemovePageAsync(_stack[^1], animate);

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!_stack.Remove(page))
                return;
            var navigation = Navigation;
            if (navigation == null || !navigation.ModalStack.Contains(page))
                return;
            if (navigation.ModalStack[^1] == page)
                await navigation.PopModalAsync(animate);
            else
                navigation.RemovePage(page);
        }
    }
}
