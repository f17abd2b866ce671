// The device stand-in: it does the platform's part for the MAUI app and no more.
// This file is the phone's screen: it walks the visual tree of the page on top and writes it as text,
// numbering the controls a user can act on; the numbers are what the console's commands refer to.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PeltaVex.Host
{
    /// <summary>An item of a CollectionView/CarouselView or ListView, as a numbered target.</summary>
    public sealed record ItemTarget(Element List, object Item, View View, int Group, int Index);

    /// <summary>A Shell tab (a section of the current item, or a content of the current section).</summary>
    public sealed record TabTarget(Shell Shell, BaseShellItem Tab);

    public sealed class ScreenPrinter
    {
        private sealed record Line(string Text, int Indent, bool Numbered);

        // Item views made from an ItemTemplate, kept per list so that what is typed into them stays.
        private static readonly ConditionalWeakTable<Element, Dictionary<object, View>> ItemViews = new();

        private readonly List<object> _targets;
        private List<Line> _lines = new();

        private ScreenPrinter(List<object> targets) => _targets = targets;

        /// <summary>How many items of one list are shown.</summary>
        public static int MaxListItems { get; set; } = 40;

        /// <summary>The page a user sees: the top modal page or the window's page, through Shell/NavigationPage/tabs.</summary>
        public static Page DisplayedPage(Window window)
        {
            var modal = window?.Navigation.ModalStack.LastOrDefault();
            return Displayed(modal ?? window?.Page);
        }

        public static Page Displayed(Page page)
        {
            switch (page)
            {
                case Shell shell:
                    var current = shell.CurrentPage;
                    if (current == null && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                        current = content.GetOrCreateContent();
                    return current == null ? shell : Displayed(current);
                case NavigationPage navigation:
                    return navigation.CurrentPage == null ? navigation : Displayed(navigation.CurrentPage);
                case FlyoutPage flyout:
                    return flyout.Detail == null ? flyout : Displayed(flyout.Detail);
                case TabbedPage tabs:
                    return tabs.CurrentPage == null ? tabs : Displayed(tabs.CurrentPage);
                default:
                    return page;
            }
        }

        /// <summary>Writes the window's screen; <paramref name="targets"/> gets the numbered controls (number N = index N-1).</summary>
        public static string Print(Window window, IEnumerable<HostDialog> dialogs, List<object> targets)
        {
            var modal = window?.Navigation.ModalStack.Count > 0;
            return Print(DisplayedPage(window), targets, modal ? null : window?.Page as Shell, modal, dialogs);
        }

        /// <summary>Writes any page (Shell/NavigationPage: the page they show) the same way.</summary>
        public static string Print(Page page, List<object> targets) =>
            Print(Displayed(page), targets, page as Shell, false, Array.Empty<HostDialog>());

        private static string Print(Page page, List<object> targets, Shell tabsOf, bool modal, IEnumerable<HostDialog> dialogs)
        {
            targets.Clear();
            if (page == null)
                return "(no page)";
            var printer = new ScreenPrinter(targets);
            var sb = new StringBuilder();
            sb.AppendLine($"== {page.Title} ({page.GetType().Name}{(modal ? ", modal" : "")}) ==");
            printer.Tabs(tabsOf);
            foreach (var item in page.ToolbarItems)
                printer.Numbered(item, $"toolbar: {item.Text ?? item.IconImageSource?.ToString()}", item.IsEnabled);
            // The page's title bar (Shell.TitleView), as the platform shows it above the page.
            if (Shell.GetTitleView(page) is { } titleView)
                printer.Visit(titleView, 0);
            printer.Visit(page, 0);
            foreach (var line in printer._lines)
                sb.Append(' ', line.Indent * 2).AppendLine(line.Text);
            foreach (var dialog in dialogs)
                sb.AppendLine(dialog.ToString());
            return sb.ToString().TrimEnd();
        }

        private void Tabs(Shell shell)
        {
            if (shell?.CurrentItem is not { } item)
                return;
            IEnumerable<BaseShellItem> tabs = item.Items.Count > 1 ? item.Items : item.CurrentItem?.Items.Count > 1 ? item.CurrentItem.Items : null;
            if (tabs == null)
                return;
            foreach (var tab in tabs.Where(t => t.IsVisible))
            {
                var selected = tab == item.CurrentItem || tab == item.CurrentItem?.CurrentItem ? " *" : "";
                Numbered(new TabTarget(shell, tab), $"tab: {tab.Title}{selected}", tab.IsEnabled);
            }
        }

        private void Text(string text, int indent)
        {
            if (!string.IsNullOrWhiteSpace(text))
                _lines.Add(new Line(text.Trim(), indent, false));
        }

        private int Numbered(object target, string text, bool enabled = true, int indent = 0)
        {
            _targets.Add(target);
            var n = _targets.Count;
            _lines.Add(new Line($"[{n}] {text}{Flags(target, enabled)}", indent, true));
            return n;
        }

        private static string Flags(object target, bool enabled) =>
            (enabled ? "" : " (disabled)") + (target switch { Element e => Gestures(e), ItemTarget { View: { } v } => Gestures(v), _ => "" });

        private static string Gestures(Element element) =>
            (element is View view && !IsControl(view) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? " (tap)" : "")
            + (HostConsole.FindLongPress(element) != null ? " (long press)" : "");

        private static bool IsControl(View view) =>
            view is Button or ImageButton or InputView or CheckBox or Switch or RadioButton or Picker or DatePicker or TimePicker or Slider or Stepper;

        private static bool IsTappable(Element element) =>
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || HostConsole.FindLongPress(element) != null;

        private void Visit(Element element, int indent)
        {
            if (element == null || element is VisualElement { IsVisible: false })
                return;
            var enabled = element is not VisualElement { IsEnabled: false };
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (IsTappable(label))
                        Numbered(label, text, enabled, indent);
                    else
                        Text(text, indent);
                    return;
                case Entry entry:
                    var shown = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    Numbered(entry, $"entry \"{entry.Placeholder}\": {shown}{(entry.IsReadOnly ? " (read-only)" : "")}", enabled, indent);
                    return;
                case Editor editor:
                    Numbered(editor, $"editor \"{editor.Placeholder}\": {editor.Text}{(editor.IsReadOnly ? " (read-only)" : "")}", enabled, indent);
                    return;
                case SearchBar search:
                    Numbered(search, $"search \"{search.Placeholder}\": {search.Text}", enabled, indent);
                    return;
                case Button button:
                    Numbered(button, $"button: {button.Text ?? Source(button.ImageSource)}", enabled, indent);
                    return;
                case ImageButton imageButton:
                    Numbered(imageButton, $"image button: {Source(imageButton.Source)}", enabled, indent);
                    return;
                case CheckBox checkBox:
                    Numbered(checkBox, $"[{(checkBox.IsChecked ? "x" : " ")}] checkbox", enabled, indent);
                    return;
                case Switch toggle:
                    Numbered(toggle, $"switch: {(toggle.IsToggled ? "on" : "off")}", enabled, indent);
                    return;
                case RadioButton radio:
                    Numbered(radio, $"({(radio.IsChecked ? "o" : " ")}) {Summary(radio.Content as View) ?? radio.Content}", enabled, indent);
                    return;
                case Picker picker:
                    var items = string.Join(", ", picker.Items.Select((t, i) => $"{i}={t}"));
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    Numbered(picker, $"picker \"{picker.Title}\": {selected}   ({items})", enabled, indent);
                    return;
                case DatePicker date:
                    Numbered(date, $"date: {date.Date:yyyy-MM-dd}", enabled, indent);
                    return;
                case TimePicker time:
                    Numbered(time, $"time: {time.Time:hh\\:mm}", enabled, indent);
                    return;
                case Slider slider:
                    Numbered(slider, $"slider: {slider.Value} ({slider.Minimum}..{slider.Maximum})", enabled, indent);
                    return;
                case Stepper stepper:
                    Numbered(stepper, $"stepper: {stepper.Value}", enabled, indent);
                    return;
                case Image image:
                    if (IsTappable(image))
                        Numbered(image, $"image: {Source(image.Source)}", enabled, indent);
                    else
                        Text($"(image: {Source(image.Source)})", indent);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Text("(busy ...)", indent);
                    return;
                case ProgressBar progress:
                    Text($"(progress {progress.Progress:P0})", indent);
                    return;
                case ItemsView list:
                    VisitItems(list, indent);
                    return;
                case ListView listView:
                    VisitListView(listView, indent);
                    return;
                case TableView table:
                    VisitTable(table, indent);
                    return;
                case WebView:
                    Text("(web view)", indent);
                    return;
                case RefreshView refresh when refresh.Command != null:
                    Group(refresh, refresh.IsRefreshing ? "refresh (refreshing)" : "refresh (pull to refresh)", enabled, indent, i => Children(refresh, i));
                    return;
            }
            if (IsTappable(element))
                Group(element, "tap:", enabled, indent, i => Children(element, i));
            else
                Children(element, indent);
        }

        private void Children(Element element, int indent)
        {
            IEnumerable<Element> children = element switch
            {
                ContentPage page => new[] { page.Content },
                ScrollView scroll => new[] { scroll.Content },
                Border border => new[] { border.Content as Element },
                ContentView content => new[] { content.Content },
                Layout layout => layout.Children.OfType<Element>(),
                IVisualTreeElement tree => tree.GetVisualChildren().OfType<Element>(),
                _ => Array.Empty<Element>(),
            };
            foreach (var child in children)
                Visit(child, indent);
        }

        /// <summary>
        /// A numbered line for <paramref name="target"/> that sums up the texts under it; the numbered
        /// controls under it follow, indented.
        /// </summary>
        private void Group(object target, string prefix, bool enabled, int indent, Action<int> children)
        {
            var number = Numbered(target, prefix, enabled, indent);
            var outer = _lines;
            var at = outer.Count - 1;
            _lines = new List<Line>();
            children(indent + 1);
            var inner = _lines;
            _lines = outer;
            var texts = string.Join(" | ", inner.Where(l => !l.Numbered).Select(l => l.Text));
            outer[at] = outer[at] with { Text = $"[{number}] {prefix} {texts}".TrimEnd() + Flags(target, enabled) };
            outer.AddRange(inner.Where(l => l.Numbered));
        }

        private string Summary(View view)
        {
            if (view == null)
                return null;
            var outer = _lines;
            var count = _targets.Count;
            _lines = new List<Line>();
            Visit(view, 0);
            var text = string.Join(" | ", _lines.Select(l => l.Text));
            _lines = outer;
            _targets.RemoveRange(count, _targets.Count - count);
            return text;
        }

        private void VisitItems(ItemsView list, int indent)
        {
            if (list is StructuredItemsView { Header: var header })
                Extra(list, header, null, indent);
            var groups = list is GroupableItemsView { IsGrouped: true };
            var source = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var live = new HashSet<object>();
            if (source.Count == 0)
                Extra(list, list.EmptyView, list.EmptyViewTemplate, indent);
            else if (groups)
            {
                var shown = 0;
                for (var g = 0; g < source.Count; g++)
                {
                    var group = source[g];
                    var groupView = ((GroupableItemsView)list).GroupHeaderTemplate is { } template ? ItemView(list, template, group, live) : null;
                    Text($"-- {(groupView != null ? Summary(groupView) : group)} --", indent);
                    var index = 0;
                    foreach (var item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                        if (shown++ < MaxListItems)
                            Item(list, list.ItemTemplate, item, g, index++, indent, live);
                }
                if (shown > MaxListItems)
                    Text($"... {shown - MaxListItems} more items", indent);
            }
            else
            {
                for (var i = 0; i < source.Count && i < MaxListItems; i++)
                    Item(list, list.ItemTemplate, source[i], -1, i, indent, live);
                if (source.Count > MaxListItems)
                    Text($"... {source.Count - MaxListItems} more items", indent);
            }
            if (list is StructuredItemsView { Footer: var footer })
                Extra(list, footer, null, indent);
            Forget(list, live);
        }

        private void VisitListView(ListView list, int indent)
        {
            Extra(list, list.Header, list.HeaderTemplate, indent);
            var source = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var live = new HashSet<object>();
            var shown = 0;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < source.Count; g++)
                {
                    Text($"-- {source[g]} --", indent);
                    var index = 0;
                    foreach (var item in (source[g] as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                        if (shown++ < MaxListItems)
                            Item(list, list.ItemTemplate, item, g, index++, indent, live);
                }
            }
            else
            {
                foreach (var item in source)
                    if (shown++ < MaxListItems)
                        Item(list, list.ItemTemplate, item, -1, shown - 1, indent, live);
            }
            if (shown > MaxListItems)
                Text($"... {shown - MaxListItems} more items", indent);
            Extra(list, list.Footer, list.FooterTemplate, indent);
            Forget(list, live);
        }

        private void Item(Element list, DataTemplate template, object item, int group, int index, int indent, HashSet<object> live)
        {
            var view = template == null ? null : ItemView(list, template, item, live);
            var selected = list switch
            {
                SelectableItemsView { SelectionMode: SelectionMode.Single } s => Equals(s.SelectedItem, item),
                SelectableItemsView { SelectionMode: SelectionMode.Multiple } s => s.SelectedItems?.Contains(item) == true,
                ListView l => Equals(l.SelectedItem, item),
                CarouselView c => Equals(c.CurrentItem, item), // the item the carousel shows
                _ => false,
            };
            var prefix = selected ? "item *:" : "item:";
            if (view == null)
            {
                Numbered(new ItemTarget(list, item, null, group, index), $"{prefix} {item}", true, indent);
                return;
            }
            // An item view with its own gestures is the item (a tap on the item is a tap on them).
            Group(new ItemTarget(list, item, view, group, index), prefix, true, indent, i =>
            {
                if (IsTappable(view) && view.IsVisible)
                    Children(view, i);
                else
                    Visit(view, i);
            });
        }

        /// <summary>The view of an item, made once from the template (selector, ViewCell) and bound to the item.</summary>
        private static View ItemView(Element list, DataTemplate template, object item, HashSet<object> live)
        {
            live.Add(item ?? list);
            var views = ItemViews.GetOrCreateValue(list);
            if (views.TryGetValue(item ?? list, out var view))
                return view;
            try
            {
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, list);
                view = template.CreateContent() switch
                {
                    View v => v,
                    ViewCell cell => cell.View,
                    TextCell cell => new Label { Text = cell.Text + (cell.Detail is { Length: > 0 } d ? " | " + d : ""), BindingContext = item },
                    _ => null,
                };
                if (view == null)
                    return null;
                view.BindingContext = item;
                if (view.Parent == null)
                    list.AddLogicalChild(view);
                views[item ?? list] = view;
                return view;
            }
            catch (Exception e)
            {
                Console.WriteLine($"[host] item template of {list.GetType().Name} failed: {e.Message}");
                return null;
            }
        }

        private static void Forget(Element list, HashSet<object> live)
        {
            if (!ItemViews.TryGetValue(list, out var views))
                return;
            foreach (var key in views.Keys.Where(k => !live.Contains(k)).ToList())
            {
                list.RemoveLogicalChild(views[key]);
                views.Remove(key);
            }
        }

        private void Extra(Element list, object content, DataTemplate template, int indent)
        {
            if (content is View view)
            {
                if (view.Parent == null)
                    list.AddLogicalChild(view);
                Visit(view, indent);
            }
            else if (template != null && template.CreateContent() is View made)
            {
                made.BindingContext = content ?? list.BindingContext;
                Visit(made, indent);
            }
            else if (content != null)
                Text(content.ToString(), indent);
        }

        private void VisitTable(TableView table, int indent)
        {
            foreach (var section in table.Root)
            {
                Text($"-- {section.Title} --", indent);
                foreach (var cell in section)
                {
                    switch (cell)
                    {
                        case TextCell text:
                            Numbered(text, $"{text.Text}{(string.IsNullOrEmpty(text.Detail) ? "" : " | " + text.Detail)}", text.IsEnabled, indent);
                            break;
                        case SwitchCell toggle:
                            Numbered(toggle, $"switch {toggle.Text}: {(toggle.On ? "on" : "off")}", toggle.IsEnabled, indent);
                            break;
                        case EntryCell entry:
                            Numbered(entry, $"entry {entry.Label} \"{entry.Placeholder}\": {entry.Text}", entry.IsEnabled, indent);
                            break;
                        case ViewCell view:
                            Visit(view.View, indent);
                            break;
                    }
                }
            }
        }

        private static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        private static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            FontImageSource font => $"glyph {font.Glyph}",
            null => "",
            _ => source.GetType().Name,
        };
    }
}
