// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a checkbox with a label; a tap toggles
// IsChecked.
using Sri.Xamarin.Models.Enums;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class ColoredCheckbox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), typeof(bool), typeof(ColoredCheckbox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => { ((ColoredCheckbox)b).Update(); ((ColoredCheckbox)b).CheckedChanged?.Invoke(b, System.EventArgs.Empty); });

        /// <summary>Raised when IsChecked changes.</summary>
        public event System.EventHandler CheckedChanged;

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof(Label), typeof(string), typeof(ColoredCheckbox), null,
            propertyChanged: (b, o, n) => ((ColoredCheckbox)b).Update());

        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(
            nameof(CheckedColor), typeof(CheckboxColor), typeof(ColoredCheckbox), CheckboxColor.Default);

        public static readonly BindableProperty LabelFontSizeProperty = BindableProperty.Create(
            nameof(LabelFontSize), typeof(double), typeof(ColoredCheckbox), -1d,
            propertyChanged: (b, o, n) => ((ColoredCheckbox)b)._Box.FontSize = (double)n);

        private readonly Label _Box = new Label();

        public ColoredCheckbox()
        {
            _Box.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
            Content = _Box;
            Update();
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double LabelFontSize
        {
            get => (double)GetValue(LabelFontSizeProperty);
            set => SetValue(LabelFontSizeProperty, value);
        }

        public CheckboxColor CheckedColor
        {
            get => (CheckboxColor)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        private void Update()
        {
            _Box.Text = (IsChecked ? "[x] " : "[ ] ") + Label;
        }
    }
}
