using System;
using System.Globalization;
using SafetyTraining.Models;
using Xamarin.Forms;

namespace SafetyTraining.Converters
{
    /// <summary>
    /// Shows whether an attendee has signed: the highlighted signature icon when a signature file
    /// is stored, the plain one otherwise.
    /// </summary>
    public class UserToSignatureIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var user = value as EventUser;
            return string.IsNullOrWhiteSpace(user?.SignatureFile) ? "signatureNav.png" : "signatureNav_sel.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
