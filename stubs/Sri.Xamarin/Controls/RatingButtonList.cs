// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a rating scale with a header; a
// tap on an item's row makes it the SelectedItem (items show their Label property).
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class RatingButtonList : PrimaryControlBase
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RatingButtonList), null,
            propertyChanged: (b, o, n) => ((RatingButtonList)b).OnItemsSourceChanged(o, n));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(RatingButtonList), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RatingButtonList)b).BuildRows());

        private readonly StackLayout _Rows = new StackLayout();

        public RatingButtonList()
        {
            SetBody(_Rows);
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

        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += OnItemsChanged;
            BuildRows();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildRows();

        private void BuildRows()
        {
            _Rows.Children.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                var chosen = item;
                _Rows.Children.Add(new ChoiceRow(ItemLabel.Of(item), Equals(item, SelectedItem), () => SelectedItem = chosen));
            }
        }
    }
}
