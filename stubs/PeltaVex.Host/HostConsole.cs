// The device stand-in: it does the platform's part for the MAUI app and no more.
// This file is the phone's user: it opens the app's window, shows the screen (ScreenPrinter) and carries
// out what a user does on it (type, tap, long press, pick, go back, answer a dialog) plus what reaches
// the phone from outside (a push message, a picked file, the network going off or on).
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Networking;

namespace PeltaVex.Host
{
    /// <summary>A command the host cannot carry out (bad syntax, no such control, wrong kind of control).</summary>
    public sealed class HostCommandException : Exception
    {
        public HostCommandException(string message) : base(message) { }
    }

    public sealed class HostConsole
    {
        public const string Help =
            "commands: type N text | tap N | long N | pick N index | date N yyyy-MM-dd | time N HH:mm | back\n" +
            "          answer N|text (dialog) | cancel (dialog) | push json | file path | net on|off | show | help | quit";

        private readonly List<object> _targets = new();
        private readonly List<HostDialog> _dialogs = new();
        private bool _rendered;

        private HostConsole()
        {
        }

        /// <summary>A push message arrived (the `push` command, a JSON object of its data).</summary>
        public static Action<string> PushReceived { get; set; }

        public MauiApp MauiApp { get; private set; }
        public Application Application { get; private set; }
        public Window Window { get; private set; }
        /// <summary>The app's services (MauiProgram's container).</summary>
        public IServiceProvider Services => MauiApp.Services;
        public static HostDispatcher Dispatcher => DevicePlatform.Dispatcher;

        /// <summary>Dialogs open now (DisplayAlert / DisplayActionSheet / DisplayPromptAsync), oldest first.</summary>
        public IReadOnlyList<HostDialog> Dialogs
        {
            get { lock (_dialogs) return _dialogs.ToList(); }
        }

        /// <summary>The page on top (modal page, Shell's current page …).</summary>
        public Page CurrentPage => Dispatcher.Invoke(() => ScreenPrinter.DisplayedPage(Window));

        /// <summary>The controls numbered by the last <see cref="Render"/> (number N is index N-1).</summary>
        public IReadOnlyList<object> Targets => _targets;

        /// <summary>After a command, how long the main thread must have been idle before it counts as done.</summary>
        public TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(200);

        /// <summary>After a command, how long to wait at most for the main thread to become idle.</summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Starts the app as a platform does, on the main thread: <paramref name="createApp"/> (MauiProgram.CreateMauiApp),
        /// the application, its window (with a handler that only carries the MauiContext), the first page.
        /// Needs <see cref="DevicePlatform.Install"/> first.
        /// </summary>
        public static async Task<HostConsole> StartAsync(Func<MauiApp> createApp)
        {
            if (Dispatcher == null)
                throw new InvalidOperationException("Call DevicePlatform.Install(dataDirectory) first.");
            var host = new HostConsole();
            await Dispatcher.InvokeAsync(() =>
            {
                host.Open(createApp());
                return Task.FromResult(0);
            });
            await host.SettleAsync();
            return host;
        }

