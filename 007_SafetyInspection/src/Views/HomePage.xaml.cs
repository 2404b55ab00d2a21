using SafetyInspection.Data;
using SafetyInspection.Services;
using SafetyInspection.ViewModels;

using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Opened as the full-screen home screen.
        /// </summary>
        public HomePage()
        {
            // Hides the navigation bar so the home screen fills the whole display.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
