// Stands in for the phone's touch screen: prints the page on top as text and takes typed commands
// in place of taps and typing. Toasts, notifications, opened links and dialogs are printed too.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

using Plugin.LocalNotification;

using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;

namespace MobileTicket.PhoneStandIn
{
    public class TextScreen
    {
        public const string Help = "commands: tap <text or name> | type <name> <text> | <number> (pick an item) | back | show | resume | network on|off | help | quit";

        private readonly TextReader _input;
        private readonly TextWriter _output;
        private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
        private readonly List<(string Text, string Name, VisualElement View, Action Tap)> _targets = new List<(string, string, VisualElement, Action)>();
        private readonly List<(string Name, Action<string> Type)> _fields = new List<(string, Action<string>)>();
        private readonly Dictionary<Action<string>, InputView> _inputs = new Dictionary<Action<string>, InputView>();
        private readonly List<Action> _items = new List<Action>();
        private readonly ConditionalWeakTable<object, View> _itemViews = new ConditionalWeakTable<object, View>();
        private readonly ConditionalWeakTable<object, ListView> _appeared = new ConditionalWeakTable<object, ListView>();
        private readonly Dictionary<object, int> _printedCounts = new Dictionary<object, int>();
        private readonly HashSet<NotificationRequest> _notified = new HashSet<NotificationRequest>();
        private StringBuilder _text;
        private string _printed;

        public TextScreen(TextReader input, TextWriter output)
        {
            _input = input;
            _output = output;
        }

        /// <summary>Prints each command read before running it (for piped input and transcripts).</summary>
        public bool Echo { get; set; }

        /// <summary>Reads commands until quit or the end of the input, printing the screen as it changes.</summary>
        public void Run()
        {
            new Thread(() =>
            {
                for (string line; (line = _input.ReadLine()) != null;)
                {
                    _lines.Add(line);
                }

                _lines.Add("quit");
            }) { IsBackground = true }.Start();
            while (!Phone.Quit)
            {
                Phone.Settle();
                Show();
                if (_lines.TryTake(out var line))
                {
                    Execute(line);
                }
            }
        }

        /// <summary>Prints new notices, then the screen if it changed since it was last printed.</summary>
        public void Show()
        {
            PrintNew("", Phone.Notices);
            PrintNew("opened: ", Xamarin.Essentials.Launcher.Opened);
            PrintNew("opened: ", Xamarin.Essentials.Share.Opened);
            PrintNew("opened: ", Xamarin.Essentials.Map.Opened);
            lock (NotificationCenter.Current.Notifications)
            {
                foreach (var due in NotificationCenter.Current.Notifications.Where(n => (n.Schedule?.NotifyTime ?? DateTime.MinValue) <= DateTime.Now && _notified.Add(n)))
                {
                    _output.WriteLine($"  ! notification: {due.Title}: {due.Description}");
                }
            }

            var text = Render();
            if (text != _printed)
            {
                _output.Write(text);
                _printed = text;
            }
        }