        private void Open(MauiApp mauiApp)
        {
            MauiApp = mauiApp;
            // The device hands a push message to the app's messaging service, as the system does.
            PushReceived = json => Dispatcher.Dispatch(() =>
                mauiApp.Services.GetService<Firebase.Messaging.FirebaseMessagingService>()?.DeliverMessage(
                    new Firebase.Messaging.RemoteMessage(System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, System.Text.Json.JsonElement>>(
                        string.IsNullOrWhiteSpace(json) ? "{}" : json).ToDictionary(pair => pair.Key, pair => pair.Value.ToString()))));
            var context = new MauiContext(new HostServices(mauiApp.Services, OnDialogOpened));
            var app = mauiApp.Services.GetRequiredService<IApplication>();
            IPlatformApplication.Current = new HostPlatformApplication { Services = mauiApp.Services, Application = app };
            Application = app as Application;
            if (app is Element appElement)
                appElement.Handler = new HostHandler(context);
            var window = app.CreateWindow(new ActivationState(context));
            Window = window as Window ?? throw new InvalidOperationException($"The app's window is a {window?.GetType()}, not a Controls Window.");
            Window.Handler = new HostHandler(context);
            // Pages are shown by the platform: they are "platform enabled" (else their dialogs wait for a
            // platform that never comes), and the window's alert manager is subscribed (MAUI does that when
            // the window's page gets a handler; the host's pages have none).
            Window.DescendantAdded += (_, e) =>
            {
                EnablePages(e.Element);
                if (e.Element is CarouselView carousel)
                    FollowPosition(carousel);
            };
            Window.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Window.Page))
                    Dispatcher.Dispatch(() => EnablePages(Window)); // after MAUI's unsubscribe for the old page
            };
            EnablePages(Window);
            window.Created();
            window.Activated();
            window.Resumed();
            ScreenPrinter.DisplayedPage(Window); // Shell makes its first page here, as its handler would
            EnablePages(Window);
        }

        private static readonly PropertyInfo IsPlatformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!;

        private static readonly PropertyInfo AlertManager =
            typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic)!;

        private void EnablePages(Element element)
        {
            if (element is Page page && !(bool)IsPlatformEnabled.GetValue(page)!)
                IsPlatformEnabled.SetValue(page, true);
            foreach (var child in ((IElementController)element).LogicalChildren.Where(c => c is not View))
                EnablePages(child); // pages hang under the window, pages and Shell items, not under views
            if (element == Window && Window.Handler != null && AlertManager.GetValue(Window) is { } manager
                && manager.GetType().GetProperty("Subscription")?.GetValue(manager) == null)
                manager.GetType().GetMethod("Subscribe")!.Invoke(manager, null);
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<CarouselView, object> FollowedCarousels = new();

        /// <summary>
        /// A carousel's platform view shows the item at Position and reports it as CurrentItem
        /// (CurrentItemChanged); the host has no platform view, so it does that part here.
        /// </summary>
        private static void FollowPosition(CarouselView carousel)
        {
            if (FollowedCarousels.TryGetValue(carousel, out _))
                return;
            FollowedCarousels.Add(carousel, null);
            void Sync()
            {
                var items = carousel.ItemsSource?.Cast<object>().ToList();
                if (items == null || items.Count == 0)
                    return;
                var current = items[Math.Clamp(carousel.Position, 0, items.Count - 1)];
                if (!Equals(carousel.CurrentItem, current))
                    carousel.CurrentItem = current;
            }
            carousel.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName is nameof(CarouselView.Position) or nameof(ItemsView.ItemsSource))
                    Sync();
            };
            Sync();
        }

        private void OnDialogOpened(HostDialog dialog)
        {
            lock (_dialogs)
                _dialogs.Add(dialog);
            Console.WriteLine(dialog);
        }

        /// <summary>The screen as text; numbers the controls that commands refer to.</summary>
        public string Render() => Dispatcher.Invoke(() =>
        {
            _rendered = true;
            EnablePages(Window);
            return ScreenPrinter.Print(Window, Dialogs, _targets);
        });

        /// <summary>Carries out one command as typed on the console, then waits until the app has settled.</summary>
        public async Task Execute(string command)
        {
            if (!_rendered)
                Render();
            await Dispatcher.InvokeAsync(() =>
            {
                Run(command?.Trim() ?? "");
                return Task.FromResult(0);
            });
            await SettleAsync();
        }

        /// <summary>Waits until the main thread has been idle for <see cref="QuietPeriod"/>.</summary>
        public Task SettleAsync() => Dispatcher.WaitForIdleAsync(QuietPeriod, SettleTimeout);

        /// <summary>Waits until the screen shows <paramref name="text"/> (true) or the timeout passes (false).</summary>
        public async Task<bool> WaitForTextAsync(string text, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
            while (true)
            {
                if (Render().Contains(text, StringComparison.Ordinal))
                    return true;
                if (DateTime.UtcNow > end)
                    return false;
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// The number of the first control (or the <paramref name="occurrence"/>-th, counting from 1) whose line
        /// contains <paramref name="text"/>, in a new render (0 = none).
        /// </summary>
        public int Find(string text, int occurrence = 1)
        {
            var lines = Render().Split('\n');
            foreach (var line in lines.Select(l => l.Trim()))
                if (line.StartsWith('[') && line.Contains(text, StringComparison.Ordinal) && int.TryParse(line[1..line.IndexOf(']')], out var n)
                    && --occurrence == 0)
                    return n;
            return 0;
        }

        private void Run(string command)
        {
            var parts = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : "show";
            var rest = command.Length > verb.Length ? command[verb.Length..].Trim() : "";
            switch (verb)
            {
                case "show":
                case "help":
                    return;
                case "type":
                    Type(Target(parts), parts.Length > 2 ? parts[2] : "");
                    return;
                case "tap":
                    Tap(Target(parts));
                    return;
                case "long":
                    LongPress(Target(parts));
                    return;
                case "pick":
                    Pick(Target(parts), parts.Length > 2 ? parts[2] : throw new HostCommandException("pick N index"));
                    return;
                case "date":
                    Type(Target(parts) as DatePicker ?? throw new HostCommandException("not a date picker"), parts.Length > 2 ? parts[2] : "");
                    return;
                case "time":
                    Type(Target(parts) as TimePicker ?? throw new HostCommandException("not a time picker"), parts.Length > 2 ? parts[2] : "");
                    return;
                case "back":
                    Back();
                    return;
                case "answer":
                    Answer(rest);
                    return;
                case "cancel":
                    Answer(Dialog(), null);
                    return;
                case "push":
                    if (PushReceived == null)
                        Console.WriteLine("[host] nobody listens to push messages (HostConsole.PushReceived is null)");
                    PushReceived?.Invoke(rest);
                    return;
                case "file":
                    DevicePlatform.PendingPickedFiles.Enqueue(Path.GetFullPath(rest.Trim('"')));
                    return;
                case "net":
                    HostConnectivity.Instance.SetNetworkAccess(rest.ToLowerInvariant() switch
                    {
                        "on" => NetworkAccess.Internet,
                        "off" => NetworkAccess.None,
                        _ => throw new HostCommandException("net on|off"),
                    });
                    return;
                default:
                    throw new HostCommandException($"unknown command '{verb}'; {Help}");
            }
        }

        private object Target(string[] parts)
        {
            if (parts.Length < 2 || !int.TryParse(parts[1], out var n))
                throw new HostCommandException($"{parts[0]} needs a control number");
            if (n < 1 || n > _targets.Count)
                throw new HostCommandException($"no control [{n}] on the screen");
            return _targets[n - 1];
        }

        private static bool Enabled(object target)
        {
            if (target is VisualElement { IsEnabled: false } or MenuItem { IsEnabled: false } or Cell { IsEnabled: false })
            {
                Console.WriteLine("[host] that control is disabled");
                return false;
            }
            return true;
        }

        private static void Type(object target, string text)
        {
            if (!Enabled(target))
                return;
            switch (target)
            {
                case InputView input: // Entry, Editor, SearchBar
                    var view = (IView)input;
                    view.IsFocused = true;
                    input.Text = text;
                    view.IsFocused = false;
                    break;
                case EntryCell cell:
                    cell.Text = text;
                    break;
                case Picker picker:
                    Pick(picker, text);
                    break;
                case DatePicker date:
                    date.Date = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.ParseExact(text, "hh\\:mm", CultureInfo.InvariantCulture);
                    break;
                case Slider slider:
                    slider.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case Stepper stepper:
                    stepper.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new HostCommandException($"cannot type into a {target.GetType().Name}");
            }
        }

        private static void Pick(object target, string choice)
        {
            if (target is not Picker picker)
                throw new HostCommandException("not a picker");
            if (!Enabled(picker))
                return;
            var index = int.TryParse(choice, out var i) ? i : picker.Items.IndexOf(choice);
            if (index < -1 || index >= picker.Items.Count)
                throw new HostCommandException($"the picker has no item {choice} (0..{picker.Items.Count - 1})");
            picker.SelectedIndex = index;
        }

        private void Tap(object target)
        {
            // A view that takes no input (InputTransparent) leaves the touch to the view under it.
            while (target is VisualElement { InputTransparent: true, Parent: View under })
                target = under;
            if (!Enabled(target))
                return;
            switch (target)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    break;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case RadioButton radio:
                    radio.IsChecked = true;
                    break;
                case SearchBar search:
                    search.OnSearchButtonPressed();
                    break;
                case Entry entry:
                    entry.SendCompleted();
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case TabTarget tab:
                    SelectTab(tab);
                    break;
                case ItemTarget item:
                    TapItem(item);
                    break;
                case SwitchCell cell:
                    cell.On = !cell.On;
                    break;
                case Cell cell:
                    typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(cell, null);
                    break;
                case RefreshView refresh when refresh.Command != null:
                    refresh.IsRefreshing = true;
                    break;
                case Picker or DatePicker or TimePicker:
                    throw new HostCommandException("use `pick N index`, `date N yyyy-MM-dd` or `time N HH:mm`");
                case View view when SendTapped(view):
                    break;
                default:
                    throw new HostCommandException($"a {target.GetType().Name} cannot be tapped");
            }
        }

        private static bool SendTapped(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1 && t.Command?.CanExecute(t.CommandParameter) != false).ToList();
            var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (var tap in taps)
                send!.Invoke(tap, new object[] { view, (Func<IElement, Microsoft.Maui.Graphics.Point?>)(_ => null) });
            return taps.Count > 0;
        }

        private static void TapItem(ItemTarget target)
        {
            if (target.View != null && SendTapped(target.View))
                return; // the item's own tap gesture takes the tap
            switch (target.List)
            {
                case SelectableItemsView { SelectionMode: SelectionMode.Single } list:
                    if (Equals(list.SelectedItem, target.Item))
                        list.SelectedItem = null; // a tap on the selected item selects it again
                    list.SelectedItem = target.Item;
                    break;
                case SelectableItemsView { SelectionMode: SelectionMode.Multiple } list:
                    if (!list.SelectedItems.Remove(target.Item))
                        list.SelectedItems.Add(target.Item);
                    break;
                case ListView list:
                    var cell = new ViewCell { View = target.View, BindingContext = target.Item };
                    if (target.Group >= 0)
                        list.NotifyRowTapped(target.Group, target.Index, cell);
                    else
                        list.NotifyRowTapped(target.Index, cell);
                    break;
                default:
                    throw new HostCommandException("the item is not selectable and has no tap gesture");
            }
        }

        private static void SelectTab(TabTarget target)
        {
            var item = target.Shell.CurrentItem;
            switch (target.Tab)
            {
                case ShellSection section:
                    item.CurrentItem = section;
                    break;
                case ShellContent content:
                    item.CurrentItem.CurrentItem = content;
                    break;
            }
        }

        /// <summary>
        /// A long-press command on the element: a property named like LongPressCommand (with its parameter)
        /// on the element, one of its behaviors, effects or gesture recognizers.
        /// </summary>
        public static (ICommand Command, object Parameter)? FindLongPress(Element element)
        {
            var owners = new List<object> { element };
            if (element is VisualElement visual)
                owners.AddRange(visual.Behaviors);
            owners.AddRange(element.Effects);
            if (element is View view)
                owners.AddRange(view.GestureRecognizers);
            foreach (var owner in owners)
            {
                var properties = owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                var command = properties.FirstOrDefault(p => p.Name.Contains("LongPress", StringComparison.OrdinalIgnoreCase)
                                                             && typeof(ICommand).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0);
                if (command?.GetValue(owner) is not ICommand value)
                    continue;
                var parameter = properties.FirstOrDefault(p => p.Name == command.Name + "Parameter")?.GetValue(owner);
                return (value, parameter);
            }
            return null;
        }

        private static void LongPress(object target)
        {
            if (!Enabled(target))
                return;
            var element = target is ItemTarget item ? item.View : target as Element;
            if (element == null || FindLongPress(element) is not { } found)
                throw new HostCommandException("no long-press command there");
            if (found.Command.CanExecute(found.Parameter))
                found.Command.Execute(found.Parameter);
            else
                Console.WriteLine("[host] the long-press command cannot execute now");
        }

        private void Back()
        {
            if (Dialogs.Count > 0)
            {
                Answer(Dialog(), null); // back dismisses a dialog
                return;
            }
            if (!((IWindow)Window).BackButtonClicked())
                Console.WriteLine("[host] nothing to go back to (on a phone, back would leave the app)");
        }

        private HostDialog Dialog()
        {
            lock (_dialogs)
                return _dialogs.FirstOrDefault() ?? throw new HostCommandException("no dialog is open");
        }

        private void Answer(HostDialog dialog, string answer)
        {
            lock (_dialogs)
                _dialogs.Remove(dialog);
            dialog.Answer(answer);
        }

        /// <summary>`answer N|text`: a prompt takes the text; an alert or action sheet a button's number or text.</summary>
        private void Answer(string answer)
        {
            var dialog = Dialog();
            if (dialog.Kind == "prompt")
                Answer(dialog, answer);
            else if (int.TryParse(answer, out var n) && n >= 1 && n <= dialog.Buttons.Count)
                Answer(dialog, dialog.Buttons[n - 1]);
            else if (dialog.Buttons.Contains(answer))
                Answer(dialog, answer);
            else
                throw new HostCommandException($"the dialog has no button '{answer}'");
        }

        /// <summary>
        /// The console program: installs the device, starts the app and runs commands from stdin until
        /// `quit` or the end of input. Args: [dataDirectory] (default: device-data next to the program).
        /// </summary>
        public static async Task<int> RunAsync(string[] args, Func<MauiApp> createApp)
        {
            if (createApp == null)
            {
                Console.Error.WriteLine("No app to run: enable the ProjectReference to PeltaVex in PeltaVex.Host.csproj and set createApp in Program.cs.");
                return 2;
            }
            var dataDirectory = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "device-data");
            DevicePlatform.Install(dataDirectory);
            Console.WriteLine($"[host] device data in {DevicePlatform.DataDirectory}");
            var host = await StartAsync(createApp);
            Console.WriteLine(host.Render());
            Console.WriteLine(Help);
            while (Console.ReadLine() is { } line)
            {
                if (line.Trim() == "quit")
                    break;
                if (line.Trim() == "help")
                {
                    Console.WriteLine(Help);
                    continue;
                }
                try
                {
                    await host.Execute(line);
                }
                catch (HostCommandException e)
                {
                    Console.WriteLine($"[host] {e.Message}");
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[crash] {e}");
                }
                Console.WriteLine(host.Render());
            }
            return 0;
        }
    }
}
