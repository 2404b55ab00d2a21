/*
 * Resource dictionary filled from its compiled XAML, with one shared static instance built at type
 * initialization.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Services.Inspections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : ResourceDictionary
    {
        public static AppResources SharedInstance { get; } = new AppResources();
        public AppResources()
        {
            // Adds the entries declared in XAML; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
