/*
 * Checks an email's shape, ignoring case: allowed characters, one @, and a dotted domain ending in
 * two to four letters.
 */
using System.Text.RegularExpressions;

namespace PelvoLor.Utilities
{
    public static class ValidateMethods
    {
        public static bool IsValidEmail(string email)
        {
            return new Regex("^[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,4}$", RegexOptions.IgnoreCase).IsMatch(email);
        }

    }
}
