/*
 * Loads the settings view from XAML, then widens the update-meeting button to 300 when the located
 * variables service reports Spanish on a non-tablet device.
 */
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views.Edit {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsContent : ContentView {
        
        private readonly IVariables _Variables;

        public SettingsContent () {
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            this.InitializeComponent ();
            // Must follow InitializeComponent, which creates BtnUpdateMeeting from the XAML.
            SetElementSize();
        }

        private void SetElementSize()
        {
            // In every other case the button keeps the width set in XAML.
            if (_Variables.IsSpanish() && !_Variables.IsTablet())
            {
                BtnUpdateMeeting.WidthRequest = 300;
            }
        }
    }
}
