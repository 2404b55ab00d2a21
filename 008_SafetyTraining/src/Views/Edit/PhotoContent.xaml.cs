/*
 * A Xamarin.Forms view whose layout comes entirely from its compiled XAML markup.
 */
using SafetyTraining.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoContent : ContentView
    {
        public PhotoContent()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
