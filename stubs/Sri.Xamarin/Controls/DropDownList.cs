// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a drop-down list with a header, built on
// a Picker (entries show their ToString, e.g. DropDownListItem.Text).
using System.Collections;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class DropDownList : PrimaryControlBase
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IList), typeof(DropDownList), null);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(DropDownList), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((DropDownList)b).ItemSelected?.Invoke(b, System.EventArgs.Empty));

        public static readonly BindableProperty VisibleItemCountProperty = BindableProperty.Create(
            nameof(VisibleItemCount), typeof(int), typeof(DropDownList), 0);

        public static readonly BindableProperty ItemFontSizePhoneProperty = BindableProperty.Create(
            nameof(ItemFontSizePhone), typeof(double), typeof(DropDownList), -1d);

        public static readonly BindableProperty ItemFontSizeTabletProperty = BindableProperty.Create(
            nameof(ItemFontSizeTablet), typeof(double), typeof(DropDownList), -1d);

        public static readonly BindableProperty ItemLineBreakModeProperty = BindableProperty.Create(
            nameof(ItemLineBreakMode), typeof(LineBreakMode), typeof(DropDownList), LineBreakMode.WordWrap);

        public static readonly BindableProperty ItemMaxLinesProperty = BindableProperty.Create(
            nameof(ItemMaxLines), typeof(int), typeof(DropDownList), -1);

        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(
            nameof(RowHeight), typeof(int), typeof(DropDownList), -1);

        public static readonly BindableProperty CanFilterProperty = BindableProperty.Create(
            nameof(CanFilter), typeof(bool), typeof(DropDownList), false);

        public static readonly BindableProperty FilterTextProperty = BindableProperty.Create(
            nameof(FilterText), typeof(string), typeof(DropDownList), null, BindingMode.TwoWay);

        public static readonly BindableProperty FilterCommandProperty = BindableProperty.Create(
            nameof(FilterCommand), typeof(System.Windows.Input.ICommand), typeof(DropDownList), null);

        /// <summary>Raised when SelectedItem changes.</summary>
        public event System.EventHandler ItemSelected;

        public DropDownList()
        {
            // With CanFilter, a search entry above the list: its text goes to FilterText, and
            // completing it runs FilterCommand (the owner refills ItemsSource).
            var filter = new Entry();
            filter.SetBinding(IsVisibleProperty, new Binding(nameof(CanFilter), source: this));
            filter.SetBinding(Entry.TextProperty, new Binding(nameof(FilterText), BindingMode.TwoWay, source: this));
            filter.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(HeaderText), source: this));
            filter.Completed += (s, e) => FilterCommand?.Execute(null);
            SetBody(filter);

            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(SelectedItem), BindingMode.TwoWay, source: this));
            picker.SetBinding(Picker.TitleProperty, new Binding(nameof(HeaderText), source: this));
            SetBody(picker);
        }

        public bool CanFilter
        {
            get => (bool)GetValue(CanFilterProperty);
            set => SetValue(CanFilterProperty, value);
        }

        public string FilterText
        {
            get => (string)GetValue(FilterTextProperty);
            set => SetValue(FilterTextProperty, value);
        }

        public System.Windows.Input.ICommand FilterCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(FilterCommandProperty);
            set => SetValue(FilterCommandProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double ItemFontSizePhone
        {
            get => (double)GetValue(ItemFontSizePhoneProperty);
            set => SetValue(ItemFontSizePhoneProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double ItemFontSizeTablet
        {
            get => (double)GetValue(ItemFontSizeTabletProperty);
            set => SetValue(ItemFontSizeTabletProperty, value);
        }

        public LineBreakMode ItemLineBreakMode
        {
            get => (LineBreakMode)GetValue(ItemLineBreakModeProperty);
            set => SetValue(ItemLineBreakModeProperty, value);
        }

        public int ItemMaxLines
        {
            get => (int)GetValue(ItemMaxLinesProperty);
            set => SetValue(ItemMaxLinesProperty, value);
        }

        public int RowHeight
        {
            get => (int)GetValue(RowHeightProperty);
            set => SetValue(RowHeightProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>How many entries the phone's open list shows at once.</summary>
        public int VisibleItemCount
        {
            get => (int)GetValue(VisibleItemCountProperty);
            set => SetValue(VisibleItemCountProperty, value);
        }
    }
}
