/*
 * Xamarin.Forms page code-behind whose XAML is compiled at build time and loaded in the
 * constructor.
 */
using SafetyTraining.ViewModels;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingTrackingPage : ContentPage
    {
        public TrainingTrackingPage()
        {
            // Builds the XAML-declared controls, so named elements stay null until this call
            // returns.
            InitializeComponent();
        }
    }
}
