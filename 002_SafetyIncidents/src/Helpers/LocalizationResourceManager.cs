using System.ComponentModel;
using System.Globalization;
using System.Threading;
using SafetyIncidents.LocalizationResources;
using Xamarin.Essentials;

namespace SafetyIncidents.Helpers
{
    /// <summary>
    /// Singleton that serves localized strings by key and tells bindings to re-read them after a
    /// language change.
    /// </summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        const string LanguageKey = "UserPreferedLanguage";

        private LocalizationResourceManager()
        {
            // A saved language is applied; with none saved, nothing is written and the
            // English-by-default checks of Variables.IsEnglish keep holding.
            var language = Preferences.Get(LanguageKey, null);
            if (language != null)
                SetCulture(new CultureInfo(language));
        }

        /// <summary>
        /// Indexer used by TranslateExtension bindings through the path "[key]".
        /// </summary>
        public string this[string text] =>
            AppResources.ResourceManager.GetString(text, AppResources.Culture);

        public void SetCulture(CultureInfo language)
        {
            Thread.CurrentThread.CurrentUICulture = language;
            AppResources.Culture = language;
            Preferences.Set(LanguageKey, language.TwoLetterISOLanguageName);
            Invalidate();
        }

        public CultureInfo CurrentCulture =>
            AppResources.Culture ?? Thread.CurrentThread.CurrentUICulture;

        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        public void Invalidate() =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
}
