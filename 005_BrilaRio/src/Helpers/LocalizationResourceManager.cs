using System.Globalization;
using System.Threading;
using BrilaRio.Resources;

namespace BrilaRio.Helpers
{
    /// <summary>
    /// The launcher's language: one culture for its own resources and for the toolkit's manager
    /// that the settings page reads.
    /// </summary>
    public class LocalizationResourceManager
    {
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        public void SetCulture(CultureInfo language)
        {
            Thread.CurrentThread.CurrentUICulture = language;
            AppResources.Culture = language;
            Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current.CurrentCulture = language;
        }
    }
}
