using System.Text.RegularExpressions;

namespace SafetyReports.Utilities
{
    public static class ValidateMethods
    {
        /// <summary>
        /// True for text shaped like name@domain.tld.
        /// </summary>
        public static bool IsValidEmail(this string email)
        {
            return !string.IsNullOrWhiteSpace(email)
                && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
