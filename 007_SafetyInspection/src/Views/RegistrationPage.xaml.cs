/*
 * Xamarin.Forms content page whose layout comes from its XAML, compiled because of the attribute
 * below.
 */
namespace SafetyInspection.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : global::Xamarin.Forms.ContentPage {
        
        public RegistrationPage() {
            // Builds the page from its XAML, so its declared controls exist only after this call.
            this.InitializeComponent();
        }
    }
}
