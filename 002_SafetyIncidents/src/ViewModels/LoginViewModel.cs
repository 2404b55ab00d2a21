/*
 * Drives the login screen: a two-step username/password login against the REST service, a
 * browser-based SSO login that exchanges an authorization code for tokens, logout, password reset
 * and account deletion. Session state lives in the injected IVariables object. Login fills it
 * through LoadVariablesAfterSuccessfulLogin and logout clears it through Logout, while the
 * bindable flags here only mirror it for the view. Both login paths end in ProcessUserAfterLogin,
 * which reads the server's answer from IncidentsUser.UserId, where fixed status strings take the
 * place of a real id on failure. A successful login also tags the Sentry logger with the user and
 * reloads the shell menu.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Services;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using Sri.Xamarin.Models;
using System.Collections.Generic;

namespace SafetyIncidents.ViewModels
{
    /// <summary>
    /// Bindable state for the login page. Every property raises change notification through
    /// SetProperty, so the view follows the visibility flags as they are recomputed.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Icon file names swapped by RevealPassword. _ConcealImg goes with a masked password
        /// (IsPassword true), which is the start state set in the constructor.
        /// </summary>
        private const string _ConcealImg = "conceal.png";
        private const string _RevealImg = "reveal.png";

        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private readonly ISentryLogger _SentryLogger;

        private string _Username;
        private string _Password;
        private bool _IsLoginShown;
        private string _AccessCode;
        /// <summary>
        /// Set to true only when the server reports an unknown device, so the access-code entry
        /// appears for the next attempt. Nothing in this class sets it back to false.
        /// </summary>
        private bool _IsAccessCodeShown;
        private bool _IsLogoutShown;
        private bool _IsDeleteShown;
        private bool _IsCreateAccountShown;
        private string _LoggedInAsName;
        private bool _IsPassword;
        private string _ShowHideImg;
        private string _HeaderImg;
        private bool _IsTitle;

        /// <summary>
        /// Used as the login e-mail in both login steps and as the address for ResetPassword. It is
        /// copied into UsersEmail once step one accepts it.
        /// </summary>
        public string Username {
            get => _Username;
            set => SetProperty(ref _Username, value);
        }

        public string Password {
            get => _Password;
            set => SetProperty(ref _Password, value);
        }

        public bool IsLoginShown {
            get => _IsLoginShown;
            set => SetProperty(ref _IsLoginShown, value);
        }

        /// <summary>
        /// Sent with every step-two call, even before the field is shown. It stays null unless the
        /// view has set it.
        /// </summary>
        public string AccessCode {
            get => _AccessCode;
            set => SetProperty(ref _AccessCode, value);
        }

        public bool IsAccessCodeShown {
            get => _IsAccessCodeShown;
            set => SetProperty(ref _IsAccessCodeShown, value);
        }

        /// <summary>
        /// IsLogoutShown, IsDeleteShown and IsCreateAccountShown are derived from Auth,
        /// IsValvoToEHS and SelectedApp, both in the constructor and after a login. Auth equal to 0
        /// is treated as logged out.
        /// </summary>
        public bool IsLogoutShown {
            get => _IsLogoutShown;
            set => SetProperty(ref _IsLogoutShown, value);
        }

        public bool IsDeleteShown {
            get => _IsDeleteShown;
            set => SetProperty(ref _IsDeleteShown, value);
        }

        public bool IsCreateAccountShown
        {
            get => _IsCreateAccountShown;
            set => SetProperty(ref _IsCreateAccountShown, value);
        }

        public string LoggedInAsName
        {
            get => _LoggedInAsName;
            set => SetProperty(ref _LoggedInAsName, value);
        }

        public string AppVersion => Variables.AppVersion;

        /// <summary>
        /// True masks the password entry. RevealPassword flips it together with ShowHideImg so that
        /// the icon and the masking stay in step.
        /// </summary>
        public bool IsPassword {
            get => _IsPassword;
            set => SetProperty(ref _IsPassword, value);
        }

        public string ShowHideImg {
            get => _ShowHideImg;
            set => SetProperty(ref _ShowHideImg, value);
        }

        public string HeaderImage {
            get => _HeaderImg;
            set => SetProperty(ref _HeaderImg, value);
        }

        public bool IsTitle {
            get => _IsTitle;
            set => SetProperty(ref _IsTitle, value);
        }
        
        public IAsyncCommand LoginCommand { get; }

        public IAsyncCommand LoginAssistanceCommand { get; }

        public IAsyncCommand CreateAccountCommand { get; }

        public IAsyncCommand SsoLoginCommand { get; }

        public IAsyncCommand ResetPasswordCommand { get; }

        public IAsyncCommand LogoutCommand { get; }

        public IAsyncCommand DeleteAccountCommand { get; }

        public IAsyncCommand ShowHidePasswordCommand { get; }

        /// <summary>
        /// Any null dependency is resolved from Splat's Locator instead, which is how the
        /// parameterless constructor gets its services. With Auth 0 only the login part shows. With
        /// a session, logout shows unless IsValvoToEHS is set, and delete also needs a SelectedApp
        /// other than 2.
        /// </summary>
        public LoginViewModel(
            IRoutingService routing,
            IVariables variables,
            IRestService restService,
            IDialogService dialogService,
            ISentryLogger sentryLogger) : base(routing)
        {
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _SentryLogger = sentryLogger ?? Locator.Current.GetService<ISentryLogger>();

            LoginCommand = new AsyncCommand(Login);
            LoginAssistanceCommand = new AsyncCommand(LoginAssistance);
            CreateAccountCommand = new AsyncCommand(CreateAccount);
            SsoLoginCommand = new AsyncCommand(SsoLogin);
            ResetPasswordCommand = new AsyncCommand(ResetPassword);
            LogoutCommand = new AsyncCommand(Logout);
            // Deletion can only execute when IsValvoToEHS is false. The predicate is read when
            // CanExecute is evaluated, not fixed once here.
            DeleteAccountCommand = new AsyncCommand(TryDeleteAccountOnRestService, () => { return !_Variables.IsValvoToEHS; });
            ShowHidePasswordCommand = new AsyncCommand(RevealPassword, allowsMultipleExecutions: true);

            // Shows the stored e-mail as the logged-in name until a successful login replaces it
            // with UsersFullName.
            LoggedInAsName = _Variables.UsersEmail;
            IsLoginShown = _Variables.Auth == 0;
            IsLogoutShown = (_Variables.Auth != 0 && !_Variables.IsValvoToEHS);
            IsDeleteShown = (_Variables.Auth != 0 && !_Variables.IsValvoToEHS && _Variables.SelectedApp != 2);
            IsCreateAccountShown = (_Variables.SelectedApp != 2);
            ShowHideImg = _ConcealImg;
            IsPassword = true;
        }

        /// <summary>
        /// Passing all nulls makes the main constructor pull every service from Locator.
        /// </summary>
        public LoginViewModel() : this(
            null,
            null,
            null,
            null,
            null)
        {
        }

        /// <summary>
        /// Overrides the base handler with one that does nothing, so no navigation happens here on
        /// back.
        /// </summary>
        protected override Task OnBackButton(BackNavigationSource? source)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs each time the page appears. The constructor sets the flags only once, so this
        /// re-applies the logged-out layout whenever no login name is stored and Auth is 0.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            if (string.IsNullOrWhiteSpace(_Variables.UsersLogin) && _Variables.Auth == 0)
            {
                SetVariablesAfterLogout();
                LoggedInAsName = string.Empty;
                IsLogoutShown = false;
                IsDeleteShown = false;
                IsLoginShown = true;
            }

            // SelectedApp 1 hides the title. Any other value shows the title with the logo image.
            // HeaderImage is never cleared, so it keeps its last value.
            if (_Variables.SelectedApp == 1)
            {
                IsTitle = false;

            }
            else
            {
                HeaderImage = "safety_reports_logo.png";
                IsTitle = true;
            }
        }

        /// <summary>
        /// Whitespace-only input counts as empty for both fields. Only the exact reply "Valid
        /// Username" leads to step two. Any other reply, including null from a failed call, ends in
        /// the invalid-login alert, which can follow the confirm-account alert already shown by
        /// SendLoginStepOne.
        /// </summary>
        private async Task Login()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                await _DialogService.DisplayAlert(string.Empty, AppResources.AlertMessageEnterEmail, AppResources.DialogOK);
                return;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                await _DialogService.DisplayAlert(string.Empty, AppResources.AlertMessageEnterPassword, AppResources.DialogOK);
                return;
            }

            var loginStepOneResult = await SendLoginStepOne();
            if (loginStepOneResult == "Valid Username")
            {
                await SendLoginStepTwo();
            }
            else
            {
                await ShowInvalidLoginAlert();
            }
        }

        /// <summary>
        /// Records Username into UsersEmail on "Valid Username", before step two runs. The two
        /// "Valid Account" replies show the confirm-account alert. The raw reply is returned so
        /// that Login can branch on it.
        /// </summary>
        private async Task<string> SendLoginStepOne()
        {
            var result = await TryToSendLoginStepOneToService();

            if (result == "Valid Username")
            {
                _Variables.UsersEmail = Username;
            }
            else if (result == "Valid Account - Use SSO" || result == "Valid Account - No Username")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleConfirmAccount, AppResources.AlertMessageConfirmAccount, AppResources.DialogOK);
            }

            return result;
        }

        /// <summary>
        /// A null user shows the invalid-login alert here, so ProcessUserAfterLogin never gets null
        /// from this path. Returns the UserId, or an empty string on failure, and Login does not
        /// use the value.
        /// </summary>
        private async Task<string> SendLoginStepTwo()
        {
            var user = await TryToSendLoginStepTwoToService();
            if (user == null)
            {
                await ShowInvalidLoginAlert();
                return string.Empty;
            }

            await ProcessUserAfterLogin(user);

            return user.UserId;
        }

        private Task ShowInvalidLoginAlert()
        {
            return _DialogService.DisplayAlert(AppResources.AlertTittle, AppResources.AlertMessageInvalidLogin, AppResources.DialogOK);
        }

        /// <summary>
        /// Branches on UserId, which carries either a status string or the real id. "Invalid UUID"
        /// and "New Device" reveal the access-code field and store the device id from the server,
        /// so the next step-two call can carry a code. "Account On Hold" and both expiry replies
        /// clear the session before alerting. Any other value is treated as a real user.
        /// </summary>
        private async Task ProcessUserAfterLogin(IncidentsUser user)
        {

            if (user == null || user.UserId == "Invalid")
            {
                _Variables.UUID = "xxxxxx";
                await ShowInvalidLoginAlert();
            }
            else if (user.UserId == "Invalid UUID" ||
                     user.UserId == "New Device")
            {
                IsAccessCodeShown = true;
                // The user record carries separate tablet and phone device ids, and IsTablet picks
                // the one this device keeps.
                _Variables.UUID = _Variables.IsTablet() ? user.TabletUUID : user.UUID;
                await _DialogService.DisplayAlert(AppResources.AlertTitleAccessCode, AppResources.AlertMessageAccessCode, AppResources.DialogOK);
            }
            else if (user.UserId == "Invalid Access Code")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleInvalidAccessCode, AppResources.AlertMessageInvalidAccessCode, AppResources.DialogOK);
            }
            else if (user.UserId == "Account On Hold")
            {
                SetVariablesAfterLogout();
                await _DialogService.DisplayAlert(AppResources.AlertTitleAccountOnHold, AppResources.AlertMessageAccountHold, AppResources.DialogOK);
            }
            else if (user.UserId == "Expired")
            {
                SetVariablesAfterLogout();
                // Appends fixed contact lines to the localized expiry message, separated by CRLF
                // blank lines.
                await _DialogService.DisplayAlert(AppResources.AlertTitleExpiredAccount, $"{AppResources.AlertMessageExpired}\r\n\r\n (555) 010-0100 ext. 1\r\n\r\nsales@vendor.example", AppResources.DialogOK);
            }
            else if (user.UserId == "Expired Account")
            {
                SetVariablesAfterLogout();
                await _DialogService.DisplayAlert(AppResources.AlertTitleExpiredAccount, AppResources.AlertMessageExpiredAccount, AppResources.DialogOK);
            }
            else
            {
                // This must run before AddUserInfo, which reads IncidentsUserId, UsersEmail and
                // UsersLogin back from _Variables.
                SetVariablesAfterLogin(user);

                _SentryLogger.AddUserInfo(_Variables.IncidentsUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);

                await _DialogService.DisplayAlert(AppResources.AlertTitleLoginSuccess, AppResources.AlertMessageLoginSuccess, AppResources.DialogOK);
                // This branch is the logged-in case, so the logout and delete flags drop the Auth
                // check. IsLoginShown is left unchanged.
                LoggedInAsName = _Variables.UsersFullName;
                IsLogoutShown = (!_Variables.IsValvoToEHS);
                IsDeleteShown = (!_Variables.IsValvoToEHS && _Variables.SelectedApp != 2);
                // Asks the app shell to fetch its menu once the session variables for the new user
                // are in place.
                await (Shell.Current as AppShell).GetMenuHttp();
            }
        }

        private void SetVariablesAfterLogin(IncidentsUser user)
        {
            _Variables.LoadVariablesAfterSuccessfulLogin(user, user.SessionToken);
        }

        private void SetVariablesAfterLogout()
        {
            _Variables.Logout();
        }

        /// <summary>
        /// The "///" prefix makes these absolute Shell routes, which replace the navigation stack
        /// instead of pushing onto it.
        /// </summary>
        private Task LoginAssistance()
        {
            return Routing.NavigateTo("///loginassistance");
        }

        private Task CreateAccount()
        {
            return Routing.NavigateTo("///registration");
        }

        /// <summary>
        /// Opens the system browser through Xamarin.Essentials WebAuthenticator with an OAuth
        /// authorize URL that asks for response_type=code, then waits for the redirect to the
        /// custom-scheme callback. The code from the callback query goes to ProcessSsoCode, and a
        /// null result passes a null code on. Cancelling the browser raises TaskCanceledException,
        /// which is swallowed, so no alert is shown.
        /// </summary>
        private async Task SsoLogin()
        {
           try
            {
                var authUrl = new Uri("https://login.microsoftonline.com/common/oauth2/authorize?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=safetyinc://auth&scope=openid&state=12345&response_mode=query");
                var callBackUrl = new Uri("safetyinc://auth");

                var webAuthenticatorResult = await WebAuthenticator.AuthenticateAsync(authUrl, callBackUrl);
                // Reading Properties["code"] throws KeyNotFoundException if the callback has no
                // code parameter. That case shows the invalid-login alert below.
                var authCode = webAuthenticatorResult?.Properties["code"];

                await ProcessSsoCode(authCode);
            }
            catch (TaskCanceledException)
            {
                // no-op
            }
            catch (KeyNotFoundException)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTittle, AppResources.AlertMessageInvalidLogin, AppResources.DialogOK);
            }
        }

        /// <summary>
        /// Exchanges the code at the token endpoint with grant_type=authorization_code. Under OAuth
        /// the redirect_uri has to match the one used at authorize. The id token is a JWT:
        /// splitting on '.' gives header, payload and signature, and only the payload at index 1 is
        /// sent to ProcessLoginTokenAsync to get an IncidentsUser. The access and refresh tokens
        /// are stored before that call, so they stay set even when it returns null.
        /// </summary>
        private async Task ProcessSsoCode(string code)
        {
            var p = new Dictionary<string, string>();
            p["grant_type"] = "authorization_code";
            p["client_id"] = "YOUR_CLIENT_ID"; // SSO client_id
            p["code"] = code;
            p["redirect_uri"] = "safetyinc://auth";

            var microsoftResponse = await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", p);
            var response = string.IsNullOrWhiteSpace(microsoftResponse) ? null : JsonConvert.DeserializeObject<MicrosoftAuthResponse>(microsoftResponse);
            if (response?.IdToken == null)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTittle, AppResources.AlertMessageInvalidLogin, AppResources.DialogOK);
                return;
            }
            var jwtPayload = response.IdToken.Split(new[] { '.' });

            _Variables.AccessToken = response.AccessToken;
            _Variables.RefreshToken = response.RefreshToken;

            var user = await _RestService.ProcessLoginTokenAsync(jwtPayload[1]);

            // This check runs after the response has been deserialized and split. An empty
            // response or one with no id token has already been rejected above.
            if (string.IsNullOrWhiteSpace(microsoftResponse) || user == null)
            {
                await _DialogService.DisplayAlert(AppResources.AlertTittle, AppResources.AlertMessageInvalidLogin, AppResources.DialogOK);
            }
            else
            {
                await ProcessUserAfterLogin(user);
            }
        }

        /// <summary>
        /// Requires a Username. The e-mail-sent alert follows whenever the reset call finishes
        /// without throwing.
        /// </summary>
        private async Task ResetPassword()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMessageNotification, AppResources.DialogOK);
                return;
            }

            await _RestService.ResetPassword(Username);
            await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMessageEmailSent, AppResources.DialogOK);
        }

        /// <summary>
        /// Clears the session and the Sentry user before resetting the flags, then alerts and goes
        /// to the absolute login route.
        /// </summary>
        private async Task Logout()
        {
            SetVariablesAfterLogout();
            _SentryLogger.RemoveUserInfo();

            LoggedInAsName = string.Empty;
            IsLogoutShown = false;
            IsDeleteShown = false;
            IsLoginShown = true;
            await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMessageLoggedOut, AppResources.DialogOK);
            await Routing.NavigateTo("///login");
        }

        /// <summary>
        /// Any exception becomes null. Login treats null like an unknown reply and shows the
        /// invalid-login alert.
        /// </summary>
        private async Task<string> TryToSendLoginStepOneToService()
        {
            try
            {
                return await _RestService.UserLoginStepOneAsync(Username);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Exceptions become null, which SendLoginStepTwo turns into the invalid-login alert.
        /// </summary>
        private async Task<IncidentsUser> TryToSendLoginStepTwoToService()
        {
            try
            {
                return await _RestService.UserLoginStepTwoAsync(Username, Password, AccessCode);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the confirmation text from localized parts, with ?? "" guarding some of them, and
        /// asks yes or no. Only Delete calls DeleteAccount with IncidentsUserId. A ResponseCode of
        /// exactly "200" counts as success, while any other code, a null result or an exception
        /// shows the delete-error alert. The session variables are left as they are, and the method
        /// returns null on every path.
        /// </summary>
        private async Task<string> TryDeleteAccountOnRestService()
        {
            try
            {
                var message = new System.Text.StringBuilder();
                message.Append(AppResources.TxtMessageRecordDelete + " ");

                message.Append(AppResources.TxtMessageReceiveEmail ?? "");
                message.Append(Environment.NewLine);
                message.Append(Environment.NewLine);
                message.Append(AppResources.TxtMessageApplePay ?? "");
                message.Append(Environment.NewLine);
                message.Append(Environment.NewLine);
                message.Append(AppResources.TxtMessageDeletingAccount + " ");
                message.Append(AppResources.TxtMessageDeleteModules ?? "");

                var result = await _DialogService.DisplayYesNoAlert(AppResources.AlertMessageDeleteAccount,
                                                                    message.ToString(),
                                                                    AppResources.DialogDelete,
                                                                    AppResources.DialogCancel);
                if (result)
                {
                    var deleteResult = await _RestService.DeleteAccount(_Variables.IncidentsUserId);
                    if (deleteResult != null && deleteResult.ResponseCode == "200")
                    {
                        await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMessageAccDeleteReq, AppResources.DialogOK);
                    }
                    else
                    {
                        await _DialogService.DisplayAlert(AppResources.AlertTitleError, AppResources.AlertMessageDeleteError, AppResources.DialogOK);
                    }                        
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleError, AppResources.AlertMessageDeleteError, AppResources.DialogOK);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Flips the masking and the icon together. Nothing is awaited, so the task completes
        /// synchronously.
        /// </summary>
        private async Task RevealPassword()
        {
            if (IsPassword)
            {
                ShowHideImg = _RevealImg; // shows password
                IsPassword = false; // shows password
            }
            else
            {
                ShowHideImg = _ConcealImg; // hides password
                IsPassword = true; // hides password
            }
        }

    }

}
