/*
 * Picks one of two views, set as properties, from a bound online flag: true gives OnlineView and
 * false gives OfflineView. The value is cast directly, so null or a non-bool throws. Converting
 * back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyTraining.Converters
{
    public class BoolToHeaderViewConverter : IValueConverter
    {

        public BoolToHeaderViewConverter()
        {
        }

        public View OnlineView { get; set; }
        public View OfflineView { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isOnline = (bool)value;
            if (isOnline)
                return OnlineView;
            else
                return OfflineView;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
