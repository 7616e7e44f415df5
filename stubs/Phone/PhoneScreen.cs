// The phone example: the page now shown as text, and the user's taps and typing on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using AndroidDevice;
using Xamarin.Forms;

namespace Stubs.Phone
{
    /// <summary>
    /// Reads the page now shown as lines of text: labels, entries with their text, buttons and
    /// tappable texts as [text], list rows, a WebView as its address and title with its links,
    /// and an open dialog with its choices. Tap, Type and Answer act on what it shows.
    /// </summary>
    public sealed class PhoneScreen
    {
        private readonly Dictionary<object, View> _carouselItems = new Dictionary<object, View>();
        private Cell _held;

        private sealed class Item
        {
            public string Text;
            public Action Tap;
            public Entry Entry;
            public Editor Editor;
            public bool Hidden;
            public Cell Row;
        }

        /// <summary>The page now shown, one line per view.</summary>
        public string Text => Handset.Run(Shown);

        /// <summary>Waits until the page has not changed for a second (at most timeout, default 20 s).</summary>
        public string Settle(TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(20));
            var text = Text;
            var stableSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end && DateTime.UtcNow - stableSince < TimeSpan.FromSeconds(1))
            {
                Thread.Sleep(50);
                var now = Text;
                if (now != text)
                {
                    text = now;
                    stableSince = DateTime.UtcNow;
                }
            }
            return text;
        }

        /// <summary>Waits until the page shows the text; false when it does not within the time.</summary>
        public bool WaitFor(string text, TimeSpan? timeout = null) =>
            Handset.WaitUntil(() => Shown().Contains(text), timeout ?? TimeSpan.FromSeconds(30));

        private string Shown() => string.Join("\n", Items().Where(i => !i.Hidden).Select(i => i.Text));

        /// <summary>
        /// Taps the first tappable text equal to the given text, else the first that contains it.
        /// </summary>
        public void Tap(string text)
        {
            // As a user would, waits for something to tap to show the text: a page may still be on its way.
            Handset.WaitUntil(() => Match(Items().Where(i => i.Tap != null), text) != null, TimeSpan.FromSeconds(20));
            Handset.Run(() =>
            {
                var item = Find(Items().Where(i => i.Tap != null).ToList(), text, "Nothing to tap shows");
                _held = null;
                item.Tap();
            });
            Settle();
        }

        /// <summary>
        /// Long-presses the list row showing the text (exact, else the first containing it): as on
        /// Android, the row's context actions show under the page's title until a tap.
        /// </summary>
        public void Hold(string text)
        {
            Handset.Run(() =>
            {
                _held = Find(Items().Where(i => i.Row != null).ToList(), text, "No list row shows").Row;
            });
            Settle();
        }

        /// <summary>
        /// Types into the entry or editor whose placeholder (or text) is the given field; with
        /// submit, presses the keyboard's return key afterwards.
        /// </summary>
        public void Type(string field, string text, bool submit = false)
        {
            Handset.Run(() =>
            {
                var item = Items().FirstOrDefault(i => (i.Entry?.Placeholder ?? i.Editor?.Placeholder) == field || (i.Entry?.Text ?? i.Editor?.Text) == field)
                    ?? throw new InvalidOperationException("No entry shows \"" + field + "\"");
                if (item.Entry != null)
                {
                    item.Entry.Text = text;
                    if (submit)
                    {
                        item.Entry.SendCompleted();
                    }
                }
                else
                {
                    item.Editor.Text = text;
                }
            });
            Settle();
        }

        /// <summary>Answers the open dialog with one of its choices.</summary>
        public void Answer(string choice)
        {
            Handset.Answer(choice);
            Settle();
        }

        /// <summary>
        /// Swipes the carousel on the page "left" (to the next item) or "right" (to the previous
        /// one): as the renderer does, it sets Position and CurrentItem.
        /// </summary>
        public void Swipe(string direction)
        {
            Handset.Run(() =>
            {
                var carousel = Handset.VisiblePage?.Descendants().OfType<CarouselView>().FirstOrDefault()
                    ?? throw new InvalidOperationException("Nothing to swipe on this page");
                var list = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                var index = carousel.CurrentItem == null ? carousel.Position : list.IndexOf(carousel.CurrentItem);
                index = Math.Clamp(index + (direction == "right" ? -1 : 1), 0, list.Count - 1);
                ((IElementController)carousel).SetValueFromRenderer(CarouselView.PositionProperty, index);
                ((IElementController)carousel).SetValueFromRenderer(CarouselView.CurrentItemProperty, list[index]);
            });
            Settle();
        }

        /// <summary>
        /// Pulls down the list on the page: as the renderer does where pull to refresh is on, the
        /// list starts refreshing.
        /// </summary>
        public void Pull()
        {
            Handset.Run(() =>
            {
                var list = Handset.VisiblePage?.Descendants().OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled && ((IListViewController)l).RefreshAllowed)
                    ?? throw new InvalidOperationException("Nothing to pull down on this page");
                ((IListViewController)list).SendRefreshing();
            });
            Settle();
        }

        public void Back()
        {
            Handset.Back();
            Settle();
        }

        /// <summary>The item whose text equals the given text, else the first that contains it; Find throws where none does.</summary>
        private static Item Find(List<Item> items, string text, string none) =>
            Match(items, text) ?? throw new InvalidOperationException(none + " \"" + text + "\"");

        private static Item Match(IEnumerable<Item> items, string text) =>
            items.FirstOrDefault(i => Strip(i.Text) == text)
            ?? items.FirstOrDefault(i => Strip(i.Text).Contains(text, StringComparison.OrdinalIgnoreCase));

        private static string Strip(string text) => text.Trim().TrimStart('-', ' ').Trim('[', ']');

        private List<Item> Items()
        {
            var items = new List<Item>();
            var page = Handset.VisiblePage;
            if (page != null)
            {
                items.Add(new Item { Text = string.IsNullOrEmpty(page.Title) ? "==" : "== " + page.Title + " ==" });
                foreach (var toolbarItem in page.ToolbarItems)
                {
                    var menuItem = toolbarItem;
                    // An item with only an icon shows its icon's file name.
                    var title = string.IsNullOrEmpty(menuItem.Text) && menuItem.IconImageSource is FileImageSource icon ? icon.File : menuItem.Text;
                    items.Add(new Item { Text = "[" + title + "]", Tap = () => ((IMenuItemController)menuItem).Activate() });
                }
                if (page is ContentPage contentPage)
                {
                    Walk(contentPage.Content, null, "", items);
                }
                if (items.Any(i => i.Row != null && i.Row == _held))
                {
                    items.InsertRange(1, _held.ContextActions.Select(m => new Item { Text = "[" + m.Text + "]", Tap = () => ((IMenuItemController)m).Activate() }));
                }
            }
            foreach (var dialog in Handset.Dialogs)
            {
                items.Add(new Item { Text = "!! " + dialog.Kind + ": " + dialog.Title + (string.IsNullOrEmpty(dialog.Message) ? "" : " / " + dialog.Message) });
                foreach (var choice in dialog.Choices)
                {
                    var answer = choice;
                    items.Add(new Item { Text = "   [" + choice + "]", Tap = () => Handset.Answer(answer) });
                }
            }
            return items;
        }

        private static Action Tapper(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            return taps.Count == 0 ? null : () => taps.ForEach(t => t.SendTapped(view));
        }

        private void Walk(View view, Action tap, string indent, List<Item> items)
        {
            if (view == null || !view.IsVisible)
            {
                return;
            }
            tap = Tapper(view) ?? tap;
            switch (view)
            {
                case Label label:
                    AddLabel(label, tap, indent, items);
                    break;
                case Button button:
                    items.Add(new Item { Text = indent + "[" + button.Text + "]", Tap = button.SendClicked });
                    break;
                case Entry entry:
                    items.Add(new Item { Text = indent + "<" + entry.Placeholder + ": " + entry.Text + ">", Entry = entry });
                    break;
                case Editor editor:
                    items.Add(new Item { Text = indent + "<" + editor.Placeholder + ": " + editor.Text + ">", Editor = editor });
                    break;
                case Image image when Tapper(image) != null && image.Source is FileImageSource file:
                    // A tappable image shows its file name, and its turn when it is turned (an arrow).
                    items.Add(new Item { Text = indent + "[" + file.File + (image.Rotation == 0 ? "" : " turned " + image.Rotation + "°") + "]", Tap = tap });
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        items.Add(new Item { Text = indent + "(busy)" });
                    }
                    break;
                case WebView webView:
                    var browser = Handset.Browser(webView);
                    items.Add(new Item { Text = indent + "(web) " + browser });
                    foreach (var link in browser.Links)
                    {
                        var text = link.Text;
                        items.Add(new Item { Text = indent + "  [" + text + "]", Tap = () => browser.Tap(text) });
                    }
                    break;
                case ListView list:
                    WalkList(list, indent, items);
                    break;
                case CarouselView carousel:
                    var current = carousel.CurrentItem ?? carousel.ItemsSource?.Cast<object>().ElementAtOrDefault(carousel.Position);
                    if (current != null)
                    {
                        if (!_carouselItems.TryGetValue(current, out var shown))
                        {
                            var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(current, carousel) : carousel.ItemTemplate;
                            shown = (View)template.CreateContent();
                            shown.BindingContext = current;
                            _carouselItems[current] = shown;
                        }
                        Walk(shown, tap, indent, items);
                    }
                    break;
                case ScrollView scroll:
                    Walk(scroll.Content, tap, indent, items);
                    break;
                case ContentView content:
                    Walk(content.Content, tap, indent, items);
                    break;
                case Layout<View> layout:
                    foreach (var child in layout.Children.ToList())
                    {
                        Walk(child, tap, indent, items);
                    }
                    break;
            }
        }

        private static void AddLabel(Label label, Action tap, string indent, List<Item> items)
        {
            // Text in a transparent colour only keeps a place; it is not seen.
            if (label.TextColor == Color.Transparent)
            {
                return;
            }
            if (label.FormattedText != null)
            {
                var text = new StringBuilder();
                foreach (var span in label.FormattedText.Spans)
                {
                    var spanTaps = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (spanTaps.Count > 0)
                    {
                        items.Add(new Item { Text = span.Text, Tap = () => spanTaps.ForEach(t => t.SendTapped(label)), Hidden = true });
                        text.Append("[" + span.Text + "]");
                    }
                    else
                    {
                        text.Append(span.Text);
                    }
                }
                if (text.Length > 0)
                {
                    items.Add(new Item { Text = indent + (tap == null ? text.ToString() : "[" + text + "]"), Tap = tap });
                }
                return;
            }
            if (!string.IsNullOrEmpty(label.Text))
            {
                items.Add(new Item { Text = indent + (tap == null ? label.Text : "[" + label.Text + "]"), Tap = tap });
            }
        }

        private void WalkList(ListView list, string indent, List<Item> items)
        {
            if (list.Header is View header)
            {
                Walk(header, null, indent, items);
            }
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                Action rowTap = () => list.NotifyRowTapped(index, cell);
                var start = items.Count;
                switch (cell)
                {
                    case ViewCell viewCell:
                        Walk(viewCell.View, rowTap, indent + "- ", items);
                        break;
                    case TextCell textCell:
                        items.Add(new Item { Text = indent + "- [" + textCell.Text + "]" + (string.IsNullOrEmpty(textCell.Detail) ? "" : " " + textCell.Detail), Tap = rowTap });
                        break;
                }
                items.Skip(start).ToList().ForEach(item => item.Row = cell);
            }
            if (list.Footer is View footer)
            {
                Walk(footer, null, indent, items);
            }
        }
    }
}
