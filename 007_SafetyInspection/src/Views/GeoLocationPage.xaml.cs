/*
 * Code-behind for a Xamarin.Forms page that hides its navigation bar, then loads its XAML layout.
 */
using SafetyInspection.ViewModels;
using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class GeoLocationPage : ContentPage
    {
        public GeoLocationPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
