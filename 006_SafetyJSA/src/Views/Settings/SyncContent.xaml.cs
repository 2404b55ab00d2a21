/*
 * Builds a settings view that widens its sync button to 320 when the IVariables service from the
 * Splat locator reports Spanish on a non-tablet device.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Sri.Xamarin.Controls;
using Splat;

namespace SafetyJSA.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncContent : ContentView
    {
        IVariables _Variables;

        public SyncContent()
        {
            _Variables = Locator.Current.GetService<IVariables>();

            InitializeComponent();

            // Runs after InitializeComponent, which creates BtnSyncJSACloud from the XAML.
            SetElementSize();
        }

        private void SetElementSize()
        {
            // In every other case the button keeps its XAML width.
            if (_Variables.IsSpanish() && !_Variables.IsTablet())
            {
                BtnSyncJSACloud.WidthRequest = 320;
            }
        }
    }
}
