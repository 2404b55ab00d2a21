/*
 * Resizes the three offline-content buttons when the app reports Spanish: wider on tablets than on
 * phones, and taller on Android phones; other languages keep the XAML sizes.
 */
#pragma warning disable XC0016 // Illegal type

using SafetyJSA.Helpers;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadContent : ContentView
    {
        /// <summary>
        /// Resolved from the Splat locator while the view is being constructed, so it must be
        /// registered before this view is created.
        /// </summary>
        readonly IVariables _Variables = Splat.Locator.Current.GetService<IVariables>();

        public DownloadContent()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the named buttons exist only after the XAML
            // loads.
            SetElementSize();
        }

        private void SetElementSize()
        {
            if (_Variables.IsSpanish()) //Text is larger in these languages
            {
                if (_Variables.IsTablet())
                {
                    BtnDownloadOfflineDatabases.WidthRequest = 530;
                    BtnJSAsOffline.WidthRequest = 530;
                    BtnDeleteAllOfflineJSAs.WidthRequest = 530;
                }
                else
                {
                    BtnDownloadOfflineDatabases.WidthRequest = 320;
                    BtnJSAsOffline.WidthRequest = 320;
                    BtnDeleteAllOfflineJSAs.WidthRequest = 320;
                }

                string platform = DeviceInfo.Platform.ToString();
                // For example, Spanish on an Android phone gives width 320 and height 60, while an
                // Android tablet gets width 530 and keeps its XAML height.
                if (!string.IsNullOrEmpty(platform) && platform.ToLower() == "android" && !_Variables.IsTablet()) //Android
                {
                    BtnDownloadOfflineDatabases.HeightRequest = 60;
                    BtnJSAsOffline.HeightRequest = 60;
                    BtnDeleteAllOfflineJSAs.HeightRequest = 60;
                }
            }
        }
    }
}
