// The device stand-in: it does the platform's part for the MAUI app and no more.
// This file opens the app's window as a platform does: the app's services, the application and window
// handlers (they only carry the MauiContext; there are no platform views), the window's life-cycle
// calls, and the platform's dialogs (DisplayAlert / DisplayActionSheet / DisplayPromptAsync), which
// MAUI asks of the window's services under keyed delegates and which the host shows as text.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;

namespace PeltaVex.Host
{
    /// <summary>A handler that only carries the MauiContext: the platform view is null.</summary>
    public sealed class HostHandler : IWindowHandler
    {
        public HostHandler(IMauiContext context) => MauiContext = context;

        public IMauiContext MauiContext { get; private set; }
        public IElement VirtualView { get; private set; }
        public object PlatformView => null;
        IWindow IWindowHandler.VirtualView => VirtualView as IWindow;

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object args = null) { }
        public void DisconnectHandler() => VirtualView = null;
    }

    /// <summary>A dialog the app opened and the user has yet to answer.</summary>
    public sealed class HostDialog
    {
        private readonly Action<string> _complete;

        internal HostDialog(string kind, string title, string message, IEnumerable<string> buttons, Action<string> complete)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToList();
            _complete = complete;
        }

        /// <summary>"alert", "actionsheet" or "prompt".</summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        /// <summary>For a prompt: its placeholder and initial value.</summary>
        public string Placeholder { get; init; }
        public string InitialValue { get; init; }

        /// <summary>
        /// Alert: the button's text (accept → true, otherwise false). Action sheet: the button's text
        /// (null = cancelled). Prompt: the text entered (null = cancelled).
        /// </summary>
        public void Answer(string answer) => _complete(answer);

        public override string ToString()
        {
            var buttons = string.Join("  ", Buttons.Select((b, i) => $"[{i + 1}] {b}"));
            var input = Kind == "prompt" ? $"input \"{Placeholder}\": {InitialValue}" : null;
            return $"[{Kind}] " + string.Join(" / ", new[] { Title, Message, input, buttons }.Where(p => !string.IsNullOrEmpty(p)));
        }
    }

    /// <summary>
    /// The window's services: the app's, plus the platform's dialog delegates that MAUI's AlertManager
    /// looks up as keyed services (unless the app registered its own).
    /// </summary>
    internal sealed class HostServices : IServiceProvider, IKeyedServiceProvider
    {
        private const string AlertKey = "Microsoft.Maui.Controls.DisplayAlert";
        private const string ActionSheetKey = "Microsoft.Maui.Controls.DisplayActionSheet";
        private const string PromptKey = "Microsoft.Maui.Controls.DisplayPrompt";

        private readonly IServiceProvider _inner;
        private readonly Func<Page, AlertArguments, Task<bool>> _alert;
        private readonly Func<Page, ActionSheetArguments, Task<string>> _actionSheet;
        private readonly Func<Page, PromptArguments, Task<string>> _prompt;

        public HostServices(IServiceProvider inner, Action<HostDialog> opened)
        {
            _inner = inner;
            _alert = (page, a) =>
            {
                var done = new TaskCompletionSource<bool>();
                opened(new HostDialog("alert", a.Title, a.Message, new[] { a.Accept, a.Cancel },
                    answer => done.TrySetResult(a.Accept != null && answer == a.Accept)));
                return done.Task;
            };
            _actionSheet = (page, a) =>
            {
                var done = new TaskCompletionSource<string>();
                opened(new HostDialog("actionsheet", a.Title, null, new[] { a.Destruction }.Concat(a.Buttons ?? []).Append(a.Cancel),
                    answer => done.TrySetResult(answer)));
                return done.Task;
            };
            _prompt = (page, a) =>
            {
                var done = new TaskCompletionSource<string>();
                opened(new HostDialog("prompt", a.Title, a.Message, new[] { a.Accept, a.Cancel }, answer => done.TrySetResult(answer))
                {
                    Placeholder = a.Placeholder,
                    InitialValue = a.InitialValue,
                });
                return done.Task;
            };
        }

        public object GetService(Type serviceType) => _inner.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) =>
            (_inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey) ?? serviceKey switch
            {
                AlertKey when serviceType == _alert.GetType() => _alert,
                ActionSheetKey when serviceType == _actionSheet.GetType() => _actionSheet,
                PromptKey when serviceType == _prompt.GetType() => _prompt,
                _ => null,
            };

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey)
            ?? throw new InvalidOperationException($"No service for type '{serviceType}' with key '{serviceKey}'.");
    }

    internal sealed class HostPlatformApplication : IPlatformApplication
    {
        public IServiceProvider Services { get; init; }
        public IApplication Application { get; init; }
    }
}
