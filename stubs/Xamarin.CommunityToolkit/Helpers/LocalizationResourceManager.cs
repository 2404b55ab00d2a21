// Stand-in for Xamarin.CommunityToolkit (not served here): the toolkit's shared culture holder; its culture
// is the thread's UI culture unless set.
using System.Globalization;
using System.Threading;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizationResourceManager
    {
        private CultureInfo _CurrentCulture;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public CultureInfo CurrentCulture
        {
            get => _CurrentCulture ?? Thread.CurrentThread.CurrentUICulture;
            set => _CurrentCulture = value;
        }
    }
}
