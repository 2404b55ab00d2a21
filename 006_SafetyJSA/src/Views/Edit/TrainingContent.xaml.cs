using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ServiceModel;
using SafetyJSA.API;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Essentials;
using Sri.Xamarin.Controls;
using Splat;

namespace SafetyJSA.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingContent : ContentView
    {
        /// <summary>
        /// The service is resolved when the view is created, so IVariables must be registered with
        /// Splat first.
        /// </summary>
        private readonly IVariables _Variables = Locator.Current.GetService<IVariables>();

        public TrainingContent()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because the buttons it resizes are created
            // from the XAML and are null before that.
            SetElementSize();
        }

        private void SetElementSize()
        {
            // Only Spanish gets new sizes; other languages keep the widths and heights set in the
            // XAML.
            if(_Variables.IsSpanish())
            {
                var platform = DeviceInfo.Platform.ToString();

                if (_Variables.IsTablet())
                {
                    PreviewButton.WidthRequest = 550;
                    EmailButton.WidthRequest = 550;

                    BtnUpdateJSA.WidthRequest = 550;
                    CloneButton.WidthRequest = 550;
                    BtnDeleteJSA.WidthRequest = 550;
                }
                else
                {
                    PreviewButton.WidthRequest = 320;
                    EmailButton.WidthRequest = 320;

                    BtnUpdateJSA.WidthRequest = 320;
                    CloneButton.WidthRequest = 320;
                    BtnDeleteJSA.WidthRequest = 320;

                    // DeviceInfo.Platform is turned into a string and compared in lower case, so
                    // the check matches "Android" whatever its casing.
                    if (!String.IsNullOrEmpty(platform) && platform.ToLower() == "android" && !_Variables.IsTablet())
                    {
                        EmailButton.HeightRequest = 60;
                    }
                }
            }
        }
    }
}
