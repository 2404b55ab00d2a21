using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            // Builds the XAML tree, including the HomeViewModel binding context and page-event
            // commands.
            InitializeComponent();
        }
    }
}
