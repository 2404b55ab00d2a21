/*
 * A page where the user picks between a free and a paid mode, and where tapping contact and policy
 * labels opens a dialer, mail client or browser. Its shared services come from the Splat locator
 * when the page is built. Cancel and free-mode taps only leave the page.
 * ProcessUsersApplePayEventHttp posts purchase-event details to the server and stores a
 * one-character reply as the app mode.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using Splat;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Essentials;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InAppUpgradePage : ContentPage
    {

        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private string _fullModeProductId = "com.fenribex.safetyreports.standardMonthly";

        public InAppUpgradePage()
        {
            InitializeComponent();

            // The services are resolved here rather than passed in, so they must already be
            // registered with the locator when this page is created.
            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            // The task from Launcher.OpenAsync is not awaited, so each tap handler returns at
            // once.
            CallLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>

            {
                Launcher.OpenAsync("tel:5550100123");
            })
            });

            EmailLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>

                {
                    Launcher.OpenAsync(new Uri("mailto:sales@vendor.example"));
                })
            });

            PrivacyLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
                {
                    Launcher.OpenAsync(new Uri("http://www.vendor.example/docs/privacy-policy.pdf"));
                })
            });

            TermsLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
                {
                  Launcher.OpenAsync(new Uri("http://www.vendor.example/docs/terms-of-use.pdf"));
                })
            });

            // The free-plan section is shown only on iOS and hidden on every other platform.
            if (Device.RuntimePlatform == Device.iOS)
                FreeStack.IsVisible = true;
            else
                FreeStack.IsVisible = false;
        }

        protected override async void OnAppearing()
        {
        }

        /// <summary>
        /// Cancel just pops this page off the main page's navigation stack and sends nothing to the
        /// server.
        /// </summary>
        async void CancelCommand(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Choosing free mode behaves the same as cancel here and leaves AppMode as it was.
        /// </summary>
        async void FreeModeCommand(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        async void FullModeCommand(object sender, EventArgs e)
        {
        }

        async Task ProcessUsersApplePayEventHttp(string mode, string applePay, string eventResponse, string receipts )
        {
            // The form fields include the device UUID and user id from the shared variables, along
            // with the caller's purchase and event texts.
            var postData = new Dictionary<string, string>
            {
                {"syskey", "YOUR_SYSKEY"},
                {"uuid", _Variables.UUID},
                {"userid", _Variables.Userid},
                {"mode", mode},
                {"applePay", applePay },
                {"eventResponse", eventResponse},
                {"receipts", receipts }
            };

            using (var httpClient = new HttpClient())
            {
                string response = await _RestService.PostWebServiceAsync($"{_Variables.GetServerDomain()}/loginserv.asmx/ProcessUsersApplePayEvent", postData);
                // This strips line breaks, so a reply of "F\r\n" becomes "F" and passes the length
                // check.
                response = response.Replace("\r\n", "");
                // Only a one-character reply is taken as a mode, so a longer reply leaves AppMode
                // unchanged. A single character other than "F" or "B" is still stored but shows no
                // alert.
                if (response.Length == 1)
                {
                    _Variables.AppMode = response;
                    if (response == "F")
                    {
                        await _DialogService.DisplayAlert("Notification", "Your account has been switched to Full mode", "OK");
                    }
                    else if (response == "B")
                    {
                        await _DialogService.DisplayAlert("Notification", "Your account has been switched to Free mode", "OK");
                    }
                }
            }

        }
    }
}
