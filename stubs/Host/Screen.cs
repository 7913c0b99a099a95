// Host stand-in: the text screen. It shows the page on top as numbered lines and carries taps,
// typing, hardware back and the flyout menu to the controls, as the phone's renderers would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Orders.Host
{
    public class Screen
    {
        private static readonly object HeaderKey = new object(), FooterKey = new object();
        private readonly List<Line> _lines = new List<Line>();
        private readonly ConditionalWeakTable<Element, Dictionary<(object, object), View>> _views = new ConditionalWeakTable<Element, Dictionary<(object, object), View>>();
        private HashSet<View> _used = new HashSet<View>();
        private bool _collapse;

        private class Line
        {
            public int Depth;
            public string Text;
            public Action Tap;
            public Action<string> Type;
        }

        /// <summary>The page on top: the last popup, else the leaf of the modal or main page.</summary>
        public Page CurrentPage => HeadlessPlatform.Invoke(() => HeadlessPlatform.Popups.LastOrDefault() ?? HeadlessPlatform.PageChain().LastOrDefault());

        /// <summary>The screen as numbered lines; the numbers are what Tap and Type take.</summary>
        public string Render() => HeadlessPlatform.Invoke(RenderOnUi);

        /// <summary>
        /// Renders and returns the number of the first line containing text, or 0. An absent line
        /// is looked for again for up to five seconds: the app's own Task.Delay waits and the work
        /// between an HTTP response and its continuation are not seen by Settle, and may run late
        /// on a busy machine.
        /// </summary>
        public int Find(string text)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            int n;
            while ((n = FindNow(text)) == 0 && watch.ElapsedMilliseconds < 5000)
            {
                HeadlessPlatform.Wait(0.1);
            }
            return n;
        }

        private int FindNow(string text)
        {
            Render();
            return _lines.FindIndex(l => l.Text.Contains(text, StringComparison.OrdinalIgnoreCase)) + 1;
        }

        public void Tap(int n) => Act(n, l => l.Tap, "cannot be tapped");

        public void Tap(string text) => Tap(Find(text));

        public void Type(int n, string text) => Act(n, l => l.Type == null ? null : () => l.Type(text), "takes no text");

        public void Type(string line, string text) => Type(Find(line), text);

        /// <summary>Hardware back: a dialog, else a popup, else the open menu, else the page's own handling.</summary>
        public void Back()
        {
            HeadlessPlatform.Invoke(() =>
            {
                var dialog = HeadlessPlatform.Dialogs.LastOrDefault();
                var popup = HeadlessPlatform.Popups.LastOrDefault();
                var menu = Menus().FirstOrDefault(m => m.IsPresented);
                var app = Application.Current;
                var root = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
                if (dialog != null)
                {
                    HeadlessPlatform.Dialogs.Remove(dialog);
                    dialog.Cancel();
                }
                else if (popup != null)
                {
                    // A popup that does not handle back itself is closed, as Rg.Plugins.Popup does
                    // (Page's own handling would pop the app's modal page instead).
                    if (!(OwnBackHandling(popup) && popup.SendBackButtonPressed()))
                    {
                        PopupNavigation.Instance.PopAsync();
                    }
                }
                else if (menu != null)
                {
                    menu.IsPresented = false;
                }
                else if (root != null && !root.SendBackButtonPressed())
                {
                    // On Android an unhandled back finishes the activity; here the app keeps
                    // running on the same page, and the queued message, printed by the next
                    // Render, is the only sign of it.
                    HeadlessPlatform.Messages.Enqueue("back was not handled: Android would close the app");
                }
            });
            HeadlessPlatform.Settle();
        }

        /// <summary>Opens the flyout menu of the FlyoutPage (or MasterDetailPage) shown.</summary>
        public void Menu()
        {
            HeadlessPlatform.Invoke(() =>
            {
                var menu = Menus().FirstOrDefault() ?? throw new InvalidOperationException("this page has no menu");
                menu.IsPresented = true;
            });
            HeadlessPlatform.Settle();
        }

        private void Act(int n, Func<Line, Action> pick, string refusal)
        {
            if (_lines.Count == 0)
            {
                Render();
            }
            if (n < 1 || n > _lines.Count)
            {
                // Line 0 is what Find gives for text not shown: the screen is told with it.
                throw new ArgumentOutOfRangeException(nameof(n), $"there is no line {n}" + (n == 0 ? ", on:\n" + Render() : ""));
            }
            var action = pick(_lines[n - 1]) ?? throw new InvalidOperationException($"line {n} {refusal}");
            HeadlessPlatform.Invoke(action);
            HeadlessPlatform.Settle();
        }

        private static bool OwnBackHandling(Page page) =>
            page.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(Page);

        private static IEnumerable<FlyoutPage> Menus() => HeadlessPlatform.PageChain().OfType<FlyoutPage>();

        private string RenderOnUi()
        {
            _lines.Clear();
            var text = new StringBuilder();
            while (HeadlessPlatform.Messages.TryDequeue(out var message))
            {
                text.AppendLine("! " + message);
            }
            var dialog = HeadlessPlatform.Dialogs.LastOrDefault();
            var page = HeadlessPlatform.Popups.LastOrDefault() ?? HeadlessPlatform.PageChain().LastOrDefault();
            if (dialog != null)
            {
                RenderDialog(dialog);
            }
            else if (page != null)
            {
                var used = _used;
                _used = new HashSet<View>();
                HeadlessPlatform.LayOut(page);
                _lines.Add(new Line { Text = $"Page {page.GetType().Name}: {Clean(page.Title)}" });
                foreach (var item in page.ToolbarItems.Where(t => t.IsEnabled))
                {
                    // Every enabled toolbar item gets its own line at depth 0 whatever its Order,
                    // whereas Android puts secondary items in an overflow menu that has to be
                    // opened first.
                    Add(0, "Toolbar", item.Text ?? Describe(item.IconImageSource), () => ((IMenuItemController)item).Activate());
                }
                // The navigation bar shows the page's own title view.
                if (page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetTitleView(page) is View titleView)
                {
                    Walk(titleView, 0);
                }
                Walk(page, 0);
                foreach (var view in used.Where(v => !_used.Contains(v)))
                {
                    (view.Parent as ItemsView)?.RemoveLogicalChild(view);
                }
            }
            else
            {
                text.AppendLine("(no page)");
            }
            for (var i = 0; i < _lines.Count; i++)
            {
                var line = _lines[i];
                var mark = line.Tap != null ? " [tap]" : line.Type != null ? " [type]" : "";
                text.AppendLine($"{i + 1,3} {new string(' ', 2 * line.Depth)}{line.Text}{mark}");
            }
            return text.ToString();
        }

        private void RenderDialog(Dialog dialog)
        {
            _lines.Add(new Line { Text = "Dialog: " + Clean(dialog.Title) });
            Add(0, "Label", dialog.Message);
            if (dialog.Placeholder != null)
            {
                _lines.Add(new Line { Text = "Entry: " + dialog.Placeholder, Type = t => dialog.Typed = t });
            }
            for (var i = 0; i < dialog.Buttons.Count; i++)
            {
                var index = i;
                Add(0, "Button", dialog.Buttons[i], () =>
                {
                    HeadlessPlatform.Dialogs.Remove(dialog);
                    dialog.Answer(index);
                });
            }
        }

        private void Add(int depth, string kind, string text, Action tap = null, Action<string> type = null)
        {
            text = Clean(text);
            if (text.Length > 0 || tap != null || type != null)
            {
                _lines.Add(new Line { Depth = depth, Text = $"{kind}: {text}", Tap = tap, Type = type });
            }
        }

        // Icon-font glyphs (private use area) and line breaks say nothing on a text screen.
        private static string Clean(string text) =>
            new string((text ?? "").Where(c => c < '\ue000' || c > '\uf8ff').Select(c => char.IsControl(c) ? ' ' : c).ToArray()).Trim();

        private void Walk(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var tap = Tapper(element as View);
            var collapse = _collapse;
            switch (element)
            {
                case Label label:
                    if (!collapse || tap != null)
                    {
                        Add(depth, "Label", Clean(LabelText(label)) is var text && text.Length > 0 || tap == null ? text : Name(label), tap);
                    }
                    foreach (var span in label.FormattedText?.Spans.Where(s => s.GestureRecognizers.Count > 0) ?? Enumerable.Empty<Span>())
                    {
                        Add(depth + 1, "Link", span.Text, () => Tapped(span.GestureRecognizers, label));
                    }
                    return;
                case Button button:
                    Add(depth, "Button", button.Text + Disabled(button), Enabled(button, button.SendClicked));
                    return;
                case ImageButton button:
                    Add(depth, "ImageButton", AutomationProperties.GetName(button) ?? button.AutomationId ?? button.Source?.ToString(), Enabled(button, button.SendClicked));
                    return;
                case Entry _:
                case Editor _:
                    WalkInput((InputView)element, depth);
                    return;
                case Switch toggle:
                    Add(depth, "Switch", toggle.IsToggled ? "on" : "off", Enabled(toggle, () => toggle.IsToggled = !toggle.IsToggled));
                    return;
                case CheckBox check:
                    Add(depth, "CheckBox", check.IsChecked ? "checked" : "unchecked", Enabled(check, () => check.IsChecked = !check.IsChecked));
                    return;
                // A device opens a list of choices when a picker is tapped; here the line has no
                // tap and takes typed text instead, which Pick matches to an item ignoring case or
                // reads as a 1-based number.
                case Picker picker:
                    // The picker shows the display text of its choice (ItemDisplayBinding), as its renderer does.
                    Add(depth, "Picker", $"{picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null)}", null, Enabled(picker, t => Pick(picker, t)));
                    return;
                case DatePicker date:
                    // A device opens a date dialog when a DatePicker is tapped; this line has
                    // neither a tap nor a type action, so the date cannot be changed from the
                    // screen.
                    Add(depth, "DatePicker", date.Date.ToString(date.Format));
                    return;
                case WebView web:
                    // Only the address is shown, not the page content a device's web view draws,
                    // so nothing inside the page can be read or tapped.
                    Add(depth, "WebView", (web.Source as UrlWebViewSource)?.Url ?? "(html)");
                    return;
                case Xamarin.Forms.ActivityIndicator busy:
                    Add(depth, "Busy", busy.IsRunning ? "running" : "");
                    return;
                case ListView list:
                    WalkListView(list, depth);
                    return;
                case ItemsView items:
                    WalkItemsView(items, depth);
                    return;
                case SwipeView swipe:
                    // A tap on the swipe view itself (not on a swipe item) reaches its gestures.
                    if (tap != null)
                    {
                        Add(depth++, "Tap SwipeView", Summary(swipe), tap);
                    }
                    WalkSwipeView(swipe, depth);
                    return;
                case Xamarin.Forms.Maps.Map map:
                    // A map's pins are markers a finger taps, as the map renderer reports them.
                    foreach (var pin in map.Pins.ToList())
                    {
                        Add(depth, "Pin", pin.Label, () => pin.SendMarkerClick());
                    }
                    return;
            }
            if (tap != null)
            {
                Add(depth, "Tap " + element.GetType().Name, Summary(element), tap);
                _collapse = true;
                depth++;
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                Walk(child, depth);
            }
            _collapse = collapse;
        }

        private void WalkInput(InputView input, int depth)
        {
            // A password shows as four asterisks whatever its length, unlike Android, which masks
            // each character with its own dot.
            var text = input is Entry e && e.IsPassword && !string.IsNullOrEmpty(e.Text) ? "****" : input.Text;
            var placeholder = string.IsNullOrEmpty(input.Placeholder) ? "" : string.IsNullOrEmpty(text) ? $"({input.Placeholder})" : input.Placeholder + ": ";
            Add(depth, input.GetType().Name, placeholder + text, null, Enabled(input, t =>
            {
                // The whole text is replaced in one step, so TextChanged fires once rather than
                // once per keystroke, and Completed is raised straight after each typing, whereas
                // on a device Entry raises it only on the keyboard's return key and Editor only
                // when it loses focus.
                input.Text = t;
                (input as Entry)?.SendCompleted();
                (input as Editor)?.SendCompleted();
            }));
        }

        private void WalkItemsView(ItemsView items, int depth)
        {
            var structured = items as StructuredItemsView;
            WalkExtra(items, HeaderKey, structured?.Header, structured?.HeaderTemplate, depth);
            foreach (var item in items.ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                WalkItem(items, item, depth);
            }
            WalkExtra(items, FooterKey, structured?.Footer, structured?.FooterTemplate, depth);
        }

        // A list item as a renderer builds it: from the template (or selector), bound to the item.
        private void WalkItem(ItemsView items, object item, int depth)
        {
            var view = Materialize(items, item, item, items.ItemTemplate);
            Action tap = null;
            var mark = "";
            if (items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
            {
                mark = Equals(selectable.SelectedItem, item) ? " (selected)" : "";
                // In Multiple mode a device toggles the tapped item in SelectedItems; here a tap
                // only sets SelectedItem, whatever the mode.
                tap = () => selectable.SelectedItem = item;
            }
            else if (items is CarouselView carousel)
            {
                mark = Equals(carousel.CurrentItem, item) ? " (current)" : "";
                tap = () => carousel.CurrentItem = item;
            }
            WalkEntry(view, "Item", mark, Enabled(items, tap), depth);
        }

        private void WalkEntry(View view, string kind, string mark, Action tap, int depth)
        {
            if (!view.IsVisible)
            {
                return;
            }
            var collapse = _collapse;
            Add(depth, kind, Summary(view) + mark, tap);
            _collapse = true;
            Walk(view, depth + 1);
            _collapse = collapse;
        }

        // Header or footer: a view, a template, or plain text.
        private void WalkExtra(Element owner, object key, object value, DataTemplate template, int depth)
        {
            if (value is View view)
            {
                if (view.Parent == null)
                {
                    view.Parent = owner;
                }
                Walk(view, depth);
            }
            else if (template != null && value != null)
            {
                Walk(Materialize(owner, key, value, template), depth);
            }
            else if (value != null)
            {
                Add(depth, "Label", value.ToString());
            }
        }

        private View Materialize(Element owner, object key, object item, DataTemplate template)
        {
            var views = _views.GetOrCreateValue(owner);
            if (!views.TryGetValue((key, item ?? owner), out var view))
            {
                if (template is DataTemplateSelector selector)
                {
                    template = selector.SelectTemplate(item, owner);
                }
                var content = template?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                if (owner is ItemsView items)
                {
                    items.AddLogicalChild(view);
                }
                else
                {
                    view.Parent = owner;
                }
                views[(key, item ?? owner)] = view;
            }
            _used.Add(view);
            return view;
        }

        // ListView's cells come from its TemplatedItems, as its renderer takes them; a tap goes
        // through NotifyRowTapped (selection, ItemTapped).
        private void WalkListView(ListView list, int depth)
        {
            if (list.IsPullToRefreshEnabled)
            {
                // The pull-down gesture, as the renderer sends it.
                Add(depth, "Refresh", list.IsRefreshing ? "refreshing" : "pull down", () => ((IListViewController)list).SendRefreshing());
            }
            WalkExtra(list, HeaderKey, list.Header, list.HeaderTemplate, depth);
            var cells = list.TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var (index, cell) = (i, cells[i]);
                var mark = list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext) ? " (selected)" : "";
                // Cells other than a ViewCell with a view, such as a TextCell or SwitchCell, get
                // no line at all, though a device shows them.
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    WalkEntry(viewCell.View, "Item", mark, cell.IsEnabled ? Enabled(list, () => list.NotifyRowTapped(index, cell)) : null, depth);
                }
            }
            WalkExtra(list, FooterKey, list.Footer, list.FooterTemplate, depth);
        }

        private void WalkSwipeView(SwipeView swipe, int depth)
        {
            Walk(swipe.Content, depth);
            var all = new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems };
            foreach (var item in all.Where(items => items != null).SelectMany(items => items))
            {
                if (item is SwipeItem menuItem && menuItem.IsVisible)
                {
                    Add(depth, "Swipe", menuItem.Text, menuItem.IsEnabled ? () => ((IMenuItemController)menuItem).Activate() : null);
                }
                else if (item is SwipeItemView view && view.IsVisible)
                {
                    WalkEntry(view, "Swipe", "", Enabled(view, view.OnInvoked), depth);
                }
            }
        }

        private static void Pick(Picker picker, string text)
        {
            var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase)));
            if (index < 0 && int.TryParse(text, out var number))
            {
                index = number - 1;
            }
            if (index < 0 || index >= picker.Items.Count)
            {
                throw new ArgumentException($"the picker has no '{text}'; it has: {string.Join(", ", picker.Items)}");
            }
            picker.SelectedIndex = index;
        }

        private static Action Tapper(View view)
        {
            if (view == null || !view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                return null;
            }
            return Enabled(view, () => Tapped(view.GestureRecognizers, view));
        }

        private static void Tapped(IEnumerable<IGestureRecognizer> recognizers, View view)
        {
            foreach (var tap in recognizers.OfType<TapGestureRecognizer>().ToList())
            {
                tap.SendTapped(view);
            }
        }

        // What a finger reaches: nothing on a disabled element or inside a disabled parent, nor an
        // input-transparent view (the tap passes through it to what lies under it).
        private static Action Enabled(VisualElement element, Action action) => IsEnabled(element) && !Transparent(element) ? action : null;

        private static Action<string> Enabled(VisualElement element, Action<string> action) => IsEnabled(element) && !Transparent(element) ? action : null;

        private static bool Transparent(VisualElement element) =>
            element.InputTransparent || element.Parent is Layout layout && layout.CascadeInputTransparent && Transparent(layout);

        private static bool IsEnabled(Element element) => !(element is VisualElement visual) || visual.IsEnabled && IsEnabled(visual.Parent);

        private static string Disabled(VisualElement element) => IsEnabled(element) ? "" : " (disabled)";

        private static string Describe(ImageSource image) => image is FontImageSource ? "(icon)" : image?.ToString();

        // An element without text goes by its AutomationId or x:Name.
        private static string Name(Element element) => $"({element.AutomationId ?? element.StyleId ?? "icon"})";

        private static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        // The text of the visible labels inside an element, for its line; without labels, what
        // the element says by its Text or AutomationId, else the images it shows.
        private static string Summary(Element element)
        {
            var texts = new List<string>();
            var images = new List<string>();
            Collect(element, texts, images);
            var summary = string.Join(" | ", texts.Select(Clean).Where(t => t.Length > 0));
            if (summary.Length == 0)
            {
                summary = Clean(element.GetType().GetProperty("Text")?.GetValue(element) as string ?? string.Join(" | ", images));
                summary = summary.Length > 0 ? summary : Name(element);
            }
            return summary.Length > 80 ? summary.Substring(0, 77) + "..." : summary;
        }

        private static void Collect(Element element, List<string> texts, List<string> images)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is Label label)
            {
                texts.Add(LabelText(label));
            }
            if (element.GetType().GetProperty("Source")?.GetValue(element) is ImageSource image)
            {
                images.Add(Describe(image));
            }
            foreach (var child in element.LogicalChildren)
            {
                Collect(child, texts, images);
            }
        }
    }
}
