/*
 * Code-behind for a login-help page. The constructor resolves services from the Splat locator and
 * makes two buttons taller on Android when a non-English language preference is stored. The
 * dismiss handler routes back to login. One email handler posts the typed address to a web service
 * and picks an alert from the reply. The other opens the device mail composer with a preset
 * subject and recipient.
 */
using PelvoLor.Helpers;
using PelvoLor.Resources;
using PelvoLor.Services;
using PelvoLor.Services.Routing;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using static Xamarin.Forms.ScrollView;
using Splat;

namespace PelvoLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginAssistance
    {
        /// <summary>
        /// Resolved during field initialization, before the constructor body runs, so it is ready
        /// for the language check and for building RestService.
        /// </summary>
        IVariables vari = Locator.Current.GetService<IVariables>();
        int maxHeight = 60;
        private readonly IRoutingService _Routing;

        public LoginAssistance()
        {
            InitializeComponent();
            _Routing = Locator.Current.GetService<IRoutingService>();
            // Preferences.Get returns the null default when the key was never stored, so without a
            // saved choice the buttons keep their XAML heights.
            var language = Preferences.Get("UserPreferedLanguage", null);
            if (DeviceInfo.Platform == DevicePlatform.Android && !vari.IsEnglish() && language != null)
            {
                BtnEmailCredential.HeightRequest = maxHeight;
                BtnEmailSupport.HeightRequest = maxHeight;
            }
        }

        async void OnDismissButtonClicked(object sender, EventArgs args)
        {
            await _Routing.NavigateTo("///login");
        }

        async void EmailMyCredentialsCommand(object sender, EventArgs e)
        {

            // A blank or whitespace-only entry only shows a prompt and sends no request.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await App.Current.MainPage.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertPleaseEnterEmail, AppResources.LableOk);
            }
            else
            {
                RestService _restService = new RestService(vari, null);
                Dictionary<string, string> Values = new Dictionary<string, string>();
                Values.Add("email", EmailEntry.Text);

                // The reply is read as a JSON string, then "/g" is stripped before comparing:
                // "Success-Verification" asks the user to verify the account, "error" means not
                // found, and any other text counts as a sent email.
                string results = JsonConvert.DeserializeObject<string>(await _restService.PostWebServiceAsync("https://login.company.example/Observations.asmx/LoginHelp", Values));
                results = results.Replace("/g", "");
                if (results == "Success-Verification")
                {
                    await App.Current.MainPage.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMsgVerifyAccount, AppResources.LableOk);
                    EmailEntry.Text = "";
                }
                else if (results != "error")
                {
                    await App.Current.MainPage.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertSentEmail, AppResources.LableOk);
                    EmailEntry.Text = "";
                }
                else
                {
                    // The entry is kept here so the user can correct the address.
                    await App.Current.MainPage.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertEmailNotFound, AppResources.LableOk);
                }
            }
        }

        async void EmailMyCredentialsCommandTwo(object sender, EventArgs e)
        {

            try
            {
                var message = new EmailMessage
                {
                    Subject = "Obs App Login Assistance",
                    Body = "",
                    To = new List<string> { "support@company.example" }
                };
                // Opens the platform mail app. Both catch blocks do nothing, so an unsupported
                // device shows the user no message.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
            }
            catch (Exception ex)
            {
                // Some other exception occurred
            }
        }

    }
}
