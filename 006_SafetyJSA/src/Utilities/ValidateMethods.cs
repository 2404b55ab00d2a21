/*
 * Checks an email address case-insensitively for a local part, an @, a domain and a
 * two-to-four-letter ending.
 */
using SafetyJSA.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text.RegularExpressions;

namespace SafetyJSA.Utilities
{
    public static class ValidateMethods
    {
        public static bool IsValidEmail(string email)
        {
            return Regex.IsMatch(email, @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$", RegexOptions.IgnoreCase);
        }
    }
}
