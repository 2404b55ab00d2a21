using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class InspectSubCatPage : ContentPage
    {
        public InspectSubCatPage()
        {
            // Hides the standard navigation bar when pushed inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            // Loads the page layout from the XAML markup file.
            InitializeComponent();
        }
    }
}
