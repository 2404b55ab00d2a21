/*
 * Looks up a resource string by key through AppResources.ResourceManager for AppResources.Culture.
 * SetCulture updates that culture and the thread's UI culture, then calls Invalidate.
 */
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using SafetyReports.Resources;

namespace SafetyInspection.Helpers
{
    /// <summary>
    /// Source of the "[key]" bindings TranslateExtension builds; SetCulture switches the language
    /// of every bound text.
    /// </summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        public string this[string text] => AppResources.ResourceManager.GetString(text, AppResources.Culture);

        public void SetCulture(CultureInfo language)
        {
            Thread.CurrentThread.CurrentUICulture = language;
            AppResources.Culture = language;
            Invalidate();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Invalidate()
        {
            // A null property name tells bindings that every property changed, so each indexer
            // binding fetches its string again.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
