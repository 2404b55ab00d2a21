/*
 * Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using SafetyJSA.ViewModels.PPE;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditPPEPage : ContentPage
    {
        public AddEditPPEPage()
        {
            // Builds the controls declared in XAML; they do not exist before this call.
            InitializeComponent();
        }
    }
}
