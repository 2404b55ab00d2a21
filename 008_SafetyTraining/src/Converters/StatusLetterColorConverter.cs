using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyTraining.Converters
{
    /// <summary>
    /// Colours a meeting by its one-letter status: O scheduled, S in progress, C completed.
    /// Any other letter gets the default colour.
    /// </summary>
    public class StatusLetterColorConverter : IValueConverter
    {
        public Color ScheduledColor { get; set; }
        public Color InProgressColor { get; set; }
        public Color CompletedColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as string)
            {
                case Constants.StatusScheduled:
                    return ScheduledColor;
                case Constants.StatusInProgress:
                    return InProgressColor;
                case Constants.StatusCompleted:
                    return CompletedColor;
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
