/*
 * Code-behind for a Xamarin.Forms page: it resolves IVariables through Splat, loads the XAML, then
 * widens BtnControlAdd for Spanish on non-tablet devices.
 */
using SafetyJSA.Helpers;
using SafetyJSA.ViewModels.Tasks;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditControlsPage : ContentPage
    {
        private readonly IVariables _Variables;

        public AddEditControlsPage()
        {
            //get current settings
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // Must run after InitializeComponent, which assigns BtnControlAdd.
            SetElementSize();

        }

        /// <summary>
        /// Set Element's Size
        /// </summary>
        private void SetElementSize()
        {
            // Any other case keeps the width the XAML gives.
            if (_Variables.IsSpanish() && _Variables.IsTablet() == false)
                BtnControlAdd.WidthRequest = 120;


        }
    }
}
