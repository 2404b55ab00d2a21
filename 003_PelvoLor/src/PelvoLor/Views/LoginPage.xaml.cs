/*
 * Code-behind for the sign-in page, which drives a two-step credential login, a Microsoft OAuth
 * sign-in, logout, password reset and account deletion. ContinueCommand runs Login, which checks
 * the email with SendLoginStepOne and then calls SendLoginStepTwo with the stored email, the
 * password and an optional access code. The SSO path instead exchanges an authorization code for
 * tokens. Both paths end in ProcessUserAfterLogin, which reads status strings in ObsUser.UserId to
 * show an alert, reveal the access-code field or store the session. Shared state lives in the
 * injected IVariables, whose Auth value decides which controls the constructor and OnAppearing
 * show.
 */
using PelvoLor.Models;
using PelvoLor.Resources;
using PelvoLor.Services;
using PelvoLor.Services.Dialogs;
using PelvoLor.Services.Routing;
using Splat;
using Sri.Xamarin.Logging;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private readonly IRoutingService _Routing;
        private readonly ISentryLogger _SentryLogger;

        /// <summary>
        /// Bound command for the main continue action; each run calls Login, whose branch depends
        /// on whether the access-code field is showing.
        /// </summary>
        public IAsyncCommand ContinueCommand { get; }

        public LoginPage()
        {
            ContinueCommand = new AsyncCommand(Login);

            InitializeComponent();

            // Each service must already be registered with Splat, because
            // Locator.Current.GetService returns null otherwise and the _Variables reads just
            // below would then throw.
            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            _Routing = Locator.Current.GetService<IRoutingService>();
            _SentryLogger = Locator.Current.GetService<ISentryLogger>();

            // The label shows the stored email after the localized prefix; PerformUserLogout later
            // resets it to the prefix alone.
            lblLoggedInAs.Text = $"{AppResources.LabelLoggedInAs} {_Variables.UsersEmail}";
            lblVersion.Text = Variables.AppVersion;

            // An Auth of 0 shows only the login fields; any other value hides them and offers
            // logout and, depending on the app mode, deletion. OnAppearing repeats this so the
            // page reflects a login or logout made while it was not showing.
            if (_Variables.Auth == 0)//if not logged in
            {
                LogoutLbl.IsVisible = false;
                DeleteAccountBtn.IsVisible = false;
                LoginStackLayout.IsVisible = true;
            }
            else//if logged in
            {
                LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;
                // Deleting the account is offered only in the single-app mode, and logout is
                // hidden for IsValvoToEHS users.
                DeleteAccountBtn.IsVisible = _Variables.SelectedApp == Apps.Single.GetInt();
                LoginStackLayout.IsVisible = false;
            }

            // Tapping the eye icon toggles the password mask through RevealPassword.
            RevealPasswordImg.GestureRecognizers.Add(
                new TapGestureRecognizer 
                {
                    Command = new Command(() => RevealPassword())
                });

            LogoutLbl.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(() =>
                {
                    // Session state is cleared first, then the page switches back to the login
                    // layout and confirms with an alert that is not awaited.
                    PerformUserLogout();
                    LogoutLbl.IsVisible = false;
                    DeleteAccountBtn.IsVisible = false;
                    LoginStackLayout.IsVisible = true;
                    _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMsgLoggedOut, AppResources.LableOk);
                })
                });

            // Reset uses whatever is in the email field; the blank check, the request and the
            // alerts all happen in ResetPasswordHttp.
            ResetPasswordLabel.GestureRecognizers.Add(
            new TapGestureRecognizer 
            {
                Command = new AsyncCommand(() => ResetPassword()) 

            });

            LoginAssistanceLabel.GestureRecognizers.Add(
            new TapGestureRecognizer
            {
                Command = new AsyncCommand(() => LoginAssistance())

            });

            CreateAccountLabel.GestureRecognizers.Add(
            new TapGestureRecognizer
            {
                Command = new AsyncCommand(() => Registration())
            });

            // Account creation is offered only when SelectedApp is 0, a value compared directly
            // rather than through Apps.
            CreateAccountLabel.IsVisible = _Variables.SelectedApp == 0;
        }

        private async Task ResetPassword()
        {
            await ResetPasswordHttp();
        }

        private async Task LoginAssistance()
        {
            // The leading slashes make this an absolute Shell route, which replaces the navigation
            // stack instead of pushing onto it.
            await _Routing.NavigateTo("///loginassistance");
        }

        private async Task Registration()
        {
            await _Routing.NavigateTo("///registration");
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The header view comes from IVariables; because this async void override resumes
            // after the await, the visibility updates below run only once the header has been
            // fetched.
            Shell.SetTitleView(this, await _Variables.GetHeaderAsync());

            if (_Variables.Auth == 0)//if not logged in
            {
                LogoutLbl.IsVisible = false;
                DeleteAccountBtn.IsVisible = false;
                LoginStackLayout.IsVisible = true;
            }
            else//if logged in
            {
                LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;
                DeleteAccountBtn.IsVisible = _Variables.SelectedApp == Apps.Single.GetInt();
                LoginStackLayout.IsVisible = false;
            }

            // Focus lands on the email field on every appearance.
            EmailEntry.Focus();
        }
        /// <summary>
        /// Shared by the logout tap and the Account On Hold result.
        /// </summary>
        private void PerformUserLogout()
        {
            // Clear all session data and revert to the unauthenticated state.
            _Variables.Logout();
            // Pairs with the AddUserInfo call made after a successful login, so later error
            // reports no longer carry this user's identity.
            _SentryLogger.RemoveUserInfo();
            lblLoggedInAs.Text = AppResources.LabelLoggedInAs;
        }

        private async Task<string> ResetPasswordHttp()
        {
            // Returns "0" when the email is blank and "1" once the reset request and its
            // confirmation alert have completed; ResetPassword awaits this but ignores the value.
            string response = "";

            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertPleaseEnterEmail, AppResources.LableOk);
                response = "0";
            }
            else
            {
                await _RestService.ResetPassword(EmailEntry.Text);
                await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMsgResetPswLinkEmail, AppResources.LableOk);
                response = "1";
            }

            return response;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the page cannot be left that
            // way.
            return true;
        }

        /// <summary>
        /// Runs for ContinueCommand; every failed check ends in an alert and leaves the entered
        /// fields unchanged.
        /// </summary>
        private async Task Login()
        {
            // The access-code field becomes visible only after a login reports an unknown UUID or
            // a new device. In that state the email is not checked again, and step two reuses the
            // email saved by the earlier step one.
            if (AccessCodeEntry.IsVisible) // if access code being entered, try full login
            {
                if (string.IsNullOrWhiteSpace(AccessCodeEntry.Text))
                {
                    await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMsgEnterAccessCode, AppResources.LableOk);
                }
                else
                {
                    await SendLoginStepTwo();
                }
            }
            else
            {
                // If any field is blank, alert the user to fill them.
                if (string.IsNullOrWhiteSpace(EmailEntry.Text) || string.IsNullOrWhiteSpace(PasswordEntry.Text))
                {
                    await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMsgEnterEmailOrUsernameAndPsw, AppResources.LableOk);
                }
                else
                {
                    // On first attempt, check username, then initiate a full login.
                    string stepOneResult = await SendLoginStepOne();
                    // Step two runs only when step one returned "Valid Username", the only result
                    // that stores the entered email in _Variables.UsersEmail.
                    if (stepOneResult == "Valid Username")
                        await SendLoginStepTwo();
                }
            }
        }

        private async void SSOLoginCommand(object sender, EventArgs e)
        {
            try
            {
                string state = CreateOAuthState();
                var authUri = new Uri("https://login.microsoftonline.com/common/oauth2/authorize?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=pelvolor://auth&scope=openid&state=" + state + "&response_mode=query");
                var callbackUri = new Uri("pelvolor://auth");

                var authResult = await WebAuthenticator.AuthenticateAsync(authUri, callbackUri);
                // The code is used only if the reply has one and echoes exactly the state that was
                // sent, compared ordinally; a missing or different state ends the attempt without
                // any alert.
                if (authResult?.Properties?.ContainsKey("code") == true
                    && authResult.Properties.TryGetValue("state", out string returnedState)
                    && string.Equals(returnedState, state, StringComparison.Ordinal))
                {
                    var code = authResult?.Properties["code"];
                    await ProcessSSOCode(code);
                }
            }
            catch (TaskCanceledException)
            {
                // User stopped auth
            }
        }

        private static string CreateOAuthState()
        {
            // 32 random bytes from the cryptographic generator become 64 uppercase hex characters:
            // BitConverter gives pairs such as 0A-FF, and removing the dashes yields 0AFF.
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        private async Task ProcessSSOCode(string code)
        {
            // Exchanging authorization code for an access token 
            var requestCodeBody = new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "client_id", "YOUR_CLIENT_ID" },
                { "code", code },
                { "redirect_uri", "pelvolor://auth" }
            };

            // The form fields above go to the token endpoint; a blank reply stops with an
            // invalid-login alert before any token is stored.
            string microsoftResponse = await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", requestCodeBody);
            if (string.IsNullOrWhiteSpace(microsoftResponse))
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.AlertMsgInvalidLogin, AppResources.AlertLableOk);
                return;
            }

            MicrosoftAuthResponse dictResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<MicrosoftAuthResponse>(microsoftResponse);

            string id_token = dictResponse.IdToken;
            // An ID token is a JWT made of header, payload and signature joined by dots, so index
            // 1 is the payload segment that is passed on to resolve the user.
            string[] idTokenFrags = id_token.Split('.');

            // Access and refresh tokens are stored before the user lookup, so they stay set even
            // if ProcessUserAfterLogin then reports a failure.
            _Variables.AccessToken = dictResponse.AccessToken;
            _Variables.RefreshToken = dictResponse.RefreshToken;

            ObsUser user = await _RestService.ProcessLoginTokenAsync(idTokenFrags[1]);
            await ProcessUserAfterLogin(user);
        }

        private async Task ProcessUserAfterLogin(ObsUser user)
        {
            // UserId carries either a real identifier or one of the status strings checked here;
            // any value not matched falls to the final branch and is treated as a successful
            // login.
            if (user.UserId == "Invalid") // Didn't login with credentials
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.AlertMsgInvalidPsw, AppResources.AlertLableOk);
            }
            else if (user.UserId == "Invalid UUID" || user.UserId == "New Device") // Login ok, need access code
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.AlertMsgAccessCodeEmailedToLogin, AppResources.AlertLableOk);
                // Showing the access-code field changes what the next Continue does: Login then
                // goes straight to step two with the code.
                AccessCodeEntry.IsVisible = true;
                AccessCodeEntry.Focus();
                _Variables.AccountID = -1; // 0 accesses info collected at login. -1 will just verify credentials.
                // Version 8.xx UUID holder is different for tablets.
                if (_Variables.IsTablet())
                {
                    _Variables.UUID = user.TabletUUID;
                }
                else
                {
                    _Variables.UUID = user.UUID;
                }
            }
            else if (user.UserId == "Invalid Access Code") // Valid Login, wrong access code
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.AlertMsgInvalidAccessCode, AppResources.AlertLableOk);
            }
            else if (user.UserId == "Account On Hold")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleOnHold, AppResources.AlertMsgAccountOnHold, AppResources.AlertLableOk);
                // Clear variables.
                PerformUserLogout();
            }
            else if (user.UserId == "Expired")
            {
                // Contact details are appended after blank lines to the localized expiry message.
                await _DialogService.DisplayAlert(AppResources.AlertTitleExpired,
                                                    AppResources.AlertMsgAccountExpired + " \n\n(555) 010-0100 ext. 1 \n\n sales@vendor.example.",
                                                    AppResources.AlertLableOk);
            }
            else if (user.UserId == "Expired Account")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleExpiredAccount, AppResources.AlertMsgNotEntitledToUseSafetyModule, AppResources.AlertLableOk);
            }
            else
            {
                // Logged in, save the important credentials and populate the classes.
                _Variables.LoadVariablesAfterSuccessfulLogin(user, user.SessionToken);
                // Identity is read back from _Variables after LoadVariablesAfterSuccessfulLogin
                // has filled it.
                _SentryLogger.AddUserInfo(_Variables.ObsUserIDVal.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);

                // Change to allow the user to sign out.
                LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;
                DeleteAccountBtn.IsVisible = _Variables.SelectedApp == Apps.Single.GetInt();
                LoginStackLayout.IsVisible = false;
                // Hiding the access-code field returns Login to the email-check path for any later
                // sign-in.
                AccessCodeEntry.IsVisible = false;

                // The flyout menu is reloaded through the current shell, which must be an
                // AppShell, now that the user is known.
                await (Shell.Current as AppShell).GetMenuHttp();
            }
        }

        // Send Step 1 Login completion to API
        private async Task<string> SendLoginStepOne()
        {
            string result = "";
                
            // Only the email goes to step one; the password is not sent until step two.
            result = await
                _RestService.UserLoginStepOneAsync(EmailEntry.Text);

            // A blank result means no usable reply, and step two does not run afterwards.
            if (string.IsNullOrWhiteSpace(result))
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.AlertMsgInvalidLogin, AppResources.AlertLableOk);
            }
            else if (result == "Invalid")
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.AlertTitleInvalidEmail, AppResources.AlertLableOk);
            }
            else if (result == "Valid Username")
            {
                _Variables.UsersEmail = EmailEntry.Text;
                AccessCodeEntry.IsVisible = false; // Just in case a new email is entered after wrong address.
            }
            else if (result == "Valid Account - Use SSO" || result == "Valid Account - No Username")
            {
                // Accounts that use SSO or have no username get a confirmation alert instead of a
                // password step, and because the result is not "Valid Username", Login stops
                // there. Any other reply shows nothing and is returned as it is.
                await _DialogService.DisplayAlert(AppResources.AlertTitleConfirmAccount, AppResources.AlertMsgResetPswLinkEmail, AppResources.AlertLableOk);
            }

            return result;
        }

        // Send Step 2 Login completion to API
        private async Task<string> SendLoginStepTwo()
        {
            // The access-code text is always sent; on a first attempt the field is still hidden
            // and its text goes as it stands.
            ObsUser response = await
                _RestService.UserLoginStepTwoAsync(
                    _Variables.UsersEmail,
                    PasswordEntry.Text,
                    AccessCodeEntry.Text);

            // A null user means there was no usable reply; it is reported here and null is
            // returned, so ProcessUserAfterLogin never receives it.
            if (response == null)
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.AlertMsgInvalidLogin, AppResources.AlertLableOk);
                return null;
            }

            await ProcessUserAfterLogin(response);

            return response.UserId;
        }

        private async void DeleteAccount(object sender, System.EventArgs e)
        {
            try
            {
                // Nothing is sent unless the user confirms; the prompt joins three messages with
                // blank lines between them.
                if (await _DialogService.DisplayYesNoAlert(AppResources.AlertTitleWantToDeleteAcount,
                                                            AppResources.AlertMsgRecieveDeleteConfirmainEmail
                                                            + System.Environment.NewLine
                                                            + System.Environment.NewLine
                                                            + AppResources.AlertMsgCancelSubscriptionSettings
                                                            + System.Environment.NewLine
                                                            + System.Environment.NewLine
                                                            + AppResources.AlertMsgDeletePelvoLorAppInfo,
                                                            AppResources.AlertLabelDelete, AppResources.LabelBtnCancel))
                {
                    var strDelete = await _RestService.DeleteAccount(_Variables.ObsUserIDVal);
                    // The reply counts as success only when, after leading CR and LF characters
                    // are dropped, it equals Success including its JSON quotation marks. Any other
                    // text, a null reply or any exception leads to the same error alert.
                    if (strDelete.TrimStart(new Char[] { '\r', '\n' }) == "\"Success\"")
                        await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMsgDeleteRequestSentSuccessfully, AppResources.AlertLableOk);
                    else
                        await _DialogService.DisplayAlert(AppResources.AlertTitleError, AppResources.AlertMsgProblemDeletingAccount, AppResources.AlertLableOk);
                }
            }
            catch 
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleError, AppResources.AlertMsgProblemDeletingAccount, AppResources.AlertLableOk);
            }
        }

        private string RevealPassword()
        {// Use to show and hide password.
            // The icon shows reveal while the text is visible and conceal while it is masked; the
            // tap command discards the returned empty string.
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
    }
}
