/*
 * Code-behind for a Xamarin.Forms page that, after its XAML loads, widens the add-employee button
 * when the stored language preference is "es" on a non-tablet device.
 */
using Sri.Xamarin.Converters;
using SafetyTraining.ViewModels;
using SafetyTraining.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Sri.Xamarin.Controls;
using Splat;

namespace SafetyTraining.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManageUsersPage : ContentPage
	{
        readonly IVariables _Variables;

		public ManageUsersPage()
		{
            // Resolved from the Splat locator before sizing runs, because SetElementSize needs it
            // for the tablet check.
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // Must follow InitializeComponent, since BtnAddNewEmployee exists only once the XAML
            // is loaded.
            SetElementSize();
        }

        //method responsible to set element size bases on platform
        private void SetElementSize()
        {
            if (DeviceInfo.Platform != DevicePlatform.Unknown)
            {
                //Setting language prefered button size changes
                if (Preferences.Get("UserPreferedLanguage", null) != null && Preferences.Get("UserPreferedLanguage", null) == "es"
                    && !_Variables.IsTablet())
                {
                    BtnAddNewEmployee.WidthRequest = 300;
                }
            }
        }
    }
}
