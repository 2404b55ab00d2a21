/*
 * Switches the app's UI language and lets XAML bind to localized strings that refresh when the
 * language changes. One shared instance restores the saved two-letter language from preferences
 * when it is built. SetCulture applies a culture to the thread and to AppResources, saves it, then
 * raises a change notice. TranslateExtension builds a one-way binding to that instance's indexer,
 * so a key in markup resolves through AppResources in the current culture.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

using PelbeLor.LocalizationResources;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Helpers
{
    class LocalizationResourceManager : INotifyPropertyChanged
    {
        const string LanguageKey = "LanguageKey";
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();
        public LocalizationResourceManager()
        {
            // If no language was saved, the default is the current culture's two-letter name; at
            // this point AppResources.Culture may still be null, so CurrentCulture falls back to
            // the thread's UI culture.
            SetCulture(new CultureInfo(Preferences.Get(LanguageKey, CurrentCulture.TwoLetterISOLanguageName)));
        }
        /// <summary>
        /// TranslateExtension bindings call this indexer; ResourceManager.GetString returns null
        /// for a key the resources lack.
        /// </summary>
        public string this[string text] => AppResources.ResourceManager.GetString(text, AppResources.Culture);

        public void SetCulture(CultureInfo language)
        {
            // The culture is set before Invalidate runs, so bindings that re-read the indexer get
            // strings in the new language.
            Thread.CurrentThread.CurrentUICulture = language;
            AppResources.Culture = language;

            // Only the two-letter name is kept, so a culture such as en-GB is saved and later
            // restored as the neutral "en".
            Preferences.Set(LanguageKey, language.TwoLetterISOLanguageName);
            Invalidate();
        }
        public string GetValue(string text, string ResourceId) //different resources for different items ("PelvoLor.Helpers.ErrorsString")
        {
            // A new ResourceManager is built on each call, using ResourceId as the base name in
            // the assembly that holds TranslateExtension; values read here follow CurrentCulture
            // but are not refreshed by Invalidate.
            var _ResourceManager = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            return _ResourceManager.GetString(text, CurrentCulture);
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public void Invalidate()
        {
            // A null property name tells listeners that all properties changed, so every indexer
            // binding re-reads its key.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
        /// <summary>
        /// AppResources.Culture wins when set; if it is null, the thread's UI culture is used.
        /// </summary>
        public CultureInfo CurrentCulture => AppResources.Culture ?? Thread.CurrentThread.CurrentUICulture;
    }

    /// <summary>
    /// Makes Text the content property, so a key can be given directly as the extension's content.
    /// </summary>
    [ContentProperty("Text")]
    class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }
        public string StringFormat { get; set; }

        /// <summary>
        /// The non-generic interface member forwards to the typed overload so both return the same
        /// binding.
        /// </summary>
        object IMarkupExtension.ProvideValue(global::System.IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        public BindingBase ProvideValue(global::System.IServiceProvider serviceProvider)
        {
            // With Text "Save", the path is "[Save]", which calls the indexer with "Save";
            // StringFormat then wraps the looked-up string.
            return new Binding
            {
                Path = "[" + Text + "]",
                Mode = BindingMode.OneWay,
                Source = LocalizationResourceManager.Instance,
                StringFormat = StringFormat
            };
        }
    }
}
