// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): an absolute layout that lays a
// busy overlay (activity indicator and message) over its children while IsBusy is true.
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class WaitIndicatingLayout : AbsoluteLayout
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(WaitIndicatingLayout), false,
                propertyChanged: (b, o, n) => ((WaitIndicatingLayout)b).ShowOverlay((bool)n));

        public static readonly BindableProperty BusyMessageProperty =
            BindableProperty.Create(nameof(BusyMessage), typeof(string), typeof(WaitIndicatingLayout), null,
                propertyChanged: (b, o, n) => ((WaitIndicatingLayout)b)._Message.Text = (string)n);

        public static readonly BindableProperty ActivityIndicatorColorProperty =
            BindableProperty.Create(nameof(ActivityIndicatorColor), typeof(Color), typeof(WaitIndicatingLayout), Color.Default,
                propertyChanged: (b, o, n) => ((WaitIndicatingLayout)b)._Indicator.Color = (Color)n);

        public static readonly BindableProperty MessageColorProperty =
            BindableProperty.Create(nameof(MessageColor), typeof(Color), typeof(WaitIndicatingLayout), Color.Default,
                propertyChanged: (b, o, n) => ((WaitIndicatingLayout)b)._Message.TextColor = (Color)n);

        private readonly ActivityIndicator _Indicator = new ActivityIndicator { IsRunning = true };
        private readonly Label _Message = new Label { HorizontalTextAlignment = TextAlignment.Center };
        private readonly StackLayout _Overlay;

        public WaitIndicatingLayout()
        {
            _Overlay = new StackLayout
            {
                IsVisible = false,
                BackgroundColor = Color.FromRgba(255, 255, 255, 200),
                VerticalOptions = LayoutOptions.Center,
                Children = { _Indicator, _Message }
            };
            SetLayoutBounds(_Overlay, new Rectangle(0, 0, 1, 1));
            SetLayoutFlags(_Overlay, AbsoluteLayoutFlags.All);
            Children.Add(_Overlay);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public string BusyMessage
        {
            get => (string)GetValue(BusyMessageProperty);
            set => SetValue(BusyMessageProperty, value);
        }

        public Color ActivityIndicatorColor
        {
            get => (Color)GetValue(ActivityIndicatorColorProperty);
            set => SetValue(ActivityIndicatorColorProperty, value);
        }

        public Color MessageColor
        {
            get => (Color)GetValue(MessageColorProperty);
            set => SetValue(MessageColorProperty, value);
        }

        private void ShowOverlay(bool busy)
        {
            // Children added after construction sit above the overlay; bring it to the top.
            if (busy)
                RaiseChild(_Overlay);
            _Overlay.IsVisible = busy;
        }
    }
}
