/*
 * Builds a resource dictionary from compiled XAML and exposes one shared instance, built when the
 * type initializes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Services.Scan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : ResourceDictionary
    {
        public AppResources()
        {
            // Loads the XAML-defined resources into this dictionary; without this call it stays
            // empty.
            InitializeComponent();
        }

        /// <summary>
        /// Each new AppResources() still builds a separate copy, so only this instance is shared.
        /// </summary>
        public static AppResources SharedInstance { get; } = new AppResources();
    }
}
