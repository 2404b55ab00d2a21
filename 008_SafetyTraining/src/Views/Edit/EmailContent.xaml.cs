/*
 * Widens the email-report button on Spanish, non-tablet devices and, on Android, also shows its
 * localized label in upper case.
 */
using System;
using Splat;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Models.Enums;
using SafetyTraining.Views.Edit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailContent
    {
        private readonly IVariables _Variables;

        public EmailContent()
        {
            // Resolved before InitializeComponent, because SetElementSize reads it.
            _Variables = Locator.Current.GetService<IVariables>();

            InitializeComponent();
            // Must follow InitializeComponent, which creates BtnEmailReport.
            SetElementSize();
        }

        private void SetElementSize()
        {
            if (_Variables.IsSpanish() && !_Variables.IsTablet())
            {
                var platform = DeviceInfo.Platform.ToString();
                if (_Variables.IsSpanish() && !_Variables.IsTablet())
                {
                    BtnEmailReport.WidthRequest = 320;
                }

                // The platform is matched through its lowercased string form, so only a device
                // reporting Android gets the upper-case label.
                if (!string.IsNullOrEmpty(platform) && platform.ToLower() == "android")
                {
                    BtnEmailReport.Text = LocalizationResources.AppResources.BtnEmailReport.ToUpper();
                }
            }
        }
    }
}
