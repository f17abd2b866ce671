// Stand-in for CommunityToolkit.Maui's popups (the package is not served here), written from the
// app's calls only: five popup XAMLs have a Popup<T> root (x:TypeArguments; HorizontalOptions,
// VerticalOptions, Margin, Padding, BackgroundColor, MaximumWidthRequest), their code raises
// CloseAsync(result) and listens to Opened and Closed; TallevioDialogService shows them with
// Page.ShowPopupAsync<TResult>(view, options) (options from PopupOptions:
// CanBeDismissedByTappingOutsideOfPopup, PageOverlayColor, Shape), reads IPopupResult<T>.Result,
// and its view models close the open popup with Page.ClosePopupAsync(result).
//
// A popup is shown as a modal page (PopupContainerPage, whose Content is the popup's view) pushed
// on the page's Navigation; the task of ShowPopupAsync completes when the popup closes, after the
// modal page is popped.
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;

namespace CommunityToolkit.Maui.Core
{
    public interface IPopupOptions
    {
        /// <summary>
        /// Tapping beside the popup (or the back button) closes it with no result.
        /// </summary>
        bool CanBeDismissedByTappingOutsideOfPopup { get; }

        /// <summary>
        /// The colour laid over the page behind the popup.
        /// </summary>
        Color PageOverlayColor { get; }

        /// <summary>
        /// The outline of the popup.
        /// </summary>
        Shape Shape { get; }
    }

    public interface IPopupResult
    {
        /// <summary>
        /// True when the popup was closed by a tap beside it (or the back button), not by itself.
        /// </summary>
        bool WasDismissedByTappingOutsideOfPopup { get; }
    }

    public interface IPopupResult<out TResult> : IPopupResult
    {
        /// <summary>
        /// What the popup closed with (the default of TResult when it closed with nothing of that type).
        /// </summary>
        TResult Result { get; }
    }
}

namespace CommunityToolkit.Maui
{
    public class PopupOptions : IPopupOptions
    {
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        public Color PageOverlayColor { get; set; } = Colors.Black.WithAlpha(0.3f);

        public Shape Shape { get; set; }
    }

    public class PopupResult<TResult>(TResult result, bool wasDismissedByTappingOutsideOfPopup) : IPopupResult<TResult>
    {
        public TResult Result { get; } = result;

        public bool WasDismissedByTappingOutsideOfPopup { get; } = wasDismissedByTappingOutsideOfPopup;
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>
    /// A view shown above the page by ShowPopupAsync.
    /// </summary>
    public class Popup : ContentView
    {
        /// <summary>
        /// Raised when the popup has been shown.
        /// </summary>
        public event EventHandler Opened;

        /// <summary>
        /// Raised when the popup has been closed (its page is gone).
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// True while the popup is shown.
        /// </summary>
        public bool IsOpen => OpenPopups.Find(this) != null;

        /// <summary>
        /// Closes the popup with no result.
        /// </summary>
        public Task CloseAsync(CancellationToken token = default) => OpenPopups.CloseAsync(this, null, false, token);

        protected virtual void OnOpened() => Opened?.Invoke(this, EventArgs.Empty);

        protected virtual void OnClosed() => Closed?.Invoke(this, EventArgs.Empty);

        internal void RaiseOpened() => OnOpened();

        internal void RaiseClosed() => OnClosed();
    }

    /// <summary>
    /// A popup that closes with a result of type T.
    /// </summary>
    public class Popup<T> : Popup
    {
        public Task CloseAsync(T result, CancellationToken token = default) => OpenPopups.CloseAsync(this, result, false, token);
    }

    /// <summary>
    /// The modal page a popup is shown on: its Content is the popup's view, its background the
    /// options' overlay colour.
    /// </summary>
    public class PopupContainerPage : ContentPage
    {
        public PopupContainerPage(View popup, IPopupOptions options)
        {
            Popup = popup;
            Options = options;
            BackgroundColor = options.PageOverlayColor;
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetPresentationMode(this, PresentationMode.ModalNotAnimated);
            Content = popup;
        }

        /// <summary>
        /// The popup's view.
        /// </summary>
        public View Popup { get; }

        public IPopupOptions Options { get; }

        /// <summary>
        /// A tap beside the popup: closes it with no result when the options allow.
        /// </summary>
        public Task TapOutsideAsync() =>
            Options.CanBeDismissedByTappingOutsideOfPopup
                ? OpenPopups.CloseAsync(Popup, null, true, default)
                : Task.CompletedTask;

        protected override bool OnBackButtonPressed()
        {
            _ = TapOutsideAsync();
            return true;
        }
    }

    /// <summary>
    /// The popups shown and not yet closed, the last on top.
    /// </summary>
    internal static class OpenPopups
    {
        private static readonly List<Entry> Entries = new();

        internal sealed class Entry(View view, PopupContainerPage page, INavigation navigation)
        {
            public View View { get; } = view;
            public PopupContainerPage Page { get; } = page;
            public INavigation Navigation { get; } = navigation;
            public TaskCompletionSource<(object Result, bool Dismissed)> Completion { get; } =
                new(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        public static Entry Find(View view)
        {
            lock (Entries)
            {
                return Entries.LastOrDefault(e => e.View == view);
            }
        }

        public static Entry Top
        {
            get
            {
                lock (Entries)
                {
                    return Entries.LastOrDefault();
                }
            }
        }

        public static void Add(Entry entry)
        {
            lock (Entries)
            {
                Entries.Add(entry);
            }
        }

        public static Task CloseAsync(View view, object result, bool dismissed, CancellationToken token) =>
            Find(view) is { } entry ? CloseAsync(entry, result, dismissed, token) : Task.CompletedTask;

        public static async Task CloseAsync(Entry entry, object result, bool dismissed, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            lock (Entries)
            {
                if (!Entries.Remove(entry))
                {
                    return;
                }
            }

            var modalStack = entry.Navigation.ModalStack;
            if (modalStack.Count > 0 && modalStack[^1] == entry.Page)
            {
                await entry.Navigation.PopModalAsync(false);
            }

            (entry.View as Popup)?.RaiseClosed();
            entry.Completion.TrySetResult((result, dismissed));
        }
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    public static class PopupExtensions
    {
        /// <summary>
        /// Shows the view as a popup above the page and waits until it closes.
        /// </summary>
        public static async Task<IPopupResult<TResult>> ShowPopupAsync<TResult>(this Page page, View view,
            IPopupOptions options = null, CancellationToken token = default)
        {
            ArgumentNullException.ThrowIfNull(page);
            ArgumentNullException.ThrowIfNull(view);
            token.ThrowIfCancellationRequested();

            var container = new PopupContainerPage(view, options ?? new PopupOptions());
            var entry = new OpenPopups.Entry(view, container, page.Navigation);
            OpenPopups.Add(entry);
            await page.Navigation.PushModalAsync(container, false);
            (view as Popup)?.RaiseOpened();

            using var registration = token.Register(() => entry.Completion.TrySetCanceled(token));
            var (result, dismissed) = await entry.Completion.Task;
            return new PopupResult<TResult>(result is TResult typed ? typed : default, dismissed);
        }

        /// <summary>
        /// Closes the popup on top with the result.
        /// </summary>
        /// <exception cref="InvalidOperationException">No popup is open.</exception>
        public static Task ClosePopupAsync(this Page page, object result, CancellationToken token = default)
        {
            var entry = OpenPopups.Top ?? throw new InvalidOperationException("No popup is open.");
            return OpenPopups.CloseAsync(entry, result, false, token);
        }
    }
}
