// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): visible (true) for a non-empty
// string, hidden (false) for null or blank.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sri.Xamarin.Converters
{
    public class NonEmptyStringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrWhiteSpace(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
