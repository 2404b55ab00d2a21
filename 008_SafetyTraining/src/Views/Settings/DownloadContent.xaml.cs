/*
 * Settings view that gets a shared variables service from the Splat locator, builds its XAML, then
 * resizes the offline-save button for Spanish on phones.
 */
using SafetyTraining.Helpers;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views.Settings {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadContent : ContentView {
        private readonly IVariables _Variables;

        public DownloadContent() {
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // This runs after InitializeComponent because the button only exists once the XAML is
            // loaded, and after the service lookup because the check reads it.
            SetElementSize();
        }

        private void SetElementSize() {
            if (_Variables.IsSpanish() && !_Variables.IsTablet()) {
                BtnSaveMeetingsOffline.WidthRequest = 330.0;
                BtnSaveMeetingsOffline.FontSize = 16.0;
            }
        }
    }
}
