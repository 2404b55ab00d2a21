/*
 * Declares a Xamarin.Forms content page whose XAML markup is compiled into the assembly at build
 * time.
 */
namespace SafetyJSA.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class EditSingleSignaturePage : ContentPage {
        
        public EditSingleSignaturePage() {
            // Loads the page's XAML-defined content; without this call the page shows nothing.
            this.InitializeComponent();
        }
    }
}
