// Stand-in for Xamarin.CommunityToolkit (not served here): tabs laid out as a plain strip of buttons
// (one for each visible TabViewItem) above or below the selected item's content.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Unlike the toolkit's TabView, which draws its strip from templates over a swipeable
    /// carousel, this one rebuilds a row of plain buttons on every change to TabItems and puts only
    /// the selected item's Content into _Host, so one tab's content is in the tree at a time.
    /// </summary>
    [ContentProperty(nameof(TabItems))]
    public class TabView : ContentView
    {
        public static readonly BindableProperty TabStripPlacementProperty =
            BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top,
                propertyChanged: (b, o, n) => ((TabView)b).PlaceStrip());

        public static readonly BindableProperty TabStripHeightProperty =
            BindableProperty.Create(nameof(TabStripHeight), typeof(double), typeof(TabView), -1d,
                propertyChanged: (b, o, n) => ((TabView)b)._Strip.HeightRequest = (double)n);

        public static readonly BindableProperty TabIndicatorColorProperty =
            BindableProperty.Create(nameof(TabIndicatorColor), typeof(Color), typeof(TabView), Color.Default,
                propertyChanged: (b, o, n) => ((TabView)b).ShowSelection());

        public static readonly BindableProperty TabContentBackgroundColorProperty =
            BindableProperty.Create(nameof(TabContentBackgroundColor), typeof(Color), typeof(TabView), Color.Default,
                propertyChanged: (b, o, n) => ((TabView)b)._Host.BackgroundColor = (Color)n);

        /// <summary>
        /// Stored but never read here, so swiping the content does nothing, unlike the toolkit,
        /// where a swipe moves to the next or previous tab while this is true.
        /// </summary>
        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(TabView), true);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), -1, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((TabView)b).Select((int)n));

        readonly StackLayout _Strip = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly ContentView _Host = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
        readonly StackLayout _Root = new StackLayout { Spacing = 0 };

        public TabView()
        {
            TabItems = new ObservableCollection<TabViewItem>();
            TabItems.CollectionChanged += OnTabItemsChanged;
            PlaceStrip();
            Content = _Root;
        }

        public ObservableCollection<TabViewItem> TabItems { get; }

        public TabStripPlacement TabStripPlacement { get => (TabStripPlacement)GetValue(TabStripPlacementProperty); set => SetValue(TabStripPlacementProperty, value); }
        public double TabStripHeight { get => (double)GetValue(TabStripHeightProperty); set => SetValue(TabStripHeightProperty, value); }
        public Color TabIndicatorColor { get => (Color)GetValue(TabIndicatorColorProperty); set => SetValue(TabIndicatorColorProperty, value); }
        public Color TabContentBackgroundColor { get => (Color)GetValue(TabContentBackgroundColorProperty); set => SetValue(TabContentBackgroundColorProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        void PlaceStrip()
        {
            _Root.Children.Clear();
            if (TabStripPlacement == TabStripPlacement.Bottom)
            {
                _Root.Children.Add(_Host);
                _Root.Children.Add(_Strip);
            }
            else
            {
                _Root.Children.Add(_Strip);
                _Root.Children.Add(_Host);
            }
        }

        void OnTabItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _Strip.Children.Clear();
            foreach (var item in TabItems)
            {
                // The item is a logical child, so its own bindings (IsVisible, IsSelected...) read
                // this view's binding context.
                item.Parent = this;
                item.PropertyChanged -= OnItemPropertyChanged;
                item.PropertyChanged += OnItemPropertyChanged;

                var button = new Button { Text = item.Text, ImageSource = item.Icon, IsVisible = item.IsVisible, BackgroundColor = Color.Transparent };
                // A tab shown by its icon alone is named after the icon's file, e.g. "workers.png".
                if (string.IsNullOrEmpty(item.Text) && item.Icon is FileImageSource icon)
                    button.AutomationId = icon.File;
                if (item.TabWidth > 0)
                    button.WidthRequest = item.TabWidth;
                else
                    button.HorizontalOptions = LayoutOptions.FillAndExpand;
                button.Clicked += (s, a) =>
                {
                    Select(TabItems.IndexOf(item));
                    if (item.TapCommand?.CanExecute(null) == true)
                        item.TapCommand.Execute(null);
                };
                _Strip.Children.Add(button);
            }

            if (SelectedIndex < 0 || SelectedIndex >= TabItems.Count)
                Select(TabItems.Any(x => x.IsSelected) ? TabItems.IndexOf(TabItems.First(x => x.IsSelected)) : 0);
            else
                Select(SelectedIndex);
        }

        void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var item = (TabViewItem)sender;
            var index = TabItems.IndexOf(item);
            if (index < 0 || index >= _Strip.Children.Count)
                return;
            var button = (Button)_Strip.Children[index];

            if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
                button.IsVisible = item.IsVisible;
            else if (e.PropertyName == TabViewItem.TextProperty.PropertyName)
                button.Text = item.Text;
            else if (e.PropertyName == TabViewItem.IsSelectedProperty.PropertyName && item.IsSelected && index != SelectedIndex)
                Select(index);
            else if (e.PropertyName == TabViewItem.ContentProperty.PropertyName && index == SelectedIndex)
                _Host.Content = item.Content;
        }

        void Select(int index)
        {
            if (index < 0 || index >= TabItems.Count)
                return;

            SelectedIndex = index;
            for (int i = 0; i < TabItems.Count; i++)
                TabItems[i].IsSelected = i == index;

            _Host.Content = TabItems[index].Content;
            ShowSelection();
        }

        void ShowSelection()
        {
            for (int i = 0; i < _Strip.Children.Count && i < TabItems.Count; i++)
            {
                var item = TabItems[i];
                var button = (Button)_Strip.Children[i];
                var selected = i == SelectedIndex;
                button.ImageSource = selected && item.IconSelected != null ? item.IconSelected : item.Icon;
                var color = selected && item.TextColorSelected != Color.Default ? item.TextColorSelected : item.TextColor;
                if (color != Color.Default)
                    button.TextColor = color;
                var size = selected && item.FontSizeSelected > 0 ? item.FontSizeSelected : item.FontSize;
                if (size > 0)
                    button.FontSize = size;
                // The toolkit marks the selected tab with an indicator line in TabIndicatorColor;
                // here the selected button gets a border 2 wide in that color instead, and the
                // other buttons get none.
                button.BorderColor = selected ? TabIndicatorColor : Color.Transparent;
                button.BorderWidth = selected ? 2 : 0;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in TabItems)
            {
                SetInheritedBindingContext(item, BindingContext);
                // Contents of tabs not shown sit outside the tree; they get the context too.
                if (item.Content != null && item.Content.Parent == null)
                    SetInheritedBindingContext(item.Content, BindingContext);
            }
        }
    }
}
