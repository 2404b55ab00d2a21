/*
 * Code-behind for a registration page whose layout is defined in XAML compiled at build time.
 */
using SafetyJSA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            // Builds the controls declared in XAML, so named elements are only usable after this
            // call.
            InitializeComponent();
        }
    }
}
