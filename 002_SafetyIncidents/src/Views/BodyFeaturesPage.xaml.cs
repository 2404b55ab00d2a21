/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BodyFeaturesPage : ContentPage
    {
        public BodyFeaturesPage()
        {
            // Builds the XAML-defined controls, which must exist before any code uses them.
            InitializeComponent();
        }
    }
}
