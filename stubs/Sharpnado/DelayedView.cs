// Stand-in for Sharpnado.Tabs' lazy views (the package is not served here), written from the
// app's calls only: each list page holds its CollectionView in a DelayedView (xmlns
// http://sharpnado.com; View, Animate, DelayInMilliseconds, UseActivityIndicator; the view may be
// given as the element's content) and calls LoadView() when the page appears; code-built pages
// set DelayedView.ViewProperty, ALazyView.AnimateProperty and ALazyView.UseActivityIndicatorProperty.
// A DelayedView shows nothing (or an ActivityIndicator) until LoadView() puts View into it, after
// DelayInMilliseconds.
using Maui.Tabs.Enums;
using Sharpnado.Tabs;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Sharpnado.Tabs
{
    /// <summary>
    /// A view whose content is built or shown only when LoadView() is called.
    /// </summary>
    public abstract class ALazyView : ContentView
    {
        public static readonly BindableProperty AnimateProperty = BindableProperty.Create(
            nameof(Animate), typeof(bool), typeof(ALazyView), false);

        public static readonly BindableProperty UseActivityIndicatorProperty = BindableProperty.Create(
            nameof(UseActivityIndicator), typeof(bool), typeof(ALazyView), false,
            propertyChanged: (b, _, _) => ((ALazyView)b).ShowPlaceholder());

        public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(
            nameof(AccentColor), typeof(Color), typeof(ALazyView), null);

        /// <summary>
        /// Fades the view in when it is loaded (here the view is shown at once).
        /// </summary>
        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        /// <summary>
        /// Shows a running ActivityIndicator until the view is loaded.
        /// </summary>
        public bool UseActivityIndicator
        {
            get => (bool)GetValue(UseActivityIndicatorProperty);
            set => SetValue(UseActivityIndicatorProperty, value);
        }

        /// <summary>
        /// The colour of the ActivityIndicator.
        /// </summary>
        public Color AccentColor
        {
            get => (Color)GetValue(AccentColorProperty);
            set => SetValue(AccentColorProperty, value);
        }

        public LazyViewState State { get; protected set; } = LazyViewState.NotLoaded;

        public abstract void LoadView();

        protected void ShowPlaceholder()
        {
            if (State == LazyViewState.Loaded)
            {
                return;
            }
            Content = UseActivityIndicator ? new ActivityIndicator { IsRunning = true, Color = AccentColor } : null;
        }
    }

    /// <summary>
    /// Shows <see cref="View"/> once LoadView() is called, DelayInMilliseconds later.
    /// </summary>
    [ContentProperty(nameof(View))]
    public class DelayedView : ALazyView
    {
        public static readonly BindableProperty ViewProperty = BindableProperty.Create(
            nameof(View), typeof(View), typeof(DelayedView), null,
            propertyChanged: (b, _, _) => ((DelayedView)b).OnViewChanged());

        public static readonly BindableProperty DelayInMillisecondsProperty = BindableProperty.Create(
            nameof(DelayInMilliseconds), typeof(int), typeof(DelayedView), 200);

        public View View
        {
            get => (View)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        public int DelayInMilliseconds
        {
            get => (int)GetValue(DelayInMillisecondsProperty);
            set => SetValue(DelayInMillisecondsProperty, value);
        }

        public override void LoadView()
        {
            if (State != LazyViewState.NotLoaded)
            {
                return;
            }

            var delay = DelayInMilliseconds;
            if (delay <= 0)
            {
                ShowView();
                return;
            }

            State = LazyViewState.Loading;
            ShowPlaceholder();
            var dispatcher = Dispatcher;
            _ = Task.Delay(delay).ContinueWith(_ =>
            {
                if (dispatcher != null)
                {
                    dispatcher.Dispatch(ShowView);
                }
                else
                {
                    ShowView();
                }
            }, TaskScheduler.Default);
        }

        private void ShowView()
        {
            State = LazyViewState.Loaded;
            // Animate is kept but the view is shown at once: a fade needs the platform's animation
            // ticker, and a view left at opacity 0 would stay hidden without one.
            Content = View;
        }

        private void OnViewChanged()
        {
            if (State == LazyViewState.Loaded)
            {
                Content = View;
            }
        }
    }

    /// <summary>
    /// What a tab strip reports when a tab is chosen: the tab's header view and its position.
    /// </summary>
    public class TabItemEventArgs : EventArgs
    {
        public TabItemEventArgs(View view, int itemIndex)
        {
            View = view;
            ItemIndex = itemIndex;
        }

        public View View { get; }

        public int ItemIndex { get; }
    }

    /// <summary>
    /// The header of one tab of a tab strip, made for the item it shows.
    /// </summary>
    public class TabHeaderItem : ContentView
    {
        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(
            nameof(ItemSource), typeof(object), typeof(TabHeaderItem), null);

        /// <summary>
        /// The item the header was made for.
        /// </summary>
        public object ItemSource
        {
            get => GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }
    }
}

namespace Maui.Tabs.Enums
{
    /// <summary>
    /// Where a lazy view is in its loading.
    /// </summary>
    public enum LazyViewState
    {
        NotLoaded,
        Loading,
        Loaded,
    }
}

namespace Maui.Tabs
{
    public static class MauiAppBuilderExtensions
    {
        /// <summary>
        /// Sets the tabs up in the app (nothing is needed here: the views are plain MAUI views).
        /// </summary>
        public static MauiAppBuilder UseSharpnadoTabs(this MauiAppBuilder builder, bool loggerEnable = false) => builder;
    }
}
