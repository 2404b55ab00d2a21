/*
 * Loads its XAML, shows the Shell navigation bar in white and gray, and binds to a
 * ProfileViewModel built from the optional model.
 */
using SafetyReports.ViewModels;
using SafetyInspection.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage(CalendlyViewModel model = null)
        {
            InitializeComponent();
            Shell.SetNavBarIsVisible(this, true);          
            Shell.SetBackgroundColor(this, Color.White);
            Shell.SetForegroundColor(this, Color.Gray);            
            // The constructor's model argument, null by default, is passed straight to the view
            // model.
            BindingContext = new ProfileViewModel(model);
        }
    }
}
