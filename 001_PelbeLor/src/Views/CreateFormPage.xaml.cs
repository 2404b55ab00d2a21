/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;
namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateFormPage : Xamarin.Forms.ContentPage
    {
        public CreateFormPage()
        {
            // Creates the controls declared in the XAML; the page does nothing else on
            // construction.
            this.InitializeComponent();
        }
    }
}
