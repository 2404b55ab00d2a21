/*
 * Builds the view from XAML, then widens the select-all button only when the app is in Spanish on
 * a non-tablet device, using the variables service from Splat's locator.
 */
using SafetyTraining.Helpers;
using SafetyTraining.Services;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsersContent : ContentView
    {
        private readonly IVariables _Variables;

        public UsersContent()
        {
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // Must follow InitializeComponent, which creates BtnSelectAll from the XAML.
            SetElementSize();
        }

        private void SetElementSize()
        {
            // In every other case the XAML width stays.
            if (_Variables.IsSpanish() && !_Variables.IsTablet())
            {
                BtnSelectAll.WidthRequest = 230;
            }
        }
    }
}
