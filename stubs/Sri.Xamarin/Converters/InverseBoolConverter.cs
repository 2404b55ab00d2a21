// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): turns true into false and back.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sri.Xamarin.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
