/*
 * A XAML-compiled resource dictionary that also exposes one static shared instance, created on
 * first use of the type.
 */
using Xamarin.Forms.Xaml;

namespace BrilaRio.Services.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : Xamarin.Forms.ResourceDictionary
    {
        public static AppResources SharedInstance { get; } = new AppResources();

        public AppResources()
        {
            // Loads the entries declared in the paired XAML markup into this dictionary.
            InitializeComponent();
        }
    }
}