        /// <summary>Runs one command as typed; the screen is printed again afterwards.</summary>
        public void Execute(string line)
        {
            if (Echo)
            {
                _output.WriteLine("> " + line);
            }

            Render();
            _printed = null;
            line = line.Trim();
            var verb = line.Split(' ')[0].ToLowerInvariant();
            var rest = line.Substring(verb.Length).Trim();
            if (verb == "quit" || verb == "exit")
            {
                Phone.Quit = true;
            }
            else if (Phone.Dialogs.FirstOrDefault() is object dialog)
            {
                if (!Answer(dialog, verb == "tap" ? rest : line))
                {
                    _output.WriteLine("  ? answer the dialog first, or: back");
                }
            }
            else if (verb == "resume")
            {
                // The phone brings the app back to the front after another app had it.
                Application.Current.SendSleep();
                // On a device the app gets OnSleep when it leaves the front and OnResume when it
                // comes back, with time in between. Here both are sent at once, so anything the
                // app does on resume runs right after its sleep handling.
                Application.Current.SendResume();
            }
            else if (verb == "network" && (rest == "on" || rest == "off"))
            {
                Xamarin.Essentials.Connectivity.SetNetworkAccess(rest == "on" ? Xamarin.Essentials.NetworkAccess.Internet : Xamarin.Essentials.NetworkAccess.None);
            }
            else if (verb == "back")
            {
                var main = Application.Current.MainPage;
                if (Phone.Overlays.Count > 0)
                {
                    Phone.HideOverlay();
                }
                else if (!(main.Navigation.ModalStack.LastOrDefault() ?? main).SendBackButtonPressed())
                {
                    _output.WriteLine("  (nothing to go back to)");
                }
            }
            else if (int.TryParse(verb == "pick" ? rest : line, out var number) && number >= 1 && number <= _items.Count)
            {
                _items[number - 1]();
            }
            else if (verb == "type" && Field(rest) is var field && field.Type != null)
            {
                field.Type(rest.Substring(Math.Min(rest.Length, field.Name.Length)).Trim());
            }
            else if (Target(verb == "tap" ? rest : line) is var target && target.Tap != null)
            {
                if (target.View.IsEnabled)
                {
                    target.Tap();
                }
                else
                {
                    _output.WriteLine("  (" + target.Text + " is disabled)");
                }
            }
            else if (verb == "tap" && Field(rest) is var tapped && tapped.Name?.Length > 0 && _inputs.TryGetValue(tapped.Type, out var input))
            {
                // A tap on an entry focuses it (again, when the app's Unfocus found no keyboard to close).
                input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            }
            else if (verb != "show")
            {
                _output.WriteLine("  ? " + Help);
            }
        }

        /// <summary>The screen as printed: the page on top, then the dialog waiting for an answer.</summary>
        public string Render()
        {
            _text = new StringBuilder();
            _targets.Clear();
            _fields.Clear();
            _inputs.Clear();
            _items.Clear();
            var pages = Phone.Overlays.Count > 0 ? Phone.Overlays.Skip(Phone.Overlays.Count - 1).ToList() : Phone.TopPages();
            var page = pages.LastOrDefault();
            if (page == null)
            {
                return string.Empty;
            }

            _text.AppendLine($"=== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ===");
            if (Phone.Loading)
            {
                _text.AppendLine("  (loading...)");
            }

            foreach (var item in pages.SelectMany(p => p.ToolbarItems).Where(t => t.IsEnabled))
            {
                AddTarget(item.Text, null, page, ((IMenuItemController)item).Activate);
            }

            Walk(page, 0, 0, true);
            switch (Phone.Dialogs.FirstOrDefault())
            {
                case AlertArguments alert:
                    _text.AppendLine($"*** {alert.Title}: {alert.Message}").AppendLine("    " + Buttons(alert.Accept, alert.Cancel));
                    break;
                case ActionSheetArguments sheet:
                    _text.AppendLine($"*** {sheet.Title}").AppendLine("    " + Buttons(sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).ToArray()));
                    break;
                case PromptArguments prompt:
                    _text.AppendLine($"*** {prompt.Title}: {prompt.Message} (type <text>)").AppendLine("    " + Buttons(prompt.Cancel));
                    break;
            }

            return _text.ToString();
        }

