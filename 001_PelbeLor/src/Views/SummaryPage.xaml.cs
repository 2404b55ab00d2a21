/*
 * Builds the summary page from its XAML and, when the stored language preference is Spanish on a
 * non-tablet Android or iOS device, widens the start-new button to 160 units.
 */
using PelbeLor.Helpers;
using PelbeLor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryPage : ContentPage
    {
        public SummaryPage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because BtnStartNew is only assigned once the
            // XAML is loaded.
            SetElementSize();
        }

        private void SetElementSize()
        {
            string deviceType = DeviceInfo.Idiom.ToString().ToLower();
            string platform = DeviceInfo.Platform.ToString().ToLower();
            // With no stored preference this is null, so the button keeps its XAML width.
            string? culture = Preferences.Get("UserPreferedLanguage", null);

            if (culture != null)
            {
                if (culture == "es")
                {
                    if (platform == "android")
                    {
                        // Any idiom other than tablet, such as phone, gets the wider button.
                        if (deviceType != "tablet")
                        {
                            this.BtnStartNew.WidthRequest = 160;
                        }
                    }
                    else if (platform == "ios")
                    {
                        if (deviceType != "tablet")
                        {
                            this.BtnStartNew.WidthRequest = 160;
                        }
                    }
                }
            }
        }
    }
}
