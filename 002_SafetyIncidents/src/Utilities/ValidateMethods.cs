/*
 * Checks email shape: allowed local-part characters, then "@", a domain, a dot and at least two
 * letters.
 */
using System.Text.RegularExpressions;

namespace SafetyIncidents.Utilities
{
    public static class ValidateMethods
    {
        public static bool IsValidEmail(string email)
        {
            Regex regex = new Regex(@"^[a-zA-Z0-9._%+?#|-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$", RegexOptions.IgnoreCase);
            return regex.IsMatch(email);
        }
    }
}
