/*
 * Content page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditTrainingPage : ContentPage
    {
        public AddEditTrainingPage()
        {
            // Without this call the page stays empty.
            InitializeComponent();
        }
    }
}
