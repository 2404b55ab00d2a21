// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a list row whose BackgroundColor
// alternates (EvenColor on rows 0, 2, ...; UnevenColor on rows 1, 3, ...).
using System.Collections;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class AlternateRowColorViewCell : ViewCell
    {
        public static readonly BindableProperty EvenColorProperty = BindableProperty.Create(
            nameof(EvenColor), typeof(Color), typeof(AlternateRowColorViewCell), Color.Default);

        public static readonly BindableProperty UnevenColorProperty = BindableProperty.Create(
            nameof(UnevenColor), typeof(Color), typeof(AlternateRowColorViewCell), Color.Default);

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
            nameof(BackgroundColor), typeof(Color), typeof(AlternateRowColorViewCell), Color.Default);

        public Color EvenColor
        {
            get => (Color)GetValue(EvenColorProperty);
            set => SetValue(EvenColorProperty, value);
        }

        public Color UnevenColor
        {
            get => (Color)GetValue(UnevenColorProperty);
            set => SetValue(UnevenColorProperty, value);
        }

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateColor();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            UpdateColor();
        }

        private void UpdateColor()
        {
            var index = (Parent as ListView)?.ItemsSource is IList items && BindingContext != null ? items.IndexOf(BindingContext) : 0;
            BackgroundColor = index % 2 == 0 ? EvenColor : UnevenColor;
        }
    }
}
