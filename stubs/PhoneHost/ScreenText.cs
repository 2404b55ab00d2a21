// Part of the phone stand-in: what a renderer would draw, as lines of text. It walks the shown page's
// visual tree, builds list rows from their templates (as the phone's list renderers do) and knows what
// a tap on each line means.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed class ScreenText
    {
        /// <summary>
        /// Each CollectionView item keeps its row view across redraws until the item leaves
        /// ItemsSource, and every item gets one. Android's renderer instead makes views only for
        /// rows on screen and recycles them.
        /// </summary>
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _rowViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        readonly Dictionary<Element, Action> _rowTaps = new Dictionary<Element, Action>();
        List<ScreenLine> _lines;

        public List<ScreenLine> Build(IReadOnlyList<Page> chain)
        {
            _lines = new List<ScreenLine>();
            _rowTaps.Clear();
            if (chain.Count == 0)
                return _lines;
            var page = chain[chain.Count - 1];
            foreach (var p in chain)
            {
                if (Shell.GetTitleView(p) is View shellTitle)
                    Walk(shellTitle, 0);
                if (NavigationPage.GetTitleView(p) is View navTitle)
                    Walk(navTitle, 0);
                foreach (var item in p.ToolbarItems)
                    Add(item, "ToolbarItem", item.Text, 0).Tap = ((IMenuItemController)item).Activate;
            }
            Walk(page, 0);
            foreach (var p in chain)
            {
                if (p is TabbedPage tabbed)
                    foreach (var child in tabbed.Children)
                        Add(null, "Tab", child.Title, 0, child == tabbed.CurrentPage ? "*" : null).Tap = () => tabbed.CurrentPage = child;
                if (p is Shell shell)
                    AddShell(shell, page);
            }
            for (int i = 0; i < _lines.Count; i++)
                _lines[i].Number = i + 1;
            return _lines;
        }

        void AddShell(Shell shell, Page page)
        {
            var item = shell.CurrentItem;
            if (item != null && item.Items.Count > 1)
                foreach (var section in item.Items.Where(s => s.IsVisible))
                    Add(null, "Tab", section.Title, 0, section == item.CurrentItem ? "*" : null).Tap = () => item.CurrentItem = section;
            var current = item?.CurrentItem;
            if (current != null && current.Items.Count > 1)
                foreach (var content in current.Items)
                    Add(null, "TopTab", content.Title, 0, content == current.CurrentItem ? "*" : null).Tap = () => current.CurrentItem = content;
            var behavior = page.IsSet(Shell.FlyoutBehaviorProperty) ? Shell.GetFlyoutBehavior(page) : shell.FlyoutBehavior;
            if (behavior == FlyoutBehavior.Disabled)
                return;
            var controller = (IShellController)shell;
            foreach (var element in controller.GenerateFlyoutGrouping().SelectMany(g => g))
                Add(null, "FlyoutItem", (element as BaseShellItem)?.Title ?? (element as MenuItem)?.Text, 0).Tap =
                    () => Watch(controller.OnFlyoutItemSelectedAsync(element));
        }

        /// <summary>A tap's task that fails is thrown on the UI thread, as the phone's own handler would.</summary>
        static async void Watch(System.Threading.Tasks.Task task) => await task;

        ScreenLine Add(Element element, string kind, string text, int depth, string value = null)
        {
            var line = new ScreenLine { Element = element, Kind = kind, Text = text, Value = value, Depth = depth };
            if (element != null)
            {
                line.Name = element.StyleId;
                line.AutomationId = element.AutomationId;
                line.Disabled = element is VisualElement v && !v.IsEnabled;
            }
            _lines.Add(line);
            return line;
        }

        void Walk(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case ListView list:
                    Describe(list, depth);
                    WalkListView(list, depth);
                    return;
                case ItemsView items:
                    Describe(items, depth);
                    WalkItemsView(items, depth);
                    return;
            }
            if (element is View view && Shows(view))
                Describe(view, depth);
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>().ToList())
                Walk(child, depth);
        }

        static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>
        /// Images, BoxViews and layouts with no StyleId, AutomationId or tap get no line, though a
        /// phone draws them.
        /// </summary>
        static bool Shows(View view)
        {
            if (!string.IsNullOrEmpty(view.StyleId) || !string.IsNullOrEmpty(view.AutomationId) || HasTap(view))
                return true;
            switch (view)
            {
                case Label label: return !string.IsNullOrEmpty(label.Text) || label.FormattedText != null;
                case ActivityIndicator busy: return busy.IsRunning;
                case Image _:
                case BoxView _:
                case Layout _: return false;
                default: return true;
            }
        }

        void Describe(View view, int depth)
        {
            string text = null, value = null;
            switch (view)
            {
                case Label l: text = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text; break;
                case Button b: text = b.Text; break;
                case ImageButton ib: text = Source(ib.Source); break;
                case Image im: text = Source(im.Source); break;
                case Entry e: text = e.Placeholder; value = ScreenLine.Quote(e.IsPassword ? new string('*', e.Text?.Length ?? 0) : e.Text); break;
                case Editor ed: text = ed.Placeholder; value = ScreenLine.Quote(ed.Text); break;
                case Picker p:
                    text = p.Title;
                    // Only the first 12 options are listed, whereas a phone's picker dialog shows
                    // all of them.
                    var options = string.Join("|", p.Items.Take(12)) + (p.Items.Count > 12 ? "|..." : "");
                    value = (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? ScreenLine.Quote(p.Items[p.SelectedIndex]) : "none") + " of [" + options + "]";
                    break;
                case DatePicker d: value = d.Date.ToString("yyyy-MM-dd"); break;
                case TimePicker t: value = t.Time.ToString(@"hh\:mm"); break;
                case Switch s: value = s.IsToggled ? "on" : "off"; break;
                case CheckBox c: value = c.IsChecked ? "[x]" : "[ ]"; break;
                case RadioButton r: text = r.Content?.ToString(); value = r.IsChecked ? "(o)" : "( )"; break;
                case Slider sl: value = sl.Value.ToString(); break;
                case WebView w: text = (w.Source as UrlWebViewSource)?.Url ?? (w.Source as HtmlWebViewSource)?.Html; break;
                case ListView lv: value = $"{((ITemplatedItemsView<Cell>)lv).TemplatedItems.Count} rows"; break;
                case ItemsView iv: value = $"{Items(iv).Count} items"; break;
                default: text = view.GetType().GetProperty("Text")?.GetValue(view) as string; break;
            }
            Add(view, view.GetType().Name, text, depth, value);
        }

        static string Source(ImageSource source) =>
            (source as FileImageSource)?.File ?? (source as UriImageSource)?.Uri?.ToString() ?? (source as FontImageSource)?.Glyph ?? source?.GetType().Name;

        void WalkListView(ListView list, int depth)
        {
            if (list.HeaderElement is VisualElement header)
                Walk(header, depth + 1);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                int index = i;
                var cell = cells[i];
                // A disabled cell gets no tap, so a tap on its line or on its view's root does
                // nothing.
                Action tap = cell.IsEnabled ? () => list.NotifyRowTapped(index, cell) : (Action)null;
                var line = Add(cell, "Row", (cell as TextCell)?.Text ?? Summary((cell as ViewCell)?.View), depth + 1, (cell as TextCell)?.Detail);
                line.Tap = tap;
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    if (tap != null)
                        _rowTaps[viewCell] = tap;
                    Walk(viewCell.View, depth + 2);
                }
            }
            if (list.FooterElement is VisualElement footer)
                Walk(footer, depth + 1);
        }

        static string Summary(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                    return;
                if (e is Label l && !string.IsNullOrEmpty(l.Text))
                    texts.Add(l.Text);
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Collect(child);
            }
            if (element != null)
                Collect(element);
            return string.Join(" | ", texts.Take(4));
        }

        static List<object> Items(ItemsView view) => view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        void WalkItemsView(ItemsView view, int depth)
        {
            var rowViews = _rowViews.GetOrCreateValue(view);
            var shown = new HashSet<View>();
            int row = 0;
            foreach (var item in Items(view).Where(i => i != null))
            {
                Action tap = () => Select(view, item);
                if (view.ItemTemplate == null)
                {
                    Add(null, "Row", item.ToString(), depth + 1, row++.ToString()).Tap = tap;
                    continue;
                }
                if (!rowViews.TryGetValue(item, out var rowView))
                {
                    rowView = (View)view.ItemTemplate.SelectDataTemplate(item, view).CreateContent();
                    view.AddLogicalChild(rowView);
                    rowView.BindingContext = item;
                    rowViews[item] = rowView;
                }
                shown.Add(rowView);
                // A row's value is its position in the list, with " *" added when it is selected.
                // For example, "2 *" is the third item, selected.
                var selected = view is SelectableItemsView s && (Equals(s.SelectedItem, item) || s.SelectedItems?.Contains(item) == true);
                Add(rowView, "Row", Summary(rowView), depth + 1, row++ + (selected ? " *" : "")).Tap = tap;
                _rowTaps[rowView] = tap;
                Walk(rowView, depth + 2);
            }
            foreach (var stale in rowViews.Where(r => !shown.Contains(r.Value)).ToList())
            {
                rowViews.Remove(stale.Key);
                view.RemoveLogicalChild(stale.Value);
            }
        }

        /// <summary>Selects a row of a CollectionView as the phone's renderer does on a tap.</summary>
        public static void Select(ItemsView view, object item)
        {
            switch (view)
            {
                case SelectableItemsView s when s.SelectionMode == SelectionMode.Single:
                    s.SelectedItem = item;
                    break;
                case SelectableItemsView s when s.SelectionMode == SelectionMode.Multiple:
                    var selected = s.SelectedItems.ToList();
                    if (!selected.Remove(item))
                        selected.Add(item);
                    s.UpdateSelectedItems(selected);
                    break;
            }
        }

        /// <summary>The tap of the list row whose root this element is, if it is one.</summary>
        public Action RowTap(Element element) => _rowTaps.TryGetValue(element, out var tap) ? tap : null;
    }
}
