/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from XAML and which adds no
 * behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyTraining.Models;


namespace SafetyTraining.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSingleSignaturePage : ContentPage
    {
        public EditSingleSignaturePage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
