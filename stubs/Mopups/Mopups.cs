// Stand-in for the Mopups package (not served here): the members the app calls. A popup page is
// shown as a modal page of the app's window and kept on a stack of its own.
using Microsoft.Maui.Controls;
using Mopups.Interfaces;
using Mopups.Pages;

namespace Mopups.Pages
{
    /// <summary>
    /// A page shown above the current page. Its BackgroundColor is the overlay around its content;
    /// a click there (SendBackgroundClick, raised by whoever plays the device) closes the page when
    /// CloseWhenBackgroundIsClicked is true. The back button goes to OnBackButtonPressed, which a
    /// popup overrides to keep itself open; by default it closes the popup.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(
            nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public PopupPage()
        {
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetPresentationMode(this, PresentationMode.ModalNotAnimated);
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>
        /// Raised on a click on the background around the content.
        /// </summary>
        public event EventHandler BackgroundClicked;

        /// <summary>
        /// A click on the background: raises BackgroundClicked, then closes the page when
        /// CloseWhenBackgroundIsClicked is true and OnBackgroundClicked does not keep it.
        /// </summary>
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (OnBackgroundClicked())
            {
                await Services.MopupService.Instance.RemovePageAsync(this);
            }
        }

        /// <summary>
        /// Whether a background click closes the page (CloseWhenBackgroundIsClicked by default).
        /// </summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        /// <summary>
        /// The back button: closes the popup unless an override returns true.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _ = Services.MopupService.Instance.RemovePageAsync(this);
            return true;
        }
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
