// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): base of the input controls, a header
// label above the control's body, built from core views.
using Sri.Xamarin.Models.Enums;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class PrimaryControlBase : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(
            nameof(HeaderText), typeof(string), typeof(PrimaryControlBase), null,
            propertyChanged: (b, o, n) => ((PrimaryControlBase)b).UpdateHeader());

        public static readonly BindableProperty HeaderDisplayProperty = BindableProperty.Create(
            nameof(HeaderDisplay), typeof(HeaderDisplayOption), typeof(PrimaryControlBase), HeaderDisplayOption.Always,
            propertyChanged: (b, o, n) => ((PrimaryControlBase)b).UpdateHeader());

        public static readonly BindableProperty IsDisabledProperty = BindableProperty.Create(
            nameof(IsDisabled), typeof(bool), typeof(PrimaryControlBase), false,
            propertyChanged: (b, o, n) => ((PrimaryControlBase)b)._Layout.IsEnabled = !(bool)n);

        protected readonly Label HeaderLabel = new Label { FontAttributes = FontAttributes.Bold, IsVisible = false };

        private readonly StackLayout _Layout = new StackLayout { Spacing = 2 };

        public PrimaryControlBase()
        {
            _Layout.Children.Add(HeaderLabel);
            Content = _Layout;
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public HeaderDisplayOption HeaderDisplay
        {
            get => (HeaderDisplayOption)GetValue(HeaderDisplayProperty);
            set => SetValue(HeaderDisplayProperty, value);
        }

        /// <summary>When true the control's body takes no input.</summary>
        public bool IsDisabled
        {
            get => (bool)GetValue(IsDisabledProperty);
            set => SetValue(IsDisabledProperty, value);
        }

        /// <summary>Puts the control's own view below the header.</summary>
        protected void SetBody(View body)
        {
            _Layout.Children.Add(body);
        }

        private void UpdateHeader()
        {
            HeaderLabel.Text = HeaderText;
            HeaderLabel.IsVisible = !string.IsNullOrEmpty(HeaderText)
                && HeaderDisplay != HeaderDisplayOption.None
                && HeaderDisplay != HeaderDisplayOption.Never
                && HeaderDisplay != HeaderDisplayOption.Hidden;
        }
    }
}
