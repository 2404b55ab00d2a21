/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
namespace SafetyJSA.Views.Edit
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureContent : ContentView
    {
        ///// <summary>
        ///// View constructor.
        ///// </summary>
        public SignatureContent()
        {
            // Builds the XAML-defined child elements, which are unset before this call.
            InitializeComponent();
        }
    }
}
