/*
 * Code-behind for a Xamarin.Forms login page whose constructor only builds the XAML-defined
 * layout.
 */
using SafetyIncidents.ViewModels;
using SafetyIncidents.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Creates the controls declared in XAML, so it must run before code uses any named
            // element.
            InitializeComponent();
        }
    }
}
