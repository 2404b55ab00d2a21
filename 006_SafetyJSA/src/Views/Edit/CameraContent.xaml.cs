/*
 * Code-behind for a view built from markup that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraContent : ContentView
    {
        public CameraContent()
        {
            // Builds the controls declared in the markup; anything named there is null before this
            // call.
            InitializeComponent();
        }
    }
}
