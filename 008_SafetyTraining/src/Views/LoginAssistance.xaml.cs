/*
 * A login-help page: the user enters an email, the page posts it to a login-help web service and
 * shows an alert chosen from the reply, and a second handler opens the device mail composer to a
 * fixed support recipient. Dismissing navigates to the login route. Button sizes and text are
 * adjusted once at construction from the language, the device form factor and the platform.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using Splat;
using Xamarin.Forms.Xaml;
using SafetyTraining.Services;
using Xamarin.Essentials;
using Newtonsoft.Json;
using SafetyTraining.LocalizationResources;

namespace SafetyTraining.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginAssistance : ContentPage
    {
        private readonly IRoutingService _Routing;
        /// <summary>
        /// Resolved through the Splat locator as the field initializes, which is before the
        /// constructor body runs, so SetElementSize can use it.
        /// </summary>
        IVariables vari = Locator.Current.GetService<IVariables>();
        public LoginAssistance()
        {
            // Must run before SetElementSize, because that method sets properties on buttons named
            // in the XAML.
            InitializeComponent();
            _Routing = Locator.Current.GetService<IRoutingService>();
            SetElementSize();
        }

        private async void OnDismissButtonClicked(object sender, EventArgs args)
        {
            await _Routing.NavigateTo("///login");
        }

        private async void EmailMyCredentialsCommand(object sender, System.EventArgs e)
        {

            // A blank or whitespace-only entry stops here, before any network call.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.RequiredEmailMsg, AppResources.BtnOK);
            }
            else
            {
                RestService restService = new RestService(null, null);
                Dictionary<string, string> valDict1 = new Dictionary<string, string>{
                    {"email", EmailEntry.Text}};

                var result = await restService.PostWebServiceAsync(RestService.LoginHelpUrl, valDict1);
                // An empty or whitespace reply is treated as a connectivity failure.
                if (string.IsNullOrWhiteSpace(result))
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.InternetErrorMsg, AppResources.BtnOK);
                    return;
                }
                // The reply is a JSON-encoded string, and every "/g" is removed before comparing.
                // A reply of "\"error\"" deserializes to error and reaches the last branch. Only
                // the two success branches clear the entry, so the user can correct an address
                // that was not found.
                string val1 = JsonConvert.DeserializeObject<string>(result);
                val1 = val1.Replace("/g", "");
                if (val1 == "Success-Verification")
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.SuccessVerificationMsg, AppResources.BtnOK);
                    EmailEntry.Text = "";
                }
                else if (val1 != "error")
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.EmailSentMsg, AppResources.BtnOK);
                    EmailEntry.Text = "";
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.EmailCouldNotFoundMsg, AppResources.BtnOK);
                    return;
                }
            }

        }

        /// <summary>
        /// Opens the composer with a fixed recipient, a fixed subject and an empty body. Every
        /// exception, including an unsupported feature, is caught with no alert shown.
        /// </summary>
        private async void EmailMyCredentialsCommandTwo(object sender, System.EventArgs e)
        {
            try
            {
                var recipients = new List<string> { "support@vendor.example" };
                var emailsub = "Training App Login Assistance";
                var emailbody = "";
                var message = new EmailMessage
                {
                    Subject = emailsub,
                    Body = emailbody,
                    To = recipients,
                };

                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (Exception)
            {
            }
        }

        private void SetElementSize()
        {

            // Compared later in lower case against "android".
            String myDeviceType = DeviceInfo.Platform.ToString();


            // Only Spanish changes the sizes: tablets get a width of 550, and other devices get
            // 320, plus a height of 60 on Android. Other languages keep the XAML sizes.
            if (vari.IsSpanish())
            {
                if (vari.IsTablet())
                {
                    BtnEmailMyCredentials.WidthRequest = 550;
                    BtnEmailSupport.WidthRequest = 550;
                }

                else
                {
                    BtnEmailMyCredentials.WidthRequest = 320;
                    BtnEmailSupport.WidthRequest = 320;
                    if (!string.IsNullOrEmpty(myDeviceType) && myDeviceType.ToLower() == "android" && !vari.IsTablet())
                    {
                        BtnEmailMyCredentials.HeightRequest = 60;
                        BtnEmailSupport.HeightRequest = 60;
                    }
                }
            }


            // Applies in every language, and only to the credentials button.
            if (!string.IsNullOrEmpty(myDeviceType) && myDeviceType.ToLower() == "android")
            {
                BtnEmailMyCredentials.Text = AppResources.BtnEmailMyCredentials.ToUpper();

            }



        }
    }
}
