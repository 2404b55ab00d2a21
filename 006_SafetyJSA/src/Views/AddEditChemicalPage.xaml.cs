/*
 * Xamarin.Forms page whose layout comes from compiled XAML; its constructor only loads that
 * markup.
 */
using SafetyJSA.ViewModels.Chemical;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditChemicalPage : ContentPage
    {
        public AddEditChemicalPage()
        {
            // Builds the controls declared in XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
