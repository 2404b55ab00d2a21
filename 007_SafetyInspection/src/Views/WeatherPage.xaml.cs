/*
 * Content page whose constructor hides the navigation bar, then builds its XAML-defined layout.
 */
using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class WeatherPage : ContentPage
    {
        public WeatherPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
