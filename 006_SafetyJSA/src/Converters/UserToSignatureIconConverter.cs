using System;
using System.Globalization;
using SafetyJSA.Models;
using Xamarin.Forms;

namespace SafetyJSA.Converters
{
    /// <summary>
    /// Shows whether an attendee has signed: green when a signature file is stored, red otherwise.
    /// </summary>
    public class UserToSignatureIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var user = value as JSAUser;
            return !string.IsNullOrWhiteSpace(user?.SignatureFile) ? "greensignature.png" : "redsignature.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
