/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateNewPage : ContentPage
    {
        public CreateNewPage()
        {
            // Builds the XAML-defined controls before anything uses them.
            InitializeComponent();
        }
    }
}
