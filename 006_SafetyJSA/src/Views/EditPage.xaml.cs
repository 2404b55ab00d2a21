/*
 * Code-behind for a Xamarin.Forms page with compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPage : ContentPage
    {
        public EditPage()
        {
            // Builds the controls declared in the XAML; use them only after this call.
            InitializeComponent();
        }
    }
}
