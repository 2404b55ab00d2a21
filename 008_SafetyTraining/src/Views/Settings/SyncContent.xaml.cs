/*
 * Sizes the sync button of a settings view: when IsSpanish holds, its width is set by the tablet
 * check, and Android phones also get a taller button; otherwise the XAML sizes stay.
 */
using System;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncContent : ContentView
    {
        private readonly IVariables _Variables;
        public SyncContent()
        {
            // Resolved before SetElementSize runs, since that method calls it.
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            SetElementSize();
        }

        private void SetElementSize()
        {
            if (_Variables.IsSpanish())
            {
                if (_Variables.IsTablet())
                {
                    BtnSyncTrainingCloud.WidthRequest = 550;
                }
                else
                {
                    BtnSyncTrainingCloud.WidthRequest = 320;
                }
                // Platform is compared as lowercase text, so only an Android non-tablet gets
                // height 60.
                var currentPlatform = DeviceInfo.Platform.ToString();
                if (!string.IsNullOrEmpty(currentPlatform) && currentPlatform.ToLower() == "android" &&
                !_Variables.IsTablet())
                {
                    BtnSyncTrainingCloud.HeightRequest = 60;
                }
            }
        }
    }
}
