// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a row of segment buttons, one per
// RadioButtonListItem, of which one is selected (shown in ListColor).
using System.Collections;
using System.Collections.Specialized;
using Sri.Xamarin.Models;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class SegmentList : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SegmentList), null,
                propertyChanged: (b, o, n) => ((SegmentList)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SegmentList), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SegmentList)b).UpdateButtons());

        public static readonly BindableProperty ListColorProperty =
            BindableProperty.Create(nameof(ListColor), typeof(Color), typeof(SegmentList), Color.Accent,
                propertyChanged: (b, o, n) => ((SegmentList)b).UpdateButtons());

        private readonly StackLayout _Row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public SegmentList()
        {
            Content = _Row;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public Color ListColor
        {
            get => (Color)GetValue(ListColorProperty);
            set => SetValue(ListColorProperty, value);
        }

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnCollectionChanged;
            if (newItems is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnCollectionChanged;
            BuildButtons();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildButtons();

        private void BuildButtons()
        {
            _Row.Children.Clear();
            if (ItemsSource == null)
                return;

            foreach (var item in ItemsSource)
            {
                var button = new Button
                {
                    Text = (item as RadioButtonListItem)?.Label ?? item?.ToString(),
                    BindingContext = item,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                button.Clicked += (s, e) => SelectedItem = ((Button)s).BindingContext;
                _Row.Children.Add(button);
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            foreach (var child in _Row.Children)
            {
                var button = (Button)child;
                var selected = Equals(button.BindingContext, SelectedItem);
                button.BackgroundColor = selected ? ListColor : Color.White;
                button.TextColor = selected ? Color.White : ListColor;
                if (button.BindingContext is RadioButtonListItem radio)
                    radio.IsChecked = selected;
            }
        }
    }
}
