/*
 * Code-behind for a Xamarin.Forms page that loads its XAML layout and widens the add-hazard button
 * when the shared variables service reports Spanish on a phone.
 */
using SafetyJSA.Helpers;
using SafetyJSA.ViewModels.Tasks;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditHazardsPage : ContentPage
    {
        private readonly IVariables _Variables;
        public AddEditHazardsPage()
        {
            _Variables = Locator.Current.GetService<IVariables>();

            InitializeComponent();

            // Runs after InitializeComponent, because BtnHazardAdd exists only once the XAML is
            // loaded.
            SetElementSize();
        }

        private void SetElementSize()
        {
            //Button
            if (_Variables.IsSpanish() && !_Variables.IsTablet())
            {
                // In every other case the button keeps its width from the XAML.
                BtnHazardAdd.WidthRequest = 120;
            }
        }
    }
}
