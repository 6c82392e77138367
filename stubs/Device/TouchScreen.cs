// The stand-in for the phone's renderer and touch screen: does what a user's touch does on what
// the screen shows - taps buttons, tabs, check boxes, radio buttons and views with a tap gesture,
// types into entries, picks list items, scrolls lists to their end, swipes and taps in the reader's
// web view (as its page script calls the app back), presses back, answers dialogs, comes back to
// the app with a link and switches the network off and on - as the Android renderers and system
// pass those touches to Xamarin.Forms. It runs on the UI thread; each method returns an
// error line, or null when the touch landed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRating.XForms;
using Syncfusion.XForms.TreeView;
using Xam.Plugin.WebView.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TalveVio.Device
{
    internal sealed class TouchScreen
    {
        private readonly ScreenReader reader;
        private readonly OtherApps otherApps;

        public TouchScreen(ScreenReader reader, OtherApps otherApps)
        {
            this.reader = reader;
            this.otherApps = otherApps;
        }

        public string Tap(string name)
        {
            name = Unbracket(name);
            if (name.Length == 0)
            {
                return "! tap needs a name";
            }
            var screen = this.reader.Read();
            var layer = screen.TouchLayer;
            var blocked = Blocked(layer);
            if (blocked != null)
            {
                return blocked;
            }
            var found = screen.Nodes.Where(x => x.Layer == layer && x.Element != null && Matches(x, name)).ToList();
            if (found.Count == 0)
            {
                return $"! nothing named '{name}' to tap" + (layer.Kind == LayerKind.Page ? string.Empty : $" on the {layer.Kind.ToString().ToLowerInvariant()}");
            }
            foreach (var node in found)
            {
                var touch = TouchFor(node, layer);
                if (touch != null)
                {
                    return touch();
                }
            }
            return $"! '{name}' does nothing when tapped";
        }

        public string Type(string arguments)
        {
            var screen = this.reader.Read();
            var layer = screen.TouchLayer;
            var blocked = Blocked(layer);
            if (blocked != null)
            {
                return blocked;
            }
            var inputs = screen.Nodes.Where(x => x.Layer == layer && (x.Element is InputView || x.Element is SfRating)).ToList();
            foreach (var (name, text) in Splits(arguments ?? string.Empty))
            {
                var node = inputs.FirstOrDefault(x => Matches(x, name));
                if (node != null)
                {
                    return node.Element is SfRating rating ? Rate(rating, name, text) : TypeInto((InputView)node.Element, name, text);
                }
            }
            return $"! no entry named '{arguments}' (type NAME TEXT; NAME is its placeholder, x:Name or AutomationId)";
        }

        public string Pick(string argument)
        {
            if (!int.TryParse(argument?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
            {
                return "! pick needs a number";
            }
            var screen = this.reader.Read();
            var layer = screen.TouchLayer;
            var blocked = Blocked(layer);
            if (blocked != null)
            {
                return blocked;
            }
            var entry = screen.Entries.FirstOrDefault(x => x.Number == number);
            if (entry == null)
            {
                return $"! no item {number} on the screen";
            }
            if (entry.Layer != layer)
            {
                return $"! item {number} is behind the {layer.Kind.ToString().ToLowerInvariant()}";
            }
            return TapItem(entry);
        }

        /// <summary>
        /// Scrolls the list on the screen (or the one named) to its end, as a finger does, so that
        /// its load-more runs.
        /// </summary>
        public string Scroll(string name)
        {
            name = Unbracket(name);
            var screen = this.reader.Read();
            var layer = screen.TouchLayer;
            var blocked = Blocked(layer);
            if (blocked != null)
            {
                return blocked;
            }
            var lists = screen.Nodes.Where(x => x.Layer == layer && x.Element is SfListView && (name.Length == 0 || Matches(x, name)))
                .Select(x => (SfListView)x.Element).Distinct().ToList();
            if (lists.Count != 1)
            {
                return lists.Count == 0 ? $"! no list{(name.Length == 0 ? string.Empty : $" named '{name}'")} to scroll" : "! more than one list on the screen: scroll NAME";
            }
            lists[0].SimulateScrollToEnd();
            return null;
        }

        /// <summary>
        /// What the page script in the web view on the screen does on a swipe or a tap: it calls
        /// the app's callback by name, with its data (JSON) if any.
        /// </summary>
        public string Web(string arguments)
        {
            var screen = this.reader.Read();
            var layer = screen.TouchLayer;
            var blocked = Blocked(layer);
            if (blocked != null)
            {
                return blocked;
            }
            var webView = screen.Nodes.Where(x => x.Layer == layer).Select(x => x.Element).OfType<FormsWebView>().FirstOrDefault();
            if (webView == null)
            {
                return "! no web view on the screen";
            }
            arguments = (arguments ?? string.Empty).Trim();
            var space = arguments.IndexOf(' ');
            var callback = space < 0 ? arguments : arguments.Substring(0, space);
            var data = space < 0 ? string.Empty : arguments.Substring(space + 1).Trim();
            return webView.SimulateLocalCallback(callback, data) ? null : $"! the web view has no callback '{callback}'";
        }

        /// <summary>
        /// A link for the app opened while it runs (a checkout's return link in the browser): the
        /// app comes to the front, and its running activity gets the link as a new intent.
        /// </summary>
        public string Link(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                return "! link needs a URI";
            }
            this.otherApps.ReturnWith(new Android.Content.Intent(Android.Content.Intent.ActionView).SetData(Android.Net.Uri.Parse(uri.Trim())));
            return null;
        }

        /// <summary>The phone's network switched off or on, as the app's Connectivity sees it.</summary>
        public string Network(string state)
        {
            switch ((state ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "on":
                    Connectivity.SimulateNetworkAccess(NetworkAccess.Internet);
                    return null;
                case "off":
                    Connectivity.SimulateNetworkAccess(NetworkAccess.None);
                    return null;
                default:
                    return "! network on or network off";
            }
        }

        /// <summary>The back button: closes the app in front, else goes to the activity.</summary>
        public string Back()
        {
            var layer = this.reader.Read().TouchLayer;
            if (this.otherApps.Back())
            {
                return null;
            }
            if (layer != null && (layer.Kind == LayerKind.Alert || layer.Kind == LayerKind.Loading))
            {
                return Blocked(layer);
            }
            ActivityHost.Back();
            return null;
        }

        public string Answer(string button)
        {
            var layer = this.reader.Read().TouchLayer;
            if (layer?.Kind != LayerKind.Alert)
            {
                return "! no dialog is waiting for an answer";
            }
            var dialog = (ShownDialog)layer.Source;
            button = Unbracket(button);
            if (!dialog.Buttons.Any(x => string.Equals(x, button, StringComparison.OrdinalIgnoreCase)))
            {
                return $"! the dialog has no button '{button}'; it has {string.Join(", ", dialog.Buttons)}";
            }
            UserDialogs.Instance.Answer(button);
            return null;
        }

        private static string Blocked(ScreenLayer layer)
        {
            switch (layer?.Kind)
            {
                case null:
                    return "! nothing is on the screen";
                case LayerKind.Alert:
                    return "! an alert is open: answer it (answer BUTTON)";
                case LayerKind.Loading:
                    return "! the app is busy (loading)";
                case LayerKind.OtherApp:
                    return "! another app is in front: back returns to the app";
                default:
                    return null;
            }
        }

        private static string Unbracket(string name)
        {
            name = (name ?? string.Empty).Trim();
            return name.Length > 1 && name[0] == '[' && name[name.Length - 1] == ']' ? name.Substring(1, name.Length - 2).Trim() : name;
        }

        private static bool Matches(ScreenNode node, string name)
        {
            return Same(node.Text, name) || Same(node.Element?.StyleId, name) || Same(node.Element?.AutomationId, name)
                || (node.Text != null && node.Text.StartsWith("icon ", StringComparison.Ordinal) && Same(node.Text.Substring(5), name));
        }

        private static bool Same(string text, string name)
        {
            return !string.IsNullOrEmpty(text) && string.Equals(text.Trim(), name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The ways to read "NAME TEXT": a quoted name, else every split at a space, longest name
        /// first, and last the whole as a name with no text.
        /// </summary>
        private static IEnumerable<(string Name, string Text)> Splits(string arguments)
        {
            arguments = arguments.Trim();
            if (arguments.StartsWith("\"", StringComparison.Ordinal))
            {
                var end = arguments.IndexOf('"', 1);
                if (end > 0)
                {
                    yield return (arguments.Substring(1, end - 1), arguments.Substring(end + 1).TrimStart());
                    yield break;
                }
            }
            for (var i = arguments.Length - 1; i > 0; i--)
            {
                if (arguments[i] == ' ')
                {
                    yield return (arguments.Substring(0, i).Trim(), arguments.Substring(i + 1));
                }
            }
            yield return (arguments, string.Empty);
        }

        private static string Disabled(string name)
        {
            return $"! '{name}' is disabled";
        }

        private static string TypeInto(InputView input, string name, string text)
        {
            if (!input.IsEnabled || input.IsReadOnly)
            {
                return $"! '{name}' is not editable";
            }
            if (!string.IsNullOrEmpty(input.Text))
            {
                input.Text = string.Empty;
            }
            // Typed a character at a time, as a keyboard does; the entry's MaxLength stops it.
            foreach (var rune in text.EnumerateRunes())
            {
                var next = (input.Text ?? string.Empty) + rune.ToString();
                if (input.MaxLength >= 0 && next.Length > input.MaxLength)
                {
                    break;
                }
                input.Text = next;
            }
            return null;
        }

        private static string Rate(SfRating rating, string name, string text)
        {
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || value < 0 || value > rating.ItemCount)
            {
                return $"! rate '{name}' with a number from 0 to {rating.ItemCount}";
            }
            if (!rating.IsEnabled)
            {
                return Disabled(name);
            }
            rating.Value = value;
            return null;
        }

        private static TapGestureRecognizer TapOf(IEnumerable<IGestureRecognizer> recognizers)
        {
            var taps = recognizers.OfType<TapGestureRecognizer>().ToList();
            return taps.FirstOrDefault(x => x.NumberOfTapsRequired <= 1) ?? taps.FirstOrDefault();
        }

        /// <summary>A finger down and up on a button: pressed, released, clicked.</summary>
        private static void Press(Action pressed, Action released, Action clicked)
        {
            pressed();
            released();
            clicked();
        }

        /// <summary>What a tap on the node's element does, or null when it does nothing.</summary>
        private Func<string> TouchFor(ScreenNode node, ScreenLayer layer)
        {
            var element = node.Element;
            var name = node.Text ?? element.StyleId ?? element.AutomationId;
            switch (element)
            {
                case Page page when page.Parent is TabbedPage tabbedPage:
                    return () => Done(() => tabbedPage.CurrentPage = page);
                case Button button:
                    return () => button.IsEnabled ? Done(() => Press(button.SendPressed, button.SendReleased, button.SendClicked)) : Disabled(name);
                case ImageButton imageButton:
                    return () => imageButton.IsEnabled ? Done(() => Press(imageButton.SendPressed, imageButton.SendReleased, imageButton.SendClicked)) : Disabled(name);
                case CheckBox checkBox:
                    return () => checkBox.IsEnabled ? Done(() => checkBox.IsChecked = !checkBox.IsChecked) : Disabled(name);
                case RadioButton radioButton:
                    return () => radioButton.IsEnabled ? Done(() => radioButton.IsChecked = true) : Disabled(name);
                case SearchBar searchBar:
                    // The search key: the keyboard's search button in the bar.
                    return () => Done(((ISearchBarController)searchBar).OnSearchButtonPressed);
            }
            var root = layer.Source as Element;
            for (var current = element; current != null; current = current.Parent)
            {
                if (current is View view && TapOf(view.GestureRecognizers) is TapGestureRecognizer tap)
                {
                    return () => view.IsEnabled ? Done(() => tap.SendTapped(view)) : Disabled(name);
                }
                if (node.Entry != null && (current == node.Entry.View || current == (node.Entry.View as ViewCell)?.View))
                {
                    var entry = node.Entry;
                    return () => TapItem(entry);
                }
                if (current == root)
                {
                    break;
                }
            }
            return null;
        }

        private static string Done(Action action)
        {
            action();
            return null;
        }

        /// <summary>A tap on a list item, as the list's renderer takes it.</summary>
        private string TapItem(ListEntry entry)
        {
            switch (entry.Owner)
            {
                case CollectionView rows when rows.Parent is SfTreeView treeView:
                    treeView.SimulateTap(entry.Item);
                    return null;
                case SfListView listView:
                    listView.SimulateTap(entry.Item);
                    return null;
                case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Single:
                    selectable.SelectedItem = entry.Item;
                    return null;
            }
            var shown = entry.View is ViewCell viewCell ? viewCell.View : entry.View as View;
            var tapped = shown == null ? null : new Element[] { shown }.Concat(shown.Descendants()).OfType<View>()
                .FirstOrDefault(x => x.IsVisible && TapOf(x.GestureRecognizers) != null);
            if (tapped == null)
            {
                return $"! item {entry.Number} does nothing when tapped";
            }
            if (!tapped.IsEnabled)
            {
                return $"! item {entry.Number} is disabled";
            }
            TapOf(tapped.GestureRecognizers).SendTapped(tapped);
            return null;
        }
    }
}
