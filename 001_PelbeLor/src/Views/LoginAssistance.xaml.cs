/*
 * A modal page that helps a user who cannot log in. Closing pops the modal. One handler posts the
 * typed email to the login-help endpoint and picks an alert from the reply. Another opens the
 * device mail composer with a preset subject. Alerts are shown on the application's main page, not
 * on this page.
 */
using PelbeLor.Helpers;
using PelbeLor.LocalizationResources;
using PelbeLor.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginAssistance : ContentPage
    {
        /// <summary>
        /// Resolved from the Splat service locator when the page is constructed, before the
        /// constructor body runs.
        /// </summary>
        IVariables vari = Splat.Locator.Current.GetService<IVariables>();

        public LoginAssistance()
        {
            InitializeComponent();
        }

        private async void OnDismissButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PopModalAsync();
        }

        private async void EmailMyCredentialsCommand(object sender, EventArgs e)
        {
            // Whitespace-only input counts as empty, so no request is sent.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessageEnterEmail, AppResources.AlertBtnOK);
            }
            else
            {
                RestService rest = new RestService(null, null);

                var parameterACAtype = new Dictionary<string, string>
                {
                    { "email", EmailEntry.Text }
                };

                // The form body has a single field, keyed "email".
                var json_string = await rest.PostWebServiceAsync(RestService.LoginHelpUrl, parameterACAtype);
                // An empty or whitespace reply is read as the request failing, and the user is
                // asked to check the connection.
                if (string.IsNullOrWhiteSpace(json_string))
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessageCheckDeviceonline, AppResources.AlertBtnOK);
                else
                {
                    // The reply is a JSON-encoded string, so "\"error\"" becomes error; every "/g"
                    // is then removed before the exact, case-sensitive comparisons below.
                    string res = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(json_string);
                    res = res.Replace("/g", "");

                    if (res == "Success-Verification")
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessageVerificationEmail, AppResources.AlertBtnOK);
                        EmailEntry.Text="";
                    }
                    else if (res != "error")
                    {
                        // Any reply other than the two checked literals counts as sent. The entry
                        // is cleared only on the two success paths, so after "error" the user can
                        // correct the address.
                        await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessageEmailSent, AppResources.AlertBtnOK);
                        EmailEntry.Text = "";

                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessageEmailNotFound, AppResources.AlertBtnOK);
                    }
                }
            }
        }

        private async void EmailMyCredentialsCommandTwo(object sender, EventArgs e)
        {
            try
            {
                var recipients = new List<string> { "support@forms-help.example" };
                // Any failure to open a mail app is caught below and not shown, so the user gets
                // no feedback.
                await Xamarin.Essentials.Email.ComposeAsync(new Xamarin.Essentials.EmailMessage
                {
                    Subject = "Forms App Login Assistance",
                    Body = "",
                    To = recipients
                });
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
            }
            catch (Exception)
            {
                // Some other exception occurred
            }
        }
    }
}
