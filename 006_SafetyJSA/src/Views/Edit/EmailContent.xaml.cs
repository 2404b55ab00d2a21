/*
 * Sets the size and label of the two document buttons once, when the view is built, using the
 * language and device-type flags from the Splat service locator and the platform reported by
 * Xamarin.Essentials.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Splat;

using SafetyJSA.Views.Edit;
using SafetyJSA.LocalizationResources;

namespace SafetyJSA.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailContent : ContentView
    {
        /// <summary>
        /// Resolved from the Splat locator in the constructor and read only by SetElementSize.
        /// </summary>
        private readonly IVariables _Variables;
        public EmailContent()
        {
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();

            // Must follow InitializeComponent, because the buttons it sizes are created there.
            SetElementSize();
        }


        private void SetElementSize()
        {
            string deviceOS = DeviceInfo.Platform.ToString();

            // Widths change only for Spanish: 550 on tablets, 320 on phones.
            if (_Variables.IsSpanish())
            {
                if (_Variables.IsTablet())
                {
                    BtnPreviewJSADocument.WidthRequest = 550;
                    BtnEmailJSADocument.WidthRequest = 550;
                }
                else
                {
                    BtnPreviewJSADocument.WidthRequest = 320;
                    BtnEmailJSADocument.WidthRequest = 320;

                    if (!string.IsNullOrEmpty(deviceOS) && deviceOS.ToLower() == "android" && !_Variables.IsTablet())
                    {
                        // Android phones in Spanish also get a taller email button.
                        BtnEmailJSADocument.HeightRequest = 60;
                    }
                }
            }

            // This holds in every language: the email label is reloaded from the localized
            // resources in upper case.
            if (!string.IsNullOrEmpty(deviceOS) && deviceOS.ToLower() == "android")
            {
                BtnEmailJSADocument.Text = AppResources.BtnEmailJSADocument.ToUpper();
            }
        }
    }
}
