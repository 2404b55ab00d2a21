/*
 * Code-behind for a login help page where the user types an email into EmailEntry and picks one of
 * three routes. Tapping the reset label calls the REST service's password reset. The credentials
 * button posts the email to the server's LoginHelp endpoint and shows an alert chosen from its
 * reply. The support button opens the device mail composer. The constructor resolves the services
 * from Splat's locator and sizes the buttons by language and device type.
 */
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using Splat;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Net.Http;
using System.Collections.Generic;
using SafetyInspection.Services;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace SafetyInspection.Views
{
	public partial class LoginAssistance : ContentPage
	{
        private readonly IRoutingService _Routing;
        private readonly IRestService _RestService;
        /// <summary>
        /// A field initializer runs before the constructor body, so vari is already set when
        /// SetElementSize runs, even though the other services are resolved after it.
        /// </summary>
        private IVariables vari = Splat.Locator.Current.GetService<IVariables>();
        private readonly IDialogService _DialogService;

        public Command CancelCommand { get; set; }

        public LoginAssistance()
		{
			InitializeComponent();

            // Must follow InitializeComponent, because it sets properties on buttons that are
            // created from XAML.
            SetElementSize();

            _Routing = Locator.Current.GetService<IRoutingService>();
            CancelCommand = new Command(() => Cancel());
            _RestService = Splat.Locator.Current.GetService<IRestService>();
            _DialogService = Locator.Current.GetService<IDialogService>();

            // A label has no click event, so a tap recognizer is attached to run ResetPassword.
            this.ResetPasswordLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => ResetPassword())
            });

        }

        /// <summary>
        /// Returns "0" when the entry is blank. Returns "1" once the reset call completes, and the
        /// success alert is shown whenever that call returns without throwing.
        /// </summary>
        private async Task<string> ResetPassword()
        {
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                //Please enter a email to reset password.
                await _DialogService.DisplayAlert(SafetyReports.Resources.AppResources.NotificationAlertTitle, SafetyReports.Resources.AppResources.ResetValidateEmailMsg, SafetyReports.Resources.AppResources.BtnOkay);
                return ("0");
            }
            else
            {
                await _RestService.ResetPassword(EmailEntry.Text);
                
                await _DialogService.DisplayAlert(SafetyReports.Resources.AppResources.NotificationAlertTitle, SafetyReports.Resources.AppResources.ResetSuccessMsg, SafetyReports.Resources.AppResources.BtnOkay);

                return ("1");
            }
        }

        async void OnDismissButtonClicked(object sender, EventArgs args)
        {
            await _Routing.GoBack();
        }

        /// <summary>
        /// Pops the top modal page from the main page's navigation stack. It is reached through
        /// CancelCommand.
        /// </summary>
        async private void Cancel()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        async private void EmailMyCredentialsCommand(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Notification", "Please enter your email.", "OK");
            }
            else
            {
                // This local instance is built with null arguments and is used here in place of
                // the injected field.
                var _RestService = new RestService(null, null);

                Dictionary<string, string> emailinfo = new Dictionary<string, string>();

                emailinfo["email"] = EmailEntry.Text;

                // The form body holds a single "email" key, sent to LoginHelp under the configured
                // server domain.
                var response = await _RestService.PostWebServiceAsync(vari.GetServerDomain()+"/loginserv.asmx/LoginHelp", emailinfo);

                var resp = JsonConvert.DeserializeObject<string>(response);

                // Strips every "/g" from the reply, so "Success-Verification/g" becomes
                // "Success-Verification" before the comparisons below.
                resp = resp.Replace("/g", "");

                // Checked first, because every reply except "error" falls into the general sent
                // branch. The entry is cleared only on the two sent branches, which leaves the
                // address in place to correct when it is not found.
                if (resp == "Success-Verification")
                {
                    await Application.Current.MainPage.DisplayAlert("Notification", "A verification email has been sent. Please verify your account to login.", "OK");

                    EmailEntry.Text = "";
                }
                else if (resp != "error")
                {
                    await Application.Current.MainPage.DisplayAlert("Notification", "An email has been sent.", "OK");

                    EmailEntry.Text = "";
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Notification", "That email address could not be found.", "OK");
                }

                

                return;
            }
        }

        /// <summary>
        /// Opens the platform mail composer with a fixed recipient and subject. Exceptions,
        /// including the unsupported-feature case, are caught so the page keeps running.
        /// </summary>
        async private void EmailMyCredentialsCommandTwo(object sender, EventArgs e)
        {
            try
            {
                List<string> recipients = new List<string>(new string[] { "support@helpdesk.example" });
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = "Inspection App Login Assistance",
                    Body = "",
                    To = recipients
                });
            }
            catch (FeatureNotSupportedException fbsEx)
            {

            }
            catch (Exception ex)
            {

            }
        }

        private void SetElementSize()
        {
            // Only non-English layouts resize the buttons: width 550 on tablets and 320 otherwise.
            if (!vari.IsEnglish())
            {
                if (vari.IsTablet())
                {
                    BtnEmailCredentials.WidthRequest = 550;
                    BtnEmailSupport.WidthRequest = 550;
                }
                else
                {
                    BtnEmailCredentials.WidthRequest = 320;
                    BtnEmailSupport.WidthRequest = 320;

                    if (vari.IsAndroid() || vari.IsTablet())
                    {

                    }
                    else
                    {
                        // Reached only on non-tablet, non-Android devices, where the buttons also
                        // get a height of 60.
                        BtnEmailCredentials.HeightRequest = 60;
                        BtnEmailSupport.HeightRequest = 60;
                    }
                }
            }

            // Applies regardless of language: on Android the credentials button text is replaced
            // by the uppercased resource label.
            if (vari.IsAndroid())
                BtnEmailCredentials.Text = SafetyReports.Resources.AppResources.LblEmailCredentials.ToUpper();
        }
    }
}