        /// <summary>
        /// Prints what a person sees of an element: skipped when hidden, transparent or moved
        /// off the screen (inside a ScrollView only the ScrollView itself must be on screen).
        /// </summary>
        private void Walk(Element element, double x, double y, bool clip)
        {
            if (element is VisualElement view)
            {
                x += view.X + view.TranslationX;
                y += view.Y + view.TranslationY;
                // Only views inside a ScrollView are printed even when they lie past the screen's
                // edge. A phone shows them only once they are scrolled to, and no scroll position
                // is kept here.
                if (!view.IsVisible || view.Opacity <= 0
                    || (clip && view.Width > 0 && view.Height > 0 && (x >= Phone.ScreenWidth || y >= Phone.ScreenHeight || x + view.Width <= 0 || y + view.Height <= 0)))
                {
                    return;
                }
            }

            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            switch (element)
            {
                case Button button:
                    AddTarget(button.Text ?? Icon(button), button.StyleId, button, button.SendClicked);
                    return;
                case ImageButton imageButton:
                    AddTarget(Icon(imageButton), imageButton.StyleId, imageButton, imageButton.SendClicked);
                    return;
                case View tapped when tap != null:
                    AddTarget(Texts(tapped) ?? (tapped.StyleId == null ? Icon(tapped) : null), tapped.StyleId, tapped, () => tap.SendTapped(tapped));
                    // A tappable sheet holding lists or buttons of its own shows them as well.
                    if (!HoldsControls(tapped))
                    {
                        return;
                    }

                    break;
                case Label label when !string.IsNullOrWhiteSpace(label.Text ?? label.FormattedText?.ToString()):
                    _text.AppendLine("  " + (label.Text ?? label.FormattedText.ToString()));
                    return;
                case InputView input:
                    Action<string> type = text => input.Text = text;
                    _inputs[type] = input;
                    AddField(input.StyleId ?? input.Placeholder, input.Placeholder, $"<{input.StyleId ?? input.Placeholder}> \"{input.Text}\"", type);
                    return;
                case Picker picker:
                    // A picker with neither name nor title is typed into as "picker".
                    AddField(picker.StyleId ?? picker.Title ?? "picker", picker.Title, $"<{picker.StyleId ?? picker.Title ?? "picker"}> = {picker.Items.ElementAtOrDefault(picker.SelectedIndex)} ({string.Join(" | ", picker.Items)})",
                        text => picker.SelectedIndex = picker.Items.ToList().FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase)));
                    return;
                case Switch toggle:
                    AddTarget($"({(toggle.IsToggled ? "x" : " ")}) {toggle.StyleId}", toggle.StyleId, toggle, () => toggle.IsToggled = !toggle.IsToggled);
                    return;
                case Plugin.InputKit.Shared.Controls.CheckBox check:
                    AddTarget($"({(check.IsChecked ? "x" : " ")}) {check.Text}", check.StyleId, check, () => check.IsChecked = !check.IsChecked);
                    return;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView barcode when barcode.Matrix != null:
                    _text.AppendLine($"  barcode: {barcode.BarcodeFormat}, {barcode.BarcodeValue.Length} characters");
                    return;
                case ActivityIndicator busy when busy.IsRunning:
                    _text.AppendLine("  (loading...)");
                    return;
                case WebView web:
                    _text.AppendLine("  web page: " + ((web.Source as UrlWebViewSource)?.Url ?? "(html)"));
                    foreach (var input in WebPage.Of(web).Fields)
                    {
                        AddField(input.Id ?? input.Placeholder, input.Placeholder, $"<{input.Id ?? input.Placeholder}> \"{input.Value}\"", text => input.Value = text);
                    }

                    return;
                case Map map:
                    foreach (var pin in map.Pins.Where(p => p.IsVisible).ToList())
                    {
                        AddItem("pin: " + pin.Label + (pin == map.SelectedPin ? " (selected)" : ""), () => map.SelectedPin = pin);
                    }

                    return;
                case ListView list:
                    ListItems(list);
                    return;
                case CarouselView carousel:
                    var shown = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    for (var i = 0; i < shown.Count; i++)
                    {
                        var position = i;
                        AddItem((i == carousel.Position ? "(shown) " : "") + Texts(ItemView(carousel, carousel.ItemTemplate, shown[i])), () => carousel.Position = position);
                    }

                    if (carousel.Position >= 0 && carousel.Position < shown.Count)
                    {
                        Walk(ItemView(carousel, carousel.ItemTemplate, shown[carousel.Position]), 0, 0, false);
                    }

                    return;
                case ItemsView items:
                    foreach (var item in items.ItemsSource?.Cast<object>().ToList() ?? new List<object>())
                    {
                        AddItem(Texts(ItemView(items, items.ItemTemplate, item)), () => ((SelectableItemsView)items).SelectedItem = item);
                    }

                    return;
                case Layout layout when BindableLayout.GetItemsSource(layout) != null:
                    foreach (var child in layout.Children.OfType<View>().Where(c => c.IsVisible))
                    {
                        var childTap = child.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                        AddItem(Texts(child), () => childTap?.SendTapped(child));
                    }

