// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a hex colour text ("#0c9b4a") as a Color;
// empty or unreadable text gives Color.Default.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sri.Xamarin.Converters
{
    public class HexStringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hex = value as string;
            if (string.IsNullOrWhiteSpace(hex))
                return Color.Default;
            hex = hex.Trim();
            return Color.FromHex(hex.StartsWith("#") ? hex : "#" + hex);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Color color ? color.ToHex() : null;
        }
    }
}
