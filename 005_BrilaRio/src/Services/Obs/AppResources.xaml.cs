/*
 * Resource dictionary defined in compiled XAML, with one shared instance built during type
 * initialization.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Services.Obs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : ResourceDictionary
    {
        public static AppResources SharedInstance { get; } = new AppResources();

        public AppResources()
        {
            // Loads the XAML-declared resources into this dictionary; without it the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
