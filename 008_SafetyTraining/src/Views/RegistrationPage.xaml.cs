/*
 * Code-behind for a Xamarin.Forms content page whose layout comes entirely from its XAML, compiled
 * at build time.
 */
using SafetyTraining.Models;
using SafetyTraining.Services;
using SafetyTraining.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
