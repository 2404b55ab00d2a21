/*
 * Xamarin.Forms page code-behind that widens BtnPrevCmplt to 280 when the saved language is
 * Spanish on an Android device that is not a tablet.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompleteFormPage : ContentPage
    {
        public CompleteFormPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates BtnPrevCmplt from the XAML.
            SetElementSize();
        }

        private void SetElementSize()
        {
            string idiom = Xamarin.Essentials.DeviceInfo.Idiom.ToString().ToLower();
            string platform = Xamarin.Essentials.DeviceInfo.Platform.ToString().ToLower();
            string cultureString = Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null);

            // With no saved language, Get returns null, so the button keeps its XAML width.
            if (cultureString != null && cultureString == "es" && platform == "android" && idiom != "tablet")
            {
                BtnPrevCmplt.WidthRequest = 280d;
            }
        }

    }
}
