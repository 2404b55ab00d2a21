// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the ad banner of a page; shown only
// while it has ads (the ad provider stand-in has none).
using System.Collections;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class Advertisement : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(Advertisement), null);

        public Advertisement()
        {
            var layout = new StackLayout();
            layout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            Content = layout;
            IsVisible = false;
            layout.ChildAdded += (s, e) => IsVisible = true;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
    }
}
