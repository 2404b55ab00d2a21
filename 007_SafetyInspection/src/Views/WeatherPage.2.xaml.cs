using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class WeatherPage : ContentPage
    {
        public WeatherPage()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent ();
        }

    }
}
