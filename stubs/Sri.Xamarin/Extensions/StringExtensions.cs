// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): string helpers the web service
// clients use.
using System.Net;
using System.Text.RegularExpressions;

namespace Sri.Xamarin.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Strips the XML envelope the .asmx services put round their JSON
        /// (&lt;?xml ...?&gt;&lt;string xmlns="..."&gt;JSON&lt;/string&gt;) and unescapes the text inside.
        /// </summary>
        public static string RemoveXmlElements(this string text)
        {
            if (text == null)
            {
                return null;
            }
            var body = Regex.Replace(text, @"^\s*<\?xml[^>]*\?>\s*", "");
            body = Regex.Replace(body, @"^\s*<string\b[^>]*/>\s*$", "");
            body = Regex.Replace(body, @"^\s*<string\b[^>]*>", "");
            body = Regex.Replace(body, @"</string>\s*$", "");
            return WebUtility.HtmlDecode(body);
        }

        /// <summary>
        /// True for text shaped like name@domain.tld.
        /// </summary>
        public static bool IsEmailAddress(this string text)
        {
            return !string.IsNullOrWhiteSpace(text) && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
