/*
 * Helps a user who cannot sign in: it posts an entered email address to a login-help endpoint and
 * reports the server's reply in an alert, opens the device mail composer addressed to a support
 * mailbox, or returns to the login route. Services come from the Splat locator, and the
 * constructor sizes the buttons for Spanish text and Android before the page is shown.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;

using Newtonsoft.Json;

using SafetyJSA.LocalizationResources;
using SafetyJSA.Services;

using Splat;

namespace SafetyJSA.Views
{
    public partial class LoginAssistance : ContentPage
    {
        readonly IRoutingService _Routing;
        /// <summary>
        /// Resolved as a field initializer, so it is set before the constructor body calls
        /// SetElementSize, which reads it.
        /// </summary>
        IVariables vari = Locator.Current.GetService<IVariables>();

        public LoginAssistance()
        {
            InitializeComponent();
            _Routing = Locator.Current.GetService<IRoutingService>();
            // Must follow InitializeComponent, because it sets properties on the buttons named in
            // XAML, which are only assigned there.
            SetElementSize();
        }
        async void OnDismissButtonClicked(object sender, EventArgs args)
        {
            await _Routing.NavigateTo($"///login");
        }
        async void EmailMyCredentialsCommand(object sender, EventArgs e)
        {            
            // Blank or whitespace-only input only shows an alert, and no request is sent.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.EmailRequiredMsg,
                                                                AppResources.BtnOK);
            }
            else
            {
                RestService request = new RestService(null, null);
                Dictionary<string, string> pairs = new Dictionary<string, string>();
                pairs["email"] = EmailEntry.Text;
                string result = await request.PostWebServiceAsync(RestService.LoginHelpUrl, pairs);

                // An empty or whitespace reply is treated as a server failure, and the handler
                // stops here.
                if(String.IsNullOrWhiteSpace(result))
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.EmailServerErrorMsg, AppResources.BtnOK);
                    return;
                }
                // The reply body is a JSON string literal, so it is deserialized to a plain
                // string, and then every literal "/g" is removed before comparing.
                string emailResult = JsonConvert.DeserializeObject<string>(result);
                emailResult = emailResult.Replace(@"/g", "");
                
                // Three outcomes: exactly "Success-Verification" shows the verification message,
                // any other value except "error" counts as sent, and "error" means not found. Only
                // the first two clear the entry; after "error" the address is kept so the user can
                // correct it.
                if(emailResult == "Success-Verification")
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.EmailSuccessVerificationMsg, AppResources.BtnOK);
                    EmailEntry.Text = "";
                }
                else if(emailResult != "error")
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.EmailSentMsg, AppResources.BtnOK);
                    EmailEntry.Text = "";
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.TitleNotification, AppResources.EmailNotFoundMsg, AppResources.BtnOK);
                }               
            }
        }
        async void EmailMyCredentialsCommandTwo(object sender, EventArgs e)
        {
            try
            {
                List<String> toString = new List<String>(new String[] { "support@helpdesk.example" });
                var message = new EmailMessage
                {
                    Subject = "Forms App Login Assistance",
                    Body = "",
                    To = toString,
                };
                // Both catch blocks swallow their exception, so if no composer can open, the user
                // sees no message.
                await Email.ComposeAsync(message);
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
        void SetElementSize()
        {
            string platform = Xamarin.Essentials.DeviceInfo.Platform.ToString();            

            // Spanish labels get wider buttons: 550 on tablets and 320 otherwise, and non-tablet
            // Android devices also get a height of 60.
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

                    if (!string.IsNullOrEmpty(platform) && platform.ToLower() == "android" && !vari.IsTablet())
                    {
                        BtnEmailMyCredentials.HeightRequest = 60;
                        BtnEmailSupport.HeightRequest = 60;
                    }
                }
            }
            // On Android the first button's text is upper-cased whatever the language; the support
            // button keeps its XAML text.
            if (!string.IsNullOrEmpty(platform) && platform.ToLower() == "android")
            {
                BtnEmailMyCredentials.Text = AppResources.BtnEmailMyCredentials.ToUpper();
            }
        }      
    }
}
