/*
 * Lets a user get help signing in, either by posting the typed email address to the login-help web
 * endpoint or by opening the device mail composer addressed to support. The constructor builds the
 * XAML elements, sizes the buttons from the saved language preference, the platform and the device
 * idiom, and then resolves the routing service from the Splat locator. The server reply is read as
 * a JSON string and compared against fixed values to pick which localized alert to show. The
 * dismiss button routes back to the login page.
 */
using System;
using System.Collections.Generic;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Splat;

using Newtonsoft.Json;

using SafetyIncidents.Services;
using SafetyIncidents.LocalizationResources;


namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginAssistance : ContentPage
    {
        /// <summary>
        /// Assigned in the constructor after the buttons are sized; the dismiss handler depends on
        /// it having been resolved.
        /// </summary>
        private readonly IRoutingService _Routing = null;

        IVariables vari = Splat.Locator.Current.GetService<IVariables>();
        public LoginAssistance()
        {
            InitializeComponent();
            // Has to run after InitializeComponent, because it writes to the named buttons that
            // InitializeComponent creates.
            SetElementSize();
            _Routing = Locator.Current.GetService<IRoutingService>();
        }

        private async void OnDismissButtonClicked(object sender, EventArgs args)
        {
            await _Routing.NavigateTo("///login");
        }

        private async void EmailMyCredentialsCommand(object sender, EventArgs e)
        {
            // Blank or whitespace-only input shows an alert and returns without sending any
            // request.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await Application.Current.MainPage.DisplayAlert(
                    AppResources.AlertTitleNotification,
                    AppResources.AlertMessageNotification,
                    AppResources.DialogOK);
                return;
            }

            RestService service = new RestService(null,null);

            // The form sent to the login-help endpoint has one field, "email".
            Dictionary<string, string> Post = new Dictionary<string, string>
            {
                { "email", EmailEntry.Text }
            };

            var response = await service.PostWebServiceAsync(RestService.LoginHelpUrl, Post);
           
            // An empty or whitespace reply is treated as a communication failure, and the entry
            // text is kept.
            if (string.IsNullOrWhiteSpace(response))
            {
                await Application.Current.MainPage.DisplayAlert(
                     AppResources.AlertTitleNotification,
                     AppResources.AlertMessageCannotCommunicate,
                     AppResources.DialogOK);
                return;
            }
            
            // The reply is a JSON string literal, so a body such as "error" in quotes becomes the
            // bare text error; every "/g" is then removed before the comparisons below.
            string output = JsonConvert.DeserializeObject<string>(response);
            output = output.Replace("/g","");
            
            // The reply picks one of three outcomes: "Success-Verification" gives the verification
            // alert, any other value except "error" gives the sent-email alert, and "error" gives
            // the not-found alert. The entry is cleared only in the first two cases, so the
            // address stays for correction when it is not found.
            if (output == "Success-Verification")
            {
                await Application.Current.MainPage.DisplayAlert(
                    AppResources.AlertTitleNotification,
                    AppResources.AlertMessageVerificationEmail,
                    AppResources.DialogOK);
                EmailEntry.Text = "";
                return;
            }

            if (output != "error")
            {
                await Application.Current.MainPage.DisplayAlert(
                    AppResources.AlertTitleNotification,
                    AppResources.AlertMessageSentEmail,
                    AppResources.DialogOK);
                EmailEntry.Text = "";
                return;
            }
            
            if (output == "error")
            {
                await Application.Current.MainPage.DisplayAlert(
                    AppResources.AlertTitleNotification,
                    AppResources.AlertMessageEmailNotFound,
                    AppResources.DialogOK);
               
                return;
            }
        

        }

        /// <summary>
        /// Opens the platform mail composer with one fixed recipient, the localized subject and an
        /// empty body; the user finishes and sends the message there.
        /// </summary>
        private async void EmailMyCredentialsCommandTwo(object sender, EventArgs e)
        {
            try
            {
                List<string> _ToList = new List<string> { "support@helpdesk.example" }; 

                var message = new EmailMessage
                {
                    Subject = AppResources.LblSubject,
                    Body = "",
                    To = _ToList
                };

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

        /// <summary>
        /// Idiom and platform are lower-cased so they can match the literal "tablet", "android" and
        /// "ios". When the saved language is "es", both buttons get widths by platform and idiom;
        /// in every other case only the credentials button is sized, by idiom alone.
        /// </summary>
        private void SetElementSize()
        {
            var device = DeviceInfo.Idiom.ToString().ToLower();
            var platform = DeviceInfo.Platform.ToString().ToLower();
            string local = Preferences.Get("UserPreferedLanguage", null);
            
            if ((local != null) && (local == "es"))
            {
                // With Spanish chosen on a platform other than android or ios, neither case
                // matches and the XAML sizes stay as they are.
                switch (platform)
                {
                    case "android":
                        {
                            if (device == "tablet")
                            {
                                BtnEmailMyCredentials.WidthRequest = 550;
                                BtnEmailSupport.WidthRequest = 550;
                                BtnEmailMyCredentials.Margin = new Thickness(0, 20, 0, 0);
                            }
                            else
                            {
                                // An Android phone in Spanish gets 350 by 60 on both buttons,
                                // where an iOS phone sets only widths, of 360.
                                BtnEmailMyCredentials.WidthRequest = 350;
                                BtnEmailMyCredentials.HeightRequest = 60;
                                BtnEmailSupport.WidthRequest = 350;
                                BtnEmailSupport.HeightRequest = 60;
                                BtnEmailMyCredentials.Margin = new Thickness(0, 20, 0, 0);
                            }
                            break;
                        }
                    case "ios":
                        {
                            if (device == "tablet")
                            {
                                BtnEmailMyCredentials.WidthRequest = 550;
                                BtnEmailSupport.WidthRequest = 550;
                                BtnEmailMyCredentials.Margin = new Thickness(0, 20, 0, 0);
                            }
                            else
                            {
                                BtnEmailMyCredentials.WidthRequest = 360;
                                BtnEmailSupport.WidthRequest = 360;
                                BtnEmailMyCredentials.Margin = new Thickness(0, 20, 0, 0);
                            }
                            break;
                        }
                }
            }
            else
            {
                // Every idiom that is not "tablet" (phone, desktop or unknown) takes the default
                // case: 240 by 50, with a smaller top margin of 10.
                switch (device)
                {
                    case "tablet":
                        {
                            BtnEmailMyCredentials.HeightRequest = 60;
                            BtnEmailMyCredentials.WidthRequest = 420;
                            BtnEmailMyCredentials.Margin = new Thickness(0, 20, 0, 0);
                            break;
                        }
                    default:
                        {
                            BtnEmailMyCredentials.HeightRequest = 50;
                            BtnEmailMyCredentials.WidthRequest = 240;
                            BtnEmailMyCredentials.Margin = new Thickness(0, 10, 0, 0);
                            break;
                        }
                }
            }
        }
    }
}
