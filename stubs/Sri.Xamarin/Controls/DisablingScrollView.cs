// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a ScrollView whose scrolling can be
// switched off (while a child takes the touches).
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class DisablingScrollView : ScrollView
    {
        public static readonly BindableProperty IsScrollingDisabledProperty = BindableProperty.Create(
            nameof(IsScrollingDisabled), typeof(bool), typeof(DisablingScrollView), false,
            propertyChanged: (b, o, n) => ((DisablingScrollView)b).Orientation = (bool)n ? ScrollOrientation.Neither : ScrollOrientation.Vertical);

        public bool IsScrollingDisabled
        {
            get => (bool)GetValue(IsScrollingDisabledProperty);
            set => SetValue(IsScrollingDisabledProperty, value);
        }
    }
}
