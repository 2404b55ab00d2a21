/*
 * Wraps a XAML resource definition compiled at build time, loading its markup in the constructor
 * and exposing one shared instance through SharedInstance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Services.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources
    {
        public static AppResources SharedInstance { get; } = new AppResources();
        public AppResources()
        {
            InitializeComponent();
        }
    }
}
