/*
 * Keeps the JSA module's language. SetCulture points both the thread's UI culture and the resource
 * class at one culture, saves its two-letter name in preferences, and tells bindings to re-read
 * every translated string through the indexer.
 */
using System.ComponentModel;
using System.Globalization;
using System.Threading;

using SafetyJSA.LocalizationResources;

using Xamarin.Essentials;

namespace SafetyJSA.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        const string LanguageKey = "LanguageKey";
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();
        public LocalizationResourceManager()
        {
            // At first AppResources.Culture is unset, so the default comes from the thread's UI
            // culture unless a name was saved earlier.
            SetCulture(new CultureInfo(Preferences.Get(LanguageKey, CurrentCulture.TwoLetterISOLanguageName)));
        }

        /// <summary>
        /// This is the target of the "[key]" binding path built by TranslateExtension.
        /// </summary>
        public string this[string text] => AppResources.ResourceManager.GetString(text, AppResources.Culture);

        public void SetCulture(CultureInfo language)
        {
            Thread.CurrentThread.CurrentUICulture = language;
            AppResources.Culture = language;

            // Only the two-letter name is kept, so es-MX comes back as es on the next start.
            Preferences.Set(LanguageKey, language.TwoLetterISOLanguageName);
            Invalidate();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Invalidate()
        {
            // A null property name tells bindings that all properties changed, so each "[key]"
            // binding re-reads the indexer.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public CultureInfo CurrentCulture => AppResources.Culture ?? Thread.CurrentThread.CurrentUICulture;
    }
}
