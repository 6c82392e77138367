// The stand-in for the phone's renderer and touch screen: draws what the app shows as text. It
// goes through the pages on screen in visual-tree order (following control templates), makes the
// views of list items through their templates as list renderers do, marks the views as having a
// platform so Xamarin.Forms lays them out at the phone's size, and puts dialogs, popups, alerts
// and other apps on top. It runs on the UI thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Lottie.Forms;
using Prism.Services.Dialogs;
using Rg.Plugins.Popup.Services;
using Sharpnado.Tabs;
using Syncfusion.SfRating.XForms;
using Xam.Plugin.WebView.Abstractions;
using Xam.Plugin.WebView.Abstractions.Enumerations;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TalveVio.Device
{
    internal sealed class ScreenReader
    {
        private const int WebTextLength = 1500;
        private const int ScriptCallLength = 120;
        private const string Indentation = "   ";

        private readonly ItemViews itemViews = new ItemViews();
        private readonly IconNames icons = new IconNames();
        private readonly OtherApps otherApps;
        private readonly HashSet<Page> laidOut = new HashSet<Page>();

        private List<ScreenNode> nodes;
        private List<ListEntry> entries;
        private List<ScreenLayer> layers;
        private List<View> dialogs;
        private bool enabledNow;

        public ScreenReader(OtherApps otherApps)
        {
            this.otherApps = otherApps;
        }

        public IconNames Icons => this.icons;

        public Screen Read()
        {
            this.otherApps.Update();
            this.nodes = new List<ScreenNode>();
            this.entries = new List<ListEntry>();
            this.layers = new List<ScreenLayer>();
            this.dialogs = new List<View>();
            this.itemViews.Begin();

            var application = Application.Current;
            if (application?.MainPage == null)
            {
                AddLine(null, "(the app shows nothing yet)");
            }
            else
            {
                var pages = PageLifecycle.PagesOnScreen(application);
                var page = pages[pages.Count - 1];
                var pageLayer = AddLayer(LayerKind.Page, page);
                Prepare(pages[0]);
                foreach (var popup in PopupNavigation.Instance.PopupStack)
                {
                    Prepare(popup);
                }
                LayOutAgain();
                ShowBars(pages, pageLayer);
                WalkChildren(page, 0, pageLayer, null);
                foreach (var dialog in this.dialogs)
                {
                    var layer = AddLayer(LayerKind.Dialog, dialog);
                    AddLine(layer, "-- dialog --");
                    Walk(dialog, 0, layer, null);
                }
                foreach (var popup in PopupNavigation.Instance.PopupStack)
                {
                    var layer = AddLayer(LayerKind.Popup, popup);
                    AddLine(layer, string.IsNullOrWhiteSpace(popup.Title) ? "-- popup --" : $"-- popup: {popup.Title} --");
                    WalkChildren(popup, 0, layer, null);
                }
            }
            ShowUserDialogs();
            foreach (var app in this.otherApps.InFront)
            {
                AddLine(AddLayer(LayerKind.OtherApp, app), $"-- in front of the app: {app} (back returns) --");
            }
            this.itemViews.End();
            LayOutAgain();
            return new Screen(Text(), this.nodes, this.entries, this.layers);
        }

        /// <summary>
        /// The script calls the app sent to each web view on the screen, in order, each cut short
        /// to a line.
        /// </summary>
        public IReadOnlyList<string> ScriptCalls()
        {
            var lines = new List<string>();
            foreach (var webView in Read().Nodes.Select(x => x.Element).OfType<FormsWebView>().Distinct())
            {
                var scripts = webView.InjectedScripts;
                lines.Add($"web view script calls ({scripts.Count}):");
                for (var i = 0; i < scripts.Count; i++)
                {
                    var call = Regex.Replace(scripts[i], @"\s+", " ");
                    lines.Add($"{Indentation}{i + 1}. {(call.Length > ScriptCallLength ? call.Substring(0, ScriptCallLength) + " ..." : call)}");
                }
            }
            return lines;
        }

        private static IEnumerable<object> Items(IEnumerable source)
        {
            var items = new List<object>();
            if (source == null)
            {
                return items;
            }
            try
            {
                foreach (var item in source)
                {
                    items.Add(item);
                }
            }
            catch (InvalidOperationException)
            {
                // The collection changed while it was read; the next pass reads it again.
            }
            return items;
        }

        private static bool IsDialogHost(Grid grid)
        {
            return grid.Parent is ContentPage && grid.Children.Count == 3 && grid.Children[1] is BoxView
                && grid.Children[2].BindingContext is IDialogAware;
        }

        /// <summary>
        /// A layout that clips its children (a scroll view always does) and has been laid out with
        /// no height or width shows nothing, as a panel kept closed at height 0.
        /// </summary>
        private static bool IsClippedAway(VisualElement visual)
        {
            return visual is Layout layout && (layout.IsClippedToBounds || layout is ScrollView)
                && ((IVisualElementController)visual).IsPlatformEnabled
                && visual.Width >= 0 && visual.Height >= 0 && (visual.Width == 0 || visual.Height == 0);
        }

        private static string Name(Element element)
        {
            return string.IsNullOrEmpty(element.StyleId) ? (string.IsNullOrEmpty(element.AutomationId) ? null : element.AutomationId) : element.StyleId;
        }

        private static string Transform(string text, TextTransform transform)
        {
            switch (transform)
            {
                case TextTransform.Uppercase:
                    return text?.ToUpperInvariant();
                case TextTransform.Lowercase:
                    return text?.ToLowerInvariant();
                default:
                    return text;
            }
        }

        private static string Unescape(string script)
        {
            // The HTML sits in a string literal of the script: undo its escapes.
            return Regex.Replace(script, @"\\(u[0-9a-fA-F]{4}|.)", match =>
            {
                var escaped = match.Groups[1].Value;
                switch (escaped[0])
                {
                    case 'u':
                        return ((char)int.Parse(escaped.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToString();
                    case 'n':
                    case 'r':
                    case 't':
                        return " ";
                    default:
                        return escaped;
                }
            });
        }

        private static string HtmlText(string html)
        {
            var text = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", " ");
            text = Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
            // A real web view renders the page with its layout and lets the user scroll through
            // all of it. This stub gives only the page's text, with tags, scripts and styles
            // dropped, and cuts it after WebTextLength characters.
            return text.Length > WebTextLength ? text.Substring(0, WebTextLength) + " ..." : text;
        }

        private ScreenLayer AddLayer(LayerKind kind, object source)
        {
            var layer = new ScreenLayer(kind, source);
            this.layers.Add(layer);
            return layer;
        }

        private ScreenNode Add(Element element, ScreenLayer layer, ListEntry entry, int indent)
        {
            var node = new ScreenNode(element, layer, entry, indent);
            this.nodes.Add(node);
            return node;
        }

        private void AddLine(ScreenLayer layer, string line)
        {
            Add(null, layer, null, 0).Line = line;
        }

        /// <summary>
        /// Gives the views a platform, as renderers do when they draw them, and lays the page out
        /// at the phone's size once it is on screen; Xamarin.Forms lays it out again on changes.
        /// </summary>
        private void Prepare(Page page)
        {
            EnableTree(page);
            if (this.laidOut.Add(page))
            {
                var size = Xamarin.Forms.Device.Info.ScaledScreenSize;
                page.Layout(new Rectangle(0, 0, size.Width, size.Height));
            }
        }

        /// <summary>Lays the pages out again when views got a platform since the last layout.</summary>
        private void LayOutAgain()
        {
            if (!this.enabledNow)
            {
                return;
            }
            this.enabledNow = false;
            foreach (var page in this.laidOut)
            {
                ForceLayout(page);
            }
        }

        /// <summary>
        /// Top down, since a page or layout whose size stays the same does not lay out its
        /// children again by itself until its queued layout pass runs.
        /// </summary>
        private static void ForceLayout(Element element)
        {
            switch (element)
            {
                case Page page:
                    page.ForceLayout();
                    break;
                case Layout layout:
                    layout.ForceLayout();
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                ForceLayout(child);
            }
        }

        private void EnableTree(Element element)
        {
            Enable(element);
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                EnableTree(child);
            }
        }

        private void Enable(Element element)
        {
            if (element is VisualElement visual)
            {
                IVisualElementController controller = visual;
                if (!controller.IsPlatformEnabled)
                {
                    controller.IsPlatformEnabled = true;
                    this.enabledNow = true;
                }
            }
        }

        private void ShowBars(IReadOnlyList<Page> pages, ScreenLayer layer)
        {
            var page = pages[pages.Count - 1];
            AddLine(layer, $"== {(string.IsNullOrWhiteSpace(page.Title) ? "(" + page.GetType().Name + ")" : this.icons.Show(page.Title))} ==");

            foreach (var tabbedPage in pages.OfType<TabbedPage>())
            {
                var titles = new List<string>();
                foreach (var child in tabbedPage.Children)
                {
                    var title = this.icons.Show(child.Title) ?? ImageName(child.IconImageSource) ?? child.GetType().Name;
                    Add(child, layer, null, 0).Text = title;
                    titles.Add(child == tabbedPage.CurrentPage ? $"*{title}*" : title);
                }
                AddLine(layer, "tabs: " + string.Join(" | ", titles));
            }
        }

        private void WalkChildren(Element element, int indent, ScreenLayer layer, ListEntry entry)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, indent, layer, entry);
            }
        }

        private void Walk(Element element, int indent, ScreenLayer layer, ListEntry entry)
        {
            if (element is VisualElement visual && (!visual.IsVisible || IsClippedAway(visual)))
            {
                return;
            }
            if (element is Page)
            {
                WalkChildren(element, indent, layer, entry);
                return;
            }
            Enable(element);
            var node = Add(element, layer, entry, indent);
            var name = Name(element);
            switch (element)
            {
                case Grid grid when IsDialogHost(grid):
                    Walk(grid.Children[0], indent, layer, entry);
                    this.dialogs.Add(grid.Children[2]);
                    return;
                case Label label:
                    ShowLabel(node, label);
                    return;
                case Button button:
                    node.Text = this.icons.Show(Transform(button.Text, button.TextTransform)) ?? ImageName(button.ImageSource) ?? name;
                    node.Line = $"[{node.Text}]" + (button.IsEnabled ? string.Empty : " (disabled)");
                    return;
                case ImageButton imageButton:
                    node.Text = ImageName(imageButton.Source) ?? name;
                    node.Line = $"[image: {node.Text}]" + (imageButton.IsEnabled ? string.Empty : " (disabled)");
                    return;
                case RadioButton radioButton:
                    node.Text = this.icons.Show(radioButton.Content as string ?? TextIn(radioButton.Content as View) ?? radioButton.Value?.ToString()) ?? name;
                    node.Line = (radioButton.IsChecked ? "(*) " : "( ) ") + node.Text;
                    return;
                case Entry entryView:
                    node.Text = entryView.Placeholder ?? name ?? "entry";
                    node.Line = $"{node.Text}: {(entryView.IsPassword ? new string('*', entryView.Text?.Length ?? 0) : entryView.Text)}";
                    return;
                case Editor editor:
                    node.Text = editor.Placeholder ?? name ?? "editor";
                    node.Line = $"{node.Text}: {editor.Text}";
                    return;
                case SearchBar searchBar:
                    node.Text = searchBar.Placeholder ?? name ?? "search";
                    node.Line = $"{node.Text}: {searchBar.Text}";
                    return;
                case CheckBox checkBox:
                    node.Text = name ?? "checkbox";
                    node.Line = $"{node.Text}: {(checkBox.IsChecked ? "on" : "off")}";
                    return;
                case Image image:
                    // Named by its source, so an image that takes taps is tapped by its icon.
                    node.Text = ImageName(image.Source);
                    node.Line = node.Text == null ? null : "image: " + node.Text;
                    return;
                case ProgressBar progressBar:
                    node.Line = string.Format(CultureInfo.InvariantCulture, "progress: {0:0}%", progressBar.Progress * 100);
                    return;
                case ActivityIndicator indicator:
                    node.Line = indicator.IsRunning ? "(busy)" : null;
                    return;
                case AnimationView animation:
                    node.Line = animation.Animation == null ? null : "animation: " + animation.Animation;
                    return;
                case SfRating rating:
                    node.Text = name ?? "rating";
                    node.Line = string.Format(CultureInfo.InvariantCulture, "{0}: {1:0.#} of {2}", node.Text, rating.Value, rating.ItemCount);
                    return;
                case FormsWebView webView:
                    node.Line = "web: " + WebText(webView);
                    return;
                case TabHostView tabHost:
                    ShowTabHost(tabHost, indent, layer, entry);
                    return;
                case ItemsView itemsView:
                    ShowItems(itemsView, indent, layer, entry);
                    return;
                case Layout layout when BindableLayout.GetItemsSource(layout) != null:
                    ShowBindableItems(layout, indent, layer, entry);
                    return;
            }
            WalkChildren(element, indent, layer, entry);
        }

        private void ShowLabel(ScreenNode node, Label label)
        {
            var spans = label.FormattedText?.Spans;
            var text = spans != null ? string.Concat(spans.Select(x => Transform(x.Text, x.TextTransform))) : label.Text;
            node.Text = this.icons.Show(Transform(text, label.TextTransform));
            node.Line = node.Text;
        }

        private string TextIn(View view)
        {
            if (view == null)
            {
                return null;
            }
            var texts = new Element[] { view }.Concat(view.Descendants()).OfType<Label>().Where(x => x.IsVisible).Select(x => this.icons.Show(x.Text)).Where(x => x != null);
            var joined = string.Join(" ", texts);
            return joined.Length > 0 ? joined : null;
        }

        private string ImageName(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return null;
                case FileImageSource file:
                    return string.IsNullOrEmpty(file.File) ? null : file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return string.IsNullOrEmpty(font.Glyph) ? null : "icon " + this.icons.Name(font.Glyph.Trim());
                default:
                    return source.GetType().Name;
            }
        }

        private string WebText(FormsWebView webView)
        {
            var scripts = webView.InjectedScripts;
            for (var i = scripts.Count - 1; i >= 0; i--)
            {
                // The content is a string literal in the script (e.g. loadHtml("<p>...</p>", ...)).
                var literals = Regex.Matches(scripts[i], @"""((?:[^""\\]|\\.)*)""|'((?:[^'\\]|\\.)*)'")
                    .Select(x => Unescape(x.Groups[1].Success ? x.Groups[1].Value : x.Groups[2].Value))
                    .Where(x => Regex.IsMatch(x, @"<[A-Za-z!/]"))
                    .ToList();
                if (literals.Count > 0)
                {
                    return HtmlText(string.Join(" ", literals));
                }
            }
            if (webView.ContentType == WebViewContentType.StringData && webView.Source != null)
            {
                return HtmlText(webView.Source);
            }
            return webView.Source;
        }

        private void ShowTabHost(TabHostView tabHost, int indent, ScreenLayer layer, ListEntry entry)
        {
            var titles = new List<string>();
            foreach (var tab in tabHost.Tabs.Where(x => x.IsVisible))
            {
                Enable(tab);
                var title = this.icons.Show((tab as UnderlinedTabItem)?.Label) ?? TextIn(tab) ?? Name(tab) ?? "tab";
                Add(tab, layer, entry, indent).Text = title;
                titles.Add(tab.IsSelected ? $"*{title}*" : title);
            }
            Add(tabHost, layer, entry, indent).Line = "tabs: " + string.Join(" | ", titles);
        }

        private void ShowItems(ItemsView itemsView, int indent, ScreenLayer layer, ListEntry entry)
        {
            var structured = itemsView as StructuredItemsView;
            if (structured != null)
            {
                ShowExtra(itemsView, "header", structured.Header, structured.HeaderTemplate, indent, layer, entry);
            }
            var shown = false;
            // Every item of the source gets a view and a numbered entry here, however long the
            // list. On Android, the CollectionView renderer builds views only for the rows that
            // scroll into sight, so a list much longer than the screen is read out in full only in
            // this stub.
            foreach (var item in Items(itemsView.ItemsSource))
            {
                ShowItem(itemsView, item, itemsView.ItemTemplate, indent, layer);
                shown = true;
            }
            if (!shown)
            {
                ShowExtra(itemsView, "empty", itemsView.EmptyView, itemsView.EmptyViewTemplate, indent, layer, entry);
            }
            if (structured != null)
            {
                ShowExtra(itemsView, "footer", structured.Footer, structured.FooterTemplate, indent, layer, entry);
            }
        }

        /// <summary>A header, footer or empty view: a view, an object through a template, or text.</summary>
        private void ShowExtra(ItemsView itemsView, string role, object value, DataTemplate template, int indent, ScreenLayer layer, ListEntry entry)
        {
            if (value is View view)
            {
                if (view.Parent == null)
                {
                    itemsView.AddLogicalChild(view);
                }
                Walk(view, indent, layer, entry);
                return;
            }
            if (value == null)
            {
                return;
            }
            var made = this.itemViews.Get(itemsView, (role, value), value, template, itemsView.ItemTemplate);
            if (made != null)
            {
                Walk(made is ViewCell cell ? cell.View : made, indent, layer, entry);
            }
            else if (!(value is IEnumerable) || value is string)
            {
                Add(itemsView, layer, entry, indent).Line = this.icons.Show(value.ToString());
            }
        }

        private void ShowItem(Element owner, object item, DataTemplate template, int indent, ScreenLayer layer)
        {
            var view = this.itemViews.Get(owner, item, item, template, template);
            var listEntry = new ListEntry(this.entries.Count + 1, owner, item, view, layer);
            this.entries.Add(listEntry);
            var first = this.nodes.Count;
            if (view == null)
            {
                var node = Add(owner, layer, listEntry, indent + 1);
                node.Text = this.icons.Show(item?.ToString());
                node.Line = node.Text;
            }
            else
            {
                var shown = view is ViewCell cell ? cell.View : view;
                LayOutItem(owner as View, shown as View);
                Walk(shown, indent + 1, layer, listEntry);
            }
            Number(first, listEntry, indent);
        }

        private void Number(int first, ListEntry listEntry, int indent)
        {
            var line = this.nodes.Skip(first).FirstOrDefault(x => x.Line != null);
            if (line == null)
            {
                line = Add(listEntry.View ?? listEntry.Owner, listEntry.Layer, listEntry, indent);
                line.Line = "(nothing shown)";
            }
            line.Prefix = $"{listEntry.Number}. ";
            line.Indent = indent;
        }

        /// <summary>Lays an item's view out across the list, as a list renderer sizes its rows.</summary>
        private void LayOutItem(View list, View item)
        {
            if (item == null)
            {
                return;
            }
            EnableTree(item);
            var width = list != null && list.Width > 0 ? list.Width : Xamarin.Forms.Device.Info.ScaledScreenSize.Width;
            var height = item.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
            if (item.Bounds.Width != width || item.Bounds.Height != height)
            {
                item.Layout(new Rectangle(0, 0, width, Math.Max(0, height)));
            }
        }

        private void ShowBindableItems(Layout layout, int indent, ScreenLayer layer, ListEntry entry)
        {
            if (!Items(BindableLayout.GetItemsSource(layout)).Any())
            {
                WalkChildren(layout, indent, layer, entry);
                return;
            }
            foreach (var child in ((IElementController)layout).LogicalChildren.ToList())
            {
                if (child is VisualElement visual && !visual.IsVisible)
                {
                    continue;
                }
                var listEntry = new ListEntry(this.entries.Count + 1, layout, child.BindingContext, child, layer);
                this.entries.Add(listEntry);
                var first = this.nodes.Count;
                Walk(child, indent + 1, layer, listEntry);
                Number(first, listEntry, indent);
            }
        }

        private void ShowUserDialogs()
        {
            foreach (var dialog in UserDialogs.Instance.Shown)
            {
                switch (dialog.Kind)
                {
                    case DialogKind.Alert:
                        var layer = AddLayer(LayerKind.Alert, dialog);
                        AddLine(layer, "-- alert (answer BUTTON) --");
                        if (!string.IsNullOrWhiteSpace(dialog.Title))
                        {
                            AddLine(layer, this.icons.Show(dialog.Title));
                        }
                        if (!string.IsNullOrWhiteSpace(dialog.Message))
                        {
                            AddLine(layer, this.icons.Show(dialog.Message));
                        }
                        AddLine(layer, string.Join(" ", dialog.Buttons.Select(x => $"[{x}]")));
                        break;
                    case DialogKind.Loading:
                        AddLine(AddLayer(LayerKind.Loading, dialog), $"-- loading: {dialog.Title} --");
                        break;
                    case DialogKind.Toast:
                        AddLine(AddLayer(LayerKind.Toast, dialog), $"-- toast: {this.icons.Show(dialog.Message)} --");
                        break;
                }
            }
        }

        private string Text()
        {
            var text = new StringBuilder();
            foreach (var node in this.nodes.Where(x => x.Line != null))
            {
                for (var i = 0; i < node.Indent; i++)
                {
                    text.Append(Indentation);
                }
                text.Append((node.Prefix + node.Line).TrimEnd()).Append('\n');
            }
            return text.ToString();
        }
    }
}
