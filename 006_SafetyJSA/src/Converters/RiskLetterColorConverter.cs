/*
 * Maps a one-letter risk code to one of three colours set on the converter. It works in one
 * direction only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyJSA.Converters
{
    /// <summary>
    /// Colours a risk letter: L low, M medium, H high.
    /// </summary>
    public class RiskLetterColorConverter : IValueConverter
    {
        public Color LowColor { get; set; }
        public Color MediumColor { get; set; }
        public Color HighColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching is exact and case-sensitive: "h", a null or a non-string value all fall
            // through to Color.Default.
            switch (value as string)
            {
                case "L":
                    return LowColor;
                case "M":
                    return MediumColor;
                case "H":
                    return HighColor;
                default:
                    return Color.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