                    return;
            }

            clip = clip && !(element is ScrollView);
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, x, y, clip);
            }
        }

        private void ListItems(ListView list)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var groups = list.IsGroupingEnabled ? Enumerable.Range(0, cells.Count).Select(cells.GetGroup).ToList() : new List<ITemplatedItemsList<Cell>> { cells };
            for (var g = 0; g < groups.Count; g++)
            {
                if (list.IsGroupingEnabled)
                {
                    _text.AppendLine("  -- " + (Texts(groups[g].HeaderContent) ?? groups[g].Name));
                }

                for (var i = 0; i < groups[g].Count; i++)
                {
                    var (group, index, cell) = (g, i, groups[g][i]);
                    // A row whose view takes taps itself gets the tap, as a finger on it would.
                    var row = (cell as ViewCell)?.View;
                    while (row is ContentView content && row.GestureRecognizers.Count == 0)
                    {
                        row = content.Content;
                    }

                    var rowTap = row?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    AddItem(string.Join(" · ", new[] { Texts(cell) }.Concat(RowIcons(row)).Where(t => t != null)), () =>
                    {
                        if (rowTap != null)
                        {
                            rowTap.SendTapped(row);
                        }
                        else if (row is Button rowButton)
                        {
                            rowButton.SendClicked();
                        }
                        else
                        {
                            list.NotifyRowTapped(group, index, cell);
                        }
                    });
                    RowTargets(cell, row);
                    // A row's context actions (a long press or swipe on a phone), as targets "<text> <item number>".
                    foreach (var action in cell.HasContextActions ? cell.ContextActions.ToList() : new List<MenuItem>())
                    {
                        AddTarget($"{action.Text} {_items.Count}", null, list, ((IMenuItemController)action).Activate);
                    }

                    // A printed row has come into view: the list hears it once, as when scrolled to on a phone.
                    if (!_appeared.TryGetValue(cell.BindingContext ?? cell, out _))
                    {
                        // The list hears ItemAppearing only once per item (keyed by its binding
                        // context, or by the cell when there is none) for as long as that item
                        // lives. A Forms ListView on a phone raises it again each time a cell
                        // scrolls back into view, so code that counts appearances or pages in more
                        // data on them sees fewer events here.
                        _appeared.Add(cell.BindingContext ?? cell, list);
                        list.SendCellAppearing(cell);
                    }
                }
            }
        }

        /// <summary>The names of the app's icons shown in a row that take no taps (e.g. the kind of a purchase).</summary>
        private static IEnumerable<string> RowIcons(Element element) =>
            element == null || (element is VisualElement visual && !visual.IsVisible) ? Enumerable.Empty<string>()
            : element is MobileTicket.Forms.Images.IconView icon ? (icon.GestureRecognizers.Count == 0 ? new[] { Icon(icon) } : Enumerable.Empty<string>())
            : ((IElementController)element).LogicalChildren.SelectMany(RowIcons);

        /// <summary>Views inside a list row that take taps of their own, as targets "<icon or text> <item number>".</summary>
        private void RowTargets(Element element, View row)
        {
            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            if (tap != null && element != row)
            {
                var view = (View)element;
                AddTarget($"{Icon(view) ?? Texts(view)} {_items.Count}", null, view, () => tap.SendTapped(view));
                return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                RowTargets(child, row);
            }
        }

        private View ItemView(ItemsView items, DataTemplate template, object item)
        {
            if (item == null || template == null || !_itemViews.TryGetValue(item, out var view))
            {
                // One view is made per item and reused on later renders while that item lives. A
                // CollectionView on a phone recycles views as items scroll, so state kept in an
                // item's view may persist here where it would not on a device.
                view = (View)(template is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : template)?.CreateContent() ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = items;
                if (item != null)
                {
                    _itemViews.AddOrUpdate(item, view);
                }
            }

            return view;
        }

        /// <summary>The visible texts inside an element (labels, buttons, cells), joined.</summary>
        private static string Texts(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                {
                    return;
                }

                texts.Add(e is Label l ? l.Text ?? l.FormattedText?.ToString() : e is Button b ? b.Text : e is TextCell t ? t.Text + " " + t.Detail : null);
                foreach (var child in e is ViewCell cell ? new Element[] { cell.View } : ((IElementController)e).LogicalChildren.ToArray())
                {
                    if (child != null)
                    {
                        Collect(child);
                    }
                }
            }

            Collect(element);
            var joined = string.Join(" · ", texts.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()));
            return joined.Length == 0 ? null : joined;
        }

        private static bool HoldsControls(Element element) =>
            ((IElementController)element).LogicalChildren.Any(c => !(c is VisualElement v && !v.IsVisible) && (c is ListView || c is Button || HoldsControls(c)));

        private void PrintNew(string prefix, List<string> notices)
        {
            _printedCounts.TryGetValue(notices, out var printed);
            for (; printed < notices.Count; printed++)
            {
                _output.WriteLine("  ! " + prefix + notices[printed]);
            }

            _printedCounts[notices] = printed;
        }

        /// <summary>The file name of the first image in an element, for buttons that only show an icon.</summary>
        private static string Icon(Element element) =>
            element is Image image ? Path.GetFileNameWithoutExtension((image.Source as FileImageSource)?.File)
            : element is ImageButton button ? Path.GetFileNameWithoutExtension((button.Source as FileImageSource)?.File)
            : element is Button iconButton ? Path.GetFileNameWithoutExtension((iconButton.ImageSource as FileImageSource)?.File)
            : element is MobileTicket.Forms.Images.IconView iconView ? Path.GetFileNameWithoutExtension(iconView.Source)
            : ((IElementController)element).LogicalChildren.Select(Icon).FirstOrDefault(i => i != null);

        private static string Buttons(params string[] names) => string.Join(" ", names.Where(n => n != null).Select(n => $"[{n}]"));

        private void AddTarget(string text, string name, VisualElement view, Action tap)
        {
            text = string.IsNullOrWhiteSpace(text) ? name ?? "?" : text;
            _text.AppendLine($"  [{text}]" + (name != null && name != text ? "  #" + name : ""));
            _targets.Add((text, name, view, tap));
        }

        private void AddField(string name, string placeholder, string line, Action<string> type)
        {
            _text.AppendLine("  " + line);
            _fields.Add((name ?? "", type));
            if (placeholder != null && placeholder != name)
            {
                _fields.Add((placeholder, type));
            }
        }

        /// <summary>Numbers an item for picking; past 50 items only their count is printed.</summary>
        private void AddItem(string text, Action pick)
        {
            _items.Add(pick);
            // Every item stays pickable by its number, but only the first 50 are printed, followed
            // by one "more items" line. A phone list would show the rest by scrolling.
            if (_items.Count <= 50)
            {
                _text.AppendLine($"  {_items.Count}) {text}");
            }
            else if (_items.Count == 51)
            {
                _text.AppendLine("  ... (more items)");
            }
        }

        private (string Text, string Name, VisualElement View, Action Tap) Target(string name) =>
            _targets.FirstOrDefault(t => Is(name, t.Text) || Is(name, t.Name)) is var exact && exact.Tap != null
                ? exact
                : _targets.FirstOrDefault(t => name.Length > 0 && t.Text.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0);

        /// <summary>The field whose name the text starts with (the longest such name), or the only field.</summary>
        private (string Name, Action<string> Type) Field(string text) =>
            _fields.Where(f => f.Name.Length > 0 && (Is(text, f.Name) || text.StartsWith(f.Name + " ", StringComparison.OrdinalIgnoreCase)))
                .OrderByDescending(f => f.Name.Length).FirstOrDefault() is var named && named.Type != null
                ? named
                : _fields.Select(f => f.Type).Distinct().Count() == 1 ? ("", _fields[0].Type) : default;

        private static bool Answer(object dialog, string answer)
        {
            var back = answer.Equals("back", StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments alert when Is(answer, alert.Accept):
                    alert.SetResult(true);
                    break;
                case AlertArguments alert when back || Is(answer, alert.Cancel):
                    alert.SetResult(false);
                    break;
                case ActionSheetArguments sheet when sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(b => Is(answer, b)) is string button:
                    sheet.SetResult(button);
                    break;
                case ActionSheetArguments sheet when back:
                    sheet.SetResult(sheet.Cancel);
                    break;
                case PromptArguments prompt when answer.StartsWith("type ", StringComparison.OrdinalIgnoreCase):
                    prompt.SetResult(answer.Substring(5).Trim());
                    break;
                case PromptArguments prompt when back || Is(answer, prompt.Cancel):
                    prompt.SetResult(null);
                    break;
                default:
                    return false;
            }

            Phone.Dialogs.Remove(dialog);
            return true;
        }

        private static bool Is(string typed, string name) => name != null && string.Equals(typed, name, StringComparison.OrdinalIgnoreCase);
    }
}
