/*
 * One shared source of translated strings. The indexer reads AppResources in its current culture.
 * SetCulture switches both the thread's UI culture and AppResources.Culture, then raises a change
 * for all properties.
 */
using System.ComponentModel;
using System.Globalization;
using System.Threading;

using SafetyTraining.LocalizationResources;

namespace SafetyTraining.Helpers
{
    /// <summary>
    /// Source of the "[key]" bindings TranslateExtension builds; changing the culture refreshes
    /// every translated text.
    /// </summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        /// <summary>
        /// ResourceManager.GetString returns null for a key it does not hold, so a missing key
        /// shows as empty text.
        /// </summary>
        public string this[string text] => AppResources.ResourceManager.GetString(text, AppResources.Culture);

        public void SetCulture(CultureInfo language)
        {
            Thread.CurrentThread.CurrentUICulture = language;
            AppResources.Culture = language;

            // A null name refreshes every binding, including indexer paths such as "[key]".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
