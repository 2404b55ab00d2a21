// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a button whose text can wrap.
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class FormattedButton : Button
    {
        public static readonly BindableProperty LineBreakModeProperty =
            BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(FormattedButton), LineBreakMode.NoWrap);

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set => SetValue(LineBreakModeProperty, value);
        }
    }
}
