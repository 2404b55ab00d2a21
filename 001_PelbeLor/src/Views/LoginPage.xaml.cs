/*
 * Drives the sign-in screen: a two-step username-then-password login with an optional emailed
 * access code, a browser-based Microsoft sign-in, password reset, and logout. Services come from
 * the Splat locator in the constructor, and the shared IVariables object carries the signed-in
 * state between the steps and the rest of the app. Each login path ends in ProcessUserAfterLogin,
 * which reads the returned user's UserId either as a status word or, for any other value, as a
 * successful login. That method then switches the page between its signed-out form, access-code
 * entry and signed-in views.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelbeLor.LocalizationResources;
using PelbeLor.Models;
using PelbeLor.Services;
using PelbeLor.Services.Routing;
using PelvoLor.Models;
using Splat;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor from Locator.Current and shared by every handler on the
        /// page.
        /// </summary>
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private readonly ISentryLogger _SentryLogger;
        private readonly IRoutingService _Routing;

        public Command LoginCommand { get; }

        public LoginPage()
        {
            // The async lambda is not awaited by the Command, so the tap returns while the login
            // steps run on.
            LoginCommand = new Command(async () => await Login());

            InitializeComponent();
            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            _SentryLogger = Locator.Current.GetService<ISentryLogger>();
            _Routing = Locator.Current.GetService<IRoutingService>();

            // Read from a static member of the Variables type, not from the _Variables instance.
            AppVersionLbl.Text = Variables.AppVersion;

            // An Auth value of zero is treated as signed out and shows the login form; any other
            // value shows the signed-in view.
            if (_Variables.Auth == 0)
            {
                LogoutLbl.IsVisible = false;
                LoginStackLayout.IsVisible = true;
                LoginHederLbl.Text = AppResources.LblEmailUserName;
            }
            else
            {
                LoggedInAsLbl.Text = AppResources.LblLoggedInAs + _Variables.UsersEmail;
                // Logout is never offered while IsValvoToEHS is set, even when signed in.
                LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;
                LoginStackLayout.IsVisible = false;
            }

            // Logout clears the stored user, resets the labels, and then replaces the whole main
            // page with a new AppShell. The alert call is not awaited, so the shell swap follows
            // at once.
            LogoutLbl.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    PerformUserLogout();
                    LoggedInAsLbl.Text = "";
                    LogoutLbl.IsVisible = false;
                    LoginStackLayout.IsVisible = true;

                    _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessLogOut, AppResources.AlertBtnOK);

                    // The current shell must be an AppShell; otherwise the cast yields null and
                    // reading ExitCommand throws.
                    Application.Current.MainPage = new AppShell((Shell.Current as AppShell).ExitCommand);
                })
            });

            // The task returned by ResetPasswordHttp is discarded by this lambda, so its outcome
            // is seen only through its alerts.
            ResetPasswordLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => ResetPasswordHttp())
            });

            LoginAssistanceLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new AsyncCommand(LoginAssistance)
            });

            RevealPasswordImg.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => RevealPassword())
            });
        }
        /// <summary>
        /// Repeats the constructor's signed-in check each time the page is shown. In the signed-out
        /// case it also empties LoggedInAsLbl, which the constructor leaves as it was.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_Variables.Auth == 0)
            {
                LoggedInAsLbl.Text = "";
                LogoutLbl.IsVisible = false;
                LoginStackLayout.IsVisible = true;
            }
            else
            {
                LoggedInAsLbl.Text = AppResources.LblLoggedInAs + _Variables.UsersEmail;
                LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;
                LoginStackLayout.IsVisible = false;
            }

            EmailEntry.Focus();
        }
        /// <summary>
        /// Shared by the logout tap and the account-on-hold result, so both clear the stored
        /// variables and the user attached to Sentry logging.
        /// </summary>
        private void PerformUserLogout()
        {
            _Variables.Logout();
            _SentryLogger.RemoveUserInfo();
        }
        /// <summary>
        /// Toggles masking. For example, if IsPassword is true, the icon becomes reveal.png and the
        /// text is shown. The returned empty string is not used by the tap command.
        /// </summary>
        private string RevealPassword()
        {
            if (PasswordEntry.IsPassword)
            {
                RevealPasswordImg.Source = "reveal.png";
                PasswordEntry.IsPassword = false;
            }
            else
            {
                RevealPasswordImg.Source = "conceal.png";
                PasswordEntry.IsPassword = true;
            }

            return "";
        }

        private async Task<string> ResetPasswordHttp()
        {
            // A blank username returns "0" without calling the service.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessEnterUsername, AppResources.AlertBtnOK);
                return "0";
            }

            // The confirmation alert follows whatever the service call does, as long as it does
            // not throw; "1" only means the request was sent.
            await _RestService.ResetPassword(EmailEntry.Text);
            await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessRestePassLink, AppResources.AlertBtnOK);

            return "1";
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so it cannot leave this page.
            return true;
        }
        private async Task LoginAssistance()
        {
            await _Routing.LoginAssistance();
        }
        /// <summary>
        /// The steps run in a fixed order: username lookup, then the password step, then the
        /// access-code step if that entry is showing. A blank username, or a lookup that does not
        /// accept it, ends the login before the password step.
        /// </summary>
        private async Task Login()
        {
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessEnterUsername, AppResources.AlertBtnOK);
                return;
            }
            // Only the exact text "Valid Username" continues to the password step;
            // SendLoginStepOne has already shown an alert for the other results.
            if (await SendLoginStepOne() != "Valid Username")
            {
                return;
            }

            // A blank password shows an alert but does not return, so the access-code check below
            // still runs.
            if(string.IsNullOrWhiteSpace(PasswordEntry.Text))
            {
                await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessEnterPassword, AppResources.AlertBtnOK);
            }
            else
             {
                await SendLoginStepTwo();
            }

            // SendLoginStepOne hides this entry, so it is visible here only if step two just
            // revealed it. Trace: step two returns "New Device", the entry is shown empty, and
            // this same tap asks for the code. On the next tap, step two sends the password with
            // the typed code.
            if (AccessCodeEntry.IsVisible)
            {
                if (string.IsNullOrWhiteSpace(AccessCodeEntry.Text))
                {
                    await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.AlertMessEnterCode, AppResources.AlertBtnOK);
                }
                else
                {
                    await SendLoginStepTwo();
                }
            }
        }
        /// <summary>
        /// The two catch blocks handle a cancelled browser sign-in and a callback without a code.
        /// Being async void, the handler lets any other exception escape to the caller's context.
        /// </summary>
        private async void SSOLoginCommand(object sender, EventArgs e)
        {
            try
            {
                var authUrl = new Uri("https://login.microsoftonline.com/common/oauth2/authorize?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=pelbelor://auth&scope=openid&state=12345&response_mode=query");
                var callbackUrl = new Uri("pelbelor://auth");

                // Opens the system browser and waits until it redirects to the callback URI;
                // backing out throws TaskCanceledException.
                var authResult = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);
                // A callback without a "code" property shows the invalid-login alert below.
                string authCode = authResult?.Properties["code"];
                await ProcessSSOCode(authCode);
            }
            catch (TaskCanceledException)
            {
                // User stopped auth
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessInvaidLogin, AppResources.AlertBtnOK);
            }
        }
        /// <summary>
        /// Exchanges the authorization code for tokens by posting an authorization-code grant form
        /// to the token endpoint.
        /// </summary>
        private async Task ProcessSSOCode(string code)
        {

            var todoItem = new System.Collections.Generic.Dictionary<string, string>
            {
                ["grant_type"] = "authorization_code",
                ["client_id"] = "YOUR_CLIENT_ID",
                ["code"] = code,
                ["redirect_uri"] = "pelbelor://auth"
            };

            var microsoftResponse = await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", todoItem);

            // An empty or missing response ends the sign-in with the invalid-login alert.
            if (string.IsNullOrWhiteSpace(microsoftResponse))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessInvaidLogin, AppResources.AlertBtnOK);
                return;
            }

            // A JSON body without an id_token, or the literal null, leads to the invalid-login
            // alert below.
            var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<MicrosoftAuthResponse>(microsoftResponse);
            if (responseObj?.IdToken == null)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessInvaidLogin, AppResources.AlertBtnOK);
                return;
            }
            // A JWT has the form header.payload.signature, so for "aaa.bbb.ccc" element 1 is
            // "bbb", the encoded claims. An IdToken without a dot would put index 1 out of range.
            string[] emailParse = responseObj.IdToken.Split('.');
            // The tokens are stored before the user lookup, so they stay set even if that lookup
            // fails.
            _Variables.AccessToken = responseObj.AccessToken;
            _Variables.RefreshToken = responseObj.RefreshToken;

            var user = await _RestService.ProcessLoginTokenAsync(emailParse[1]);

            if (string.IsNullOrWhiteSpace(microsoftResponse) || user == null)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessInvaidLogin, AppResources.AlertBtnOK);
            }
            else
            {
                await this.ProcessUserAfterLogin(user);
            }
        }
        /// <summary>
        /// UserId doubles as a status: exact, case-sensitive matches select an alert or state
        /// change, and any other value is a signed-in user.
        /// </summary>
        private async Task ProcessUserAfterLogin(FormsUser user)
        {
            if (user.UserId == "Invalid")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessPassInvalid, AppResources.AlertBtnOK);
            }
            else if (user.UserId == "Invalid UUID" || user.UserId == "New Device")
            {
                // The server has emailed a code, so the form switches to the access-code entry
                // alone.
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessCodeEmailed, AppResources.AlertBtnOK);
 
                EmailEntry.IsVisible = false;
                PasswordEntry.IsVisible = false;

                LoginHederLbl.Text = AppResources.LblAccessCode;
                AccessCodeEntry.IsVisible = true;
                AccessCodeEntry.Focus();


                // The device UUID is taken from the tablet or phone field of the user, depending
                // on IsTablet.
                _Variables.AccountID = -1;
                if (_Variables.IsTablet())
                {
                    _Variables.UUID = user.TabletUUID;
                }
                else
                {
                    _Variables.UUID = user.UUID;
                }
            }
            else if (user.UserId == "Invalid Access Code")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertAccesssCodeInvalid, AppResources.AlertBtnOK);
                // Shown again, emptied, so the code can be typed anew; this tap's access-code step then asks for it.
                AccessCodeEntry.Text = "";
                AccessCodeEntry.IsVisible = true;
            }
            else if (user.UserId == "Account On Hold")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleOnHold, AppResources.AlertMessAccountHold, AppResources.AlertBtnOK);
                // An on-hold account is signed out locally after the alert.
                PerformUserLogout();
            }
            else if (user.UserId == "Expired")
            {
                await _DialogService.DisplayAlert(AppResources.AleterExpiredTitle, AppResources.AlertMessAccExpired, AppResources.AlertBtnOK);
            }
            else if (user.UserId == "Expired Account")
            {
                await _DialogService.DisplayAlert(AppResources.AleterExpiredTitle, AppResources.AlertMessAccNotEntitled, AppResources.AlertBtnOK);
            }
            else
            {
                // The session token is stored with the user, and the same identity is attached to
                // Sentry logging.
                _Variables.LoadVariablesAfterSuccessfulLogin(user, user.SessionToken);
                _SentryLogger.AddUserInfo(_Variables.FormsUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);
                LoggedInAsLbl.Text = AppResources.LblLoggedInAs + _Variables.UsersEmail;
                LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;
                LoginStackLayout.IsVisible = false;

                // Resets the form fields so the next sign-out starts from the username entry.
                LoginHederLbl.Text = AppResources.LblEmailUserName;
                EmailEntry.IsVisible = true;
                PasswordEntry.IsVisible = false;
                AccessCodeEntry.IsVisible = false;

                // Loads the menu through the current shell, which must be an AppShell for this
                // cast to work.
                await (Shell.Current as AppShell).GetMenuHttp();
            }
        }
        /// <summary>
        /// Turns step one's reply into an alert and returns the reply unchanged so Login can
        /// compare it. A reply that matches none of these branches is returned with no alert.
        /// </summary>
        private async Task<string> SendLoginStepOne()
        {
            var result = await SendLoginStepOneToService();

            if (string.IsNullOrWhiteSpace(result))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessInvaidLogin, AppResources.AlertBtnOK);
            }
            else if (result == "Invalid")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessInvaidEmail, AppResources.AlertBtnOK);
            }
            else if (result == "Valid Username")
            {
                // Step two sends _Variables.UsersEmail rather than the entry text, so this step
                // must succeed first.
                _Variables.UsersEmail = EmailEntry.Text;
                AccessCodeEntry.IsVisible = false;
            }
            else if (result == "Valid Account - Use SSO" || result == "Valid Account - No Username")
            {
                await _DialogService.DisplayAlert(AppResources.AltertTitleConfirmAccount, AppResources.AltertMessConfirmAccount, AppResources.AlertBtnOK);
            }

            return result;
        }
        /// <summary>
        /// Any exception becomes null, which SendLoginStepOne reports with the invalid-login alert.
        /// </summary>
        private async Task<string> SendLoginStepOneToService()
        {
            try
            {
                return await _RestService.UserLoginStepOneAsync(EmailEntry.Text);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// A null user shows the invalid-login alert. Otherwise the UserId is returned after
        /// processing, though Login does not read it.
        /// </summary>
        private async Task<string> SendLoginStepTwo()
        {
            var user =  await _RestService.UserLoginStepTwoAsync(_Variables.UsersEmail, PasswordEntry.Text, AccessCodeEntry.Text);

            if (user == null)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessInvaidLogin, AppResources.AlertBtnOK);
                return null;
            }

            await ProcessUserAfterLogin(user);

            return user.UserId;
        }
    }
}
