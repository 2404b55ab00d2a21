/*
 * Maps display text to localized strings from AppResources, but only when the language is not
 * English and SelectedApp is 2; otherwise the text comes back unchanged. A resource key is built
 * by deleting every run of characters other than letters and the digits 1 to 9, and the original
 * text is kept when that key has no non-empty resource.
 */
using SafetyIncidents.LocalizationResources;
using System.Text.RegularExpressions;
using Splat;

namespace SafetyIncidents.Utilities
{
    public class ResourceManager
    {
        private readonly IVariables _Variables;

        public ResourceManager()
        {
            _Variables = Locator.Current.GetService<IVariables>();
        }
        public string GetKeyValueFromResource(string attributeName, string text)
        {
            if (_Variables.IsEnglish() || _Variables?.SelectedApp != 2)
                return text;

            // For example, attributeName "Status" and text "In Progress" give the key
            // "StatusInProgress". The text "None" is looked up by itself, without the attribute
            // prefix, and yields null if that resource is missing.
            return attributeName switch
            {
                _ when text.Equals("None") => AppResources.ResourceManager.GetString(text),
                _ when !string.IsNullOrEmpty(AppResources.ResourceManager.GetString(Regex.Replace(attributeName + text, "[^1-9a-zA-Z]+", "",
                    RegexOptions.None, System.TimeSpan.FromMilliseconds(2)))) => AppResources.ResourceManager.GetString(Regex.Replace(attributeName + text,
                    "[^1-9a-zA-Z]+", "", RegexOptions.None, System.TimeSpan.FromMilliseconds(2))),
                _ => text
            };
        }

        public string GetKeyValueFromResource(string text)
        {
            if (_Variables.IsEnglish() || _Variables?.SelectedApp != 2)
                return text;

            return text switch
            {
                _ when !string.IsNullOrEmpty(AppResources.ResourceManager.
                    GetString(Regex.Replace(text, "[^1-9a-zA-Z]+", "",
                        RegexOptions.None, System.TimeSpan.FromMilliseconds(2)))) => 
                    AppResources.ResourceManager.GetString(Regex.Replace(text, "[^1-9a-zA-Z]+", "",
                        RegexOptions.None, System.TimeSpan.FromMilliseconds(2))),
                _ => text
            };
        }
    }
}
