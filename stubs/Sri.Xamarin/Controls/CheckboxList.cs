// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a list of checkboxes with a header; a tap
// on an item's row toggles its IsChecked and adds it to or removes it from SelectedItems (when bound).
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class CheckboxList : PrimaryControlBase
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CheckboxList), null,
            propertyChanged: (b, o, n) => ((CheckboxList)b).OnItemsSourceChanged(o, n));

        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(
            nameof(SelectedItems), typeof(IList), typeof(CheckboxList), null,
            propertyChanged: (b, o, n) => ((CheckboxList)b).BuildRows());

        public static readonly BindableProperty LabelFontSizeProperty = BindableProperty.Create(
            nameof(LabelFontSize), typeof(double), typeof(CheckboxList), -1d);

        public static readonly BindableProperty LabelMaxLinesProperty = BindableProperty.Create(
            nameof(LabelMaxLines), typeof(int), typeof(CheckboxList), -1);

        /// <summary>Most lines an item's label wraps to (-1: no limit).</summary>
        public int LabelMaxLines
        {
            get => (int)GetValue(LabelMaxLinesProperty);
            set => SetValue(LabelMaxLinesProperty, value);
        }

        private readonly StackLayout _Rows = new StackLayout();

        public CheckboxList()
        {
            SetBody(_Rows);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double LabelFontSize
        {
            get => (double)GetValue(LabelFontSizeProperty);
            set => SetValue(LabelFontSizeProperty, value);
        }

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += OnItemsChanged;
            BuildRows();
        }

        // An item's own IsChecked also shows it checked (lists bound without SelectedItems).
        private static bool IsChecked(object item) => item.GetType().GetProperty("IsChecked")?.GetValue(item) is true;

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildRows();

        private void BuildRows()
        {
            _Rows.Children.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                var current = item;
                ChoiceRow row = null;
                row = new ChoiceRow(ItemLabel.Of(item), SelectedItems?.Contains(item) == true || IsChecked(item), () =>
                {
                    var isChecked = !row.IsChosen;
                    current.GetType().GetProperty("IsChecked")?.SetValue(current, isChecked);
                    if (isChecked)
                        SelectedItems?.Add(current);
                    else
                        SelectedItems?.Remove(current);
                    row.IsChosen = isChecked;
                });
                // An IsChecked set in code shows too.
                if (item is System.ComponentModel.INotifyPropertyChanged notifying)
                    notifying.PropertyChanged += (s, e) => { if (e.PropertyName == "IsChecked") row.IsChosen = IsChecked(current); };
                _Rows.Children.Add(row);
            }
        }
    }
}
