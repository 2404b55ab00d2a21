/*
 * Page whose Falltips button hands a PDF address to Xamarin.Essentials Launcher, which opens it
 * outside the app.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyJSA
{
    public partial class FallProtectionFAQPage : ContentPage
    {
        public FallProtectionFAQPage() : base()
        {
            InitializeComponent();
            // The lambda awaits the launch, and no exception from it is caught here.
            Falltips.Clicked += async (s,e) =>
            await Launcher.OpenAsync(new Uri("https://safety.example/wp-content/uploads/sites/25/2021/04/26022021_PSM-Fall-Infographic_Quickreference_Final.pdf"));

            // Set after InitializeComponent.
            Title = "Fall Protection FAQ";
        }
    }
}
