/*
 * Switches the UI language at runtime and keeps every bound label in step. One shared
 * LocalizationResourceManager restores the saved language when it is created. SetCulture sets the
 * thread UI culture and the resource culture, stores the choice in preferences, and raises a
 * change for all properties. TranslateExtension binds XAML one-way to the manager's indexer, so
 * each bound string is read again whenever the culture changes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using PelvoLor.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        const string LanguageKey = "LanguageKey";

        private LocalizationResourceManager()
        {
            // Uses the saved two-letter code if one exists, otherwise CurrentCulture's code, so
            // the first launch keeps whatever culture is active.
            SetCulture(new CultureInfo(Preferences.Get(LanguageKey, CurrentCulture.TwoLetterISOLanguageName)));

        }

        /// <summary>
        /// TranslateExtension's binding path "[Key]" resolves here; for example, Text="Welcome"
        /// reads this["Welcome"] in AppResources.Culture.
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

        public string GetValue(string text, string ResourceId)
        {
            ResourceManager lresource = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            // This builds a new ResourceManager on every call and looks up in
            // CultureInfo.CurrentCulture, which SetCulture does not change.
            return lresource.GetString(text, CultureInfo.CurrentCulture);
               
        }

        public System.Globalization.CultureInfo CurrentCulture =>
            AppResources.Culture ?? Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// Built at type initialisation; the constructor's Invalidate runs before anyone can
        /// subscribe, so it notifies nobody.
        /// </summary>
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null property name tells listeners that every property changed, which makes indexer
        /// bindings such as "[Welcome]" refresh.
        /// </summary>
        public void Invalidate() =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }

    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }
        public string StringFormat { get; set; }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) =>
            ProvideValue(serviceProvider);

        /// <summary>
        /// Binds one-way to the shared instance, so Invalidate pushes new text to the target and
        /// StringFormat wraps it.
        /// </summary>
        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            var binding = new Binding
            {
                Mode = BindingMode.OneWay,
                Path = $"[{Text}]",
                Source = LocalizationResourceManager.Instance,
                StringFormat = this.StringFormat
            };

            return binding;
        }
    }
}
