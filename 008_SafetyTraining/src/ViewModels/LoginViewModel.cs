/*
 * Drives the login screen: credential login, single sign-on through the Microsoft authorize and
 * token endpoints, password reset, logout, account deletion, online/offline switching and password
 * masking. Both sign-in paths end in ProcessUserAfterLogin, which treats the server's UserId
 * either as a status word or as a real id. A status word shows a message and stops; a real id
 * loads the session into Variables, tags the error logger and fetches the menu. Which controls are
 * visible comes from Variables.Auth and SelectedApp in the constructor and is reset by
 * ShowSignedOut. Changing WorkOnline, through OnPropertyChanged, stores the new status and
 * rebuilds the data provider.
 */
using Newtonsoft.Json;
using SafetyTraining.LocalizationResources;
using SafetyTraining.Models;
using SafetyTraining.Services;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Services;
using Splat;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyTraining.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private readonly ISentryLogger _SentryLogger;

        private string _Username;
        private string _Password;
        private bool _IsLoginShown;
        /// <summary>
        /// Sent with every login request, but required by the form only after a device status reply
        /// sets IsAccessCodeShown.
        /// </summary>
        private string _AccessCode;
        private bool _IsAccessCodeShown;
        private bool _WorkOnline;
        private bool _IsLogoutShown;
        private string _LoggedInAsName;
        private string _LoggedInAsLbl;
        private bool _IsDeleteShown;
        private bool _IsCreateAccountShown;
        private bool _IsPassword;
        private string _ShowHideImg;

        public string Username
        {
            get => _Username;
            set => SetProperty(ref _Username, value);
        }

        public string Password
        {
            get => _Password;
            set => SetProperty(ref _Password, value);
        }

        public bool IsLoginShown
        {
            get => _IsLoginShown;
            set => SetProperty(ref _IsLoginShown, value);
        }

        public string AccessCode
        {
            get => _AccessCode;
            set => SetProperty(ref _AccessCode, value);
        }

        public bool IsAccessCodeShown
        {
            get => _IsAccessCodeShown;
            set => SetProperty(ref _IsAccessCodeShown, value);
        }

        /// <summary>
        /// Any change reported for this property runs SetOnlineStatus through the OnPropertyChanged
        /// override below.
        /// </summary>
        public bool WorkOnline
        {
            get => _WorkOnline;
            set => SetProperty(ref _WorkOnline, value);
        }

        public bool IsLogoutShown
        {
            get => _IsLogoutShown;
            set => SetProperty(ref _IsLogoutShown, value);
        }

        public string LoggedInAsName
        {
            get => _LoggedInAsName;
            set => SetProperty(ref _LoggedInAsName, value);
        }

        public string LoggedInAsLbl
        {
            get => _LoggedInAsLbl;
            set => SetProperty(ref _LoggedInAsLbl, value);
        }

        public string AppVersion => Variables.AppVersion;

        public bool IsDeleteShown
        {
            get => _IsDeleteShown;
            set => SetProperty(ref _IsDeleteShown, value);
        }

        public bool IsCreateAccountShown
        {
            get => _IsCreateAccountShown;
            set => SetProperty(ref _IsCreateAccountShown, value);
        }

        /// <summary>
        /// True masks the password entry; RevealPassword flips it together with ShowHideImg so the
        /// two never disagree.
        /// </summary>
        public bool IsPassword
        {
            get => _IsPassword;
            set => SetProperty(ref _IsPassword, value);
        }

        public string ShowHideImg
        {
            get => _ShowHideImg;
            set => SetProperty(ref _ShowHideImg, value);
        }

        public IAsyncCommand LoginCommand { get; }

        public IAsyncCommand LoginAssistanceCommand { get; }

        public IAsyncCommand CreateAccountCommand { get; }

        public IAsyncCommand SsoLoginCommand { get; }

        public IAsyncCommand ResetPasswordCommand { get; }

        public IAsyncCommand LogoutCommand { get; }

        public IAsyncCommand DeleteAccountCommand { get; }

        public IAsyncCommand ShowHidePasswordCommand { get; }

        public LoginViewModel(IRoutingService routing, IVariables variables, IRestService restService, IDialogService dialogService, ISentryLogger sentryLogger)
            : base(routing, variables)
        {
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _SentryLogger = sentryLogger ?? Locator.Current.GetService<ISentryLogger>();

            // Each of these refuses re-entry while running, so a double tap cannot send two login
            // or reset requests.
            LoginCommand = new AsyncCommand(Login, allowsMultipleExecutions: false);
            LoginAssistanceCommand = new AsyncCommand(LoginAssistance, allowsMultipleExecutions: false);
            CreateAccountCommand = new AsyncCommand(CreateAccount, allowsMultipleExecutions: false);
            SsoLoginCommand = new AsyncCommand(SsoLogin, allowsMultipleExecutions: false);
            ResetPasswordCommand = new AsyncCommand(ResetPassword, allowsMultipleExecutions: false);
            // Logout and deletion cannot run while IsValvoToEHS is set. The check runs only when
            // the command re-evaluates CanExecute.
            LogoutCommand = new AsyncCommand(Logout, () => !Variables.IsValvoToEHS, allowsMultipleExecutions: false);
            DeleteAccountCommand = new AsyncCommand(TryDeleteAccountOnRestService, () => !Variables.IsValvoToEHS, allowsMultipleExecutions: false);
            // This one allows overlapping runs; its body finishes synchronously, so each tap
            // simply flips the mask once.
            ShowHidePasswordCommand = new AsyncCommand(RevealPassword);
            LoggedInAsName = Variables.UsersFullName;
            // Auth 0 shows the login form and hides logout and delete; any other value does the
            // reverse. Delete and create-account are also hidden when SelectedApp is 2.
            IsLoginShown = Variables.Auth == 0;
            IsLogoutShown = Variables.Auth != 0;
            IsDeleteShown = Variables.Auth != 0 && Variables.SelectedApp != 2;
            IsCreateAccountShown = Variables.SelectedApp != 2;
            // Only the exact string "online" counts; null or any other text starts the switch off.
            WorkOnline = Variables.OnlineStatus == "online";
            ShowHideImg = _ConcealImg;
            IsPassword = true;

            // The label does not follow LoggedInAsName on its own, so it is rebuilt here and after
            // every change of the name.
            LoggedInAsLbl = AppResources.LblLoggedInAs + ": " + LoggedInAsName;
        }

        public LoginViewModel() : this(null, null, null, null, null) { }

        protected override async Task OnPageAppearing()
        {
            // A blank stored login with Auth 0 clears any leftover session and resets the form;
            // other states keep the flags the constructor set.
            if (string.IsNullOrWhiteSpace(Variables.UsersLogin) && Variables.Auth == 0)
            {
                ShowSignedOut();
            }

            // Picks up the current name, which ShowSignedOut may have just cleared, giving the
            // label text followed by ": " and nothing else.
            LoggedInAsLbl = AppResources.LblLoggedInAs + ": " + LoggedInAsName;
        }

        /// <summary>
        /// Replaces the base back-button handling with a completed task that does nothing.
        /// </summary>
        protected override Task OnBackButton(object source)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs after the base notification. This override is async void, so whoever raised the
        /// change cannot await the status update that follows.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "WorkOnline")
            {
                await SetOnlineStatus();
            }
        }

        private async Task SetOnlineStatus()
        {
            // Going offline needs confirmation, and declining restores WorkOnline and returns
            // before anything is stored; going online is applied without asking.
            if (!WorkOnline)
            {
                if (!await _DialogService.DisplayYesNoAlert(AppResources.TitleGoOffline, AppResources.GoOfflineMsg, AppResources.BtnGoOffline, AppResources.BtnCancel))
                {
                    // If SetProperty reports this change, the handler runs again and takes the
                    // online path, storing "online" and rebuilding the provider.
                    WorkOnline = true;
                    return;
                }
            }

            Variables.OnlineStatus = WorkOnline ? "online" : "offline";

            // Called after the status is stored, so the rebuild runs with the new value already in
            // Variables.
            App.SetupDataProvider();
        }

        private async Task Login()
        {
            if (!await IsLoginFormValid())
            {
                return;
            }

            // A thrown exception during login becomes null, which is reported below as a failed
            // login without resetting the stored device id.
            TrainingUser user = await TryUserLoginOnRestService();
            await ProcessUserAfterLogin(user);
        }

        /// <summary>
        /// Checks the username, then the password, then the access code only when it is shown; the
        /// first gap shows its own alert and stops, so at most one alert appears.
        /// </summary>
        private async Task<bool> IsLoginFormValid()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                await _DialogService.DisplayAlert(AppResources.TitleRequiredEmailUsername, string.Empty, AppResources.BtnOK);
                return false;
            }
            else if (string.IsNullOrWhiteSpace(Password))
            {
                await _DialogService.DisplayAlert(AppResources.TitleRequiredPassword, string.Empty, AppResources.BtnOK);
                return false;
            }
            else if (IsAccessCodeShown && string.IsNullOrWhiteSpace(AccessCode))
            {
                await _DialogService.DisplayAlert(AppResources.TitleRequiredAccessCode, string.Empty, AppResources.BtnOK);
                return false;
            }

            return true;
        }

        private async Task ProcessUserAfterLogin(TrainingUser user)
        {
            // Null means the request failed or threw; it is reported as an invalid login and
            // Variables stay untouched.
            if (user == null)
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.InvalidLoginMsg, AppResources.BtnOK);
                return;
            }

            // UserId doubles as a status channel. These exact, case-sensitive strings are checked
            // in turn, and any other value, an unexpected status word included, falls through to a
            // successful login.
            if (user.UserId == "Invalid")
            {
                // Here the stored UUID is replaced with a fixed value, while the account-state
                // branches below clear the whole session instead.
                Variables.UUID = "xxxxxx";
                await _DialogService.DisplayAlert(AppResources.TitleInvalid, AppResources.InvalidUsernamePasswordMsg, AppResources.BtnOK);
                return;
            }

            if (user.UserId == "Invalid UUID" || user.UserId == "New Device")
            {
                // Reveals the access-code field, so the next Login requires one, and stores the
                // server's UUID for this device type: TabletUUID on a tablet, UUID otherwise.
                IsAccessCodeShown = true;
                Variables.UUID = Variables.IsTablet() ? user.TabletUUID : user.UUID;
                await _DialogService.DisplayAlert(AppResources.TitleAccessCodeRequired, AppResources.AccessCodeRequiredMsg, AppResources.BtnOK);
                return;
            }

            if (user.UserId == "Invalid Access Code")
            {
                await _DialogService.DisplayAlert(AppResources.TitleInvalidAccessCode, AppResources.InvalidAccessCodeMsg, AppResources.BtnOK);
                return;
            }

            if (user.UserId == "Account On Hold")
            {
                // Account-state replies clear the whole local session through Variables.Logout,
                // not just the form flags.
                SetVariablesAfterLogout();
                await _DialogService.DisplayAlert(AppResources.TitleAccountOnHold, AppResources.AccountOnHoldMsg, AppResources.BtnOK);
                return;
            }

            if (user.UserId == "Expired")
            {
                SetVariablesAfterLogout();
                await _DialogService.DisplayAlert(AppResources.TitleExpiredAccount, AppResources.ExpiredAccountMsg + ":\r\n\r\n (555) 010-0100 ext. 1\r\n\r\nsales@vendor.example", AppResources.BtnOK);
                return;
            }

            if (user.UserId == "Expired Account")
            {
                SetVariablesAfterLogout();
                await _DialogService.DisplayAlert(AppResources.TitleExpiredAccount, AppResources.AccountUpgradeMsg, AppResources.BtnOK);
                return;
            }

            // Session values load first so that the logger call and label below read the new
            // user's id, email, login and name.
            SetVariablesAfterLogin(user);

            _SentryLogger.AddUserInfo(Variables.TrainingUserId.ToString(), Variables.UsersEmail, Variables.UsersLogin);

            await _DialogService.DisplayAlert(AppResources.TitleLoginSuccess, AppResources.LoginSuccessMsg, AppResources.BtnOK);

            LoggedInAsName = Variables.UsersFullName;
            LoggedInAsLbl = AppResources.LblLoggedInAs + ": " + LoggedInAsName;
            IsLogoutShown = true;
            // IsLoginShown is not changed on success, so the login form keeps its current
            // visibility.
            IsDeleteShown = Variables.SelectedApp != 2;

            // Awaited after the success alert's task completes; like the loading screen, this
            // needs Shell.Current to be an AppShell.
            await (Shell.Current as AppShell).GetMenuHttp();
        }

        private void SetVariablesAfterLogin(TrainingUser user)
        {
            Variables.LoadVariablesAfterSuccessfulLogin(user, user.SessionToken);
        }

        private void SetVariablesAfterLogout()
        {
            Variables.Logout();
        }

        /// <summary>
        /// Clears the local session and shows the signed-out form.
        /// </summary>
        private void ShowSignedOut()
        {
            SetVariablesAfterLogout();
            LoggedInAsName = string.Empty;
            IsLogoutShown = false;
            IsLoginShown = true;
            IsDeleteShown = false;
        }

        private Task LoginAssistance() => Routing.NavigateTo("///loginassistance");

        private Task CreateAccount() => Routing.NavigateTo("///registration");

        /// <summary>
        /// Runs an authorization-code sign-in in the system browser through WebAuthenticator and
        /// accepts the reply only when it echoes this attempt's random state. The redirect scheme
        /// must match the app's registered callback for WebAuthenticator to return.
        /// </summary>
        private async Task SsoLogin()
        {
            string client_id = "YOUR_CLIENT_ID";

            string redirectUrl = "safetytraining://auth";
            // A fresh state for each attempt; the ordinal comparison below rejects a reply
            // carrying any other value.
            string state = CreateOAuthState();
            string removeState = "&state=" + state;
            // response_mode=query returns code and state as query parameters, which
            // WebAuthenticator exposes in Properties.
            string url = $"https://login.microsoftonline.com/common/oauth2/authorize?client_id={client_id}&response_type=code&redirect_uri={redirectUrl}&scope=openid{removeState}&response_mode=query";

            var authUrl = new Uri(url);
            var callbackUrl = new Uri(redirectUrl);

            // Only TaskCanceledException, which WebAuthenticator throws when the user closes the
            // browser, is caught; other exceptions reach the command.
            try
            {
                WebAuthenticatorResult authResult = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);

                // A missing property map, a missing state or a mismatched state all end in the
                // generic invalid-login alert before the code is read.
                if (authResult?.Properties == null
                    || !authResult.Properties.TryGetValue("state", out string returnedState)
                    || !string.Equals(returnedState, state, StringComparison.Ordinal))
                {
                    await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.InvalidLoginMsg, AppResources.BtnOK);
                    return;
                }

                if (!authResult.Properties.TryGetValue("code", out string code))
                {
                    await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.InvalidLoginMsg, AppResources.BtnOK);
                    return;
                }
                await ProcessSsoCode(code);
            }
            catch (TaskCanceledException) { } // Swallow error.
        }

        /// <summary>
        /// Turns 32 bytes from a cryptographic generator into 64 uppercase hex characters:
        /// BitConverter gives pairs such as "A1-0F-…", and removing the dashes leaves two
        /// characters per byte.
        /// </summary>
        private static string CreateOAuthState()
        {
            byte[] bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Exchanges the code at the token endpoint, sending the same client id and redirect URI as
        /// the authorize request, as the OAuth code flow requires.
        /// </summary>
        private async Task ProcessSsoCode(string code)
        {
            var parameters = new Dictionary<string, string>();
            parameters["grant_type"] = "authorization_code";
            parameters["client_id"] = "YOUR_CLIENT_ID";
            parameters["code"] = code;
            parameters["redirect_uri"] = "safetytraining://auth";

            string microsoftResponse = await TryToPostWebServiceOAuthTokenInRestService(parameters);
            MicrosoftAuthResponse response = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(microsoftResponse);

            // A reply with no id token, or one that deserializes to null, stops here with the
            // invalid-login alert before any token is stored.
            if (response?.IdToken == null)
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.InvalidLoginMsg, AppResources.BtnOK);
                return;
            }

            // A JWT is header, payload and signature joined by dots, so claims[1] is the payload
            // segment, still base64url-encoded, that the server receives.
            var claims = response.IdToken.Split('.');

            // Stored before the server check below, so they remain set whichever way that check
            // goes; the loading screen later picks its verification path from RefreshToken.
            Variables.AccessToken = response.AccessToken;
            Variables.RefreshToken = response.RefreshToken;

            TrainingUser user = await TryToProcessLoginTokenInRestService(claims);
            if (string.IsNullOrWhiteSpace(microsoftResponse) || user == null)
            {
                await _DialogService.DisplayAlert(AppResources.TitleAlert, AppResources.InvalidLoginMsg, AppResources.BtnOK);
                return;
            }

            await ProcessUserAfterLogin(user);
        }

        /// <summary>
        /// Only a username is required. The "sent" alert appears whether or not the request
        /// succeeded, because TryToResetPasswordInRestService swallows every failure.
        /// </summary>
        private async Task ResetPassword()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.RequiredEmailMsg, AppResources.BtnOK);
                return;
            }

            await TryToResetPasswordInRestService();
            await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.ResetPasswordSentMsg, AppResources.BtnOK);
        }

        private async Task Logout()
        {
            // Clears the session and untags the logger before the alert; the label rebuilt
            // afterwards therefore shows an empty name.
            ShowSignedOut();
            _SentryLogger.RemoveUserInfo();

            await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.LogoutSuccessMsg, AppResources.BtnOK);

            LoggedInAsLbl = AppResources.LblLoggedInAs + ": " + LoggedInAsName;
            await Routing.NavigateTo("///login");
        }

        private async Task<TrainingUser> TryUserLoginOnRestService()
        {
            try
            {
                return await _RestService.UserLogin(Username, Password, AccessCode);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Asks for confirmation first; declining does nothing and shows no message. The returned
        /// string is null on every path.
        /// </summary>
        private async Task<string> TryDeleteAccountOnRestService()
        {
            try
            {
                if (await _DialogService.DisplayYesNoAlert(AppResources.TitleDeleteAccountConfirm, AppResources.DeleteAccountConfirmMsg, AppResources.BtnDelete, AppResources.BtnCancel))
                {
                    var response = await _RestService.DeleteAccount(Variables.TrainingUserId);

                    // Success means the body, with leading CR and LF removed, equals the JSON
                    // string literal "Success" including its quotes. For example,
                    // "\r\n\"Success\"" passes, while a trailing newline or a bare Success without
                    // quotes counts as failure.
                    if (response.TrimStart(new Char[] { '\r', '\n' }) == "\"Success\"")
                    {
                        ShowSignedOut();
                        _SentryLogger.RemoveUserInfo();
                        LoggedInAsLbl = AppResources.LblLoggedInAs + ": " + LoggedInAsName;
                        await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.DeleteAccountSuccessMsg, AppResources.BtnOkSmall);
                    }
                    else
                    {
                        await _DialogService.DisplayAlert(AppResources.TitleError, AppResources.DeleteAccountErrorMsg, AppResources.BtnOkSmall);
                    }
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.TitleError, AppResources.DeleteAccountErrorMsg, AppResources.BtnOkSmall);
            }

            return null;
        }

        private async Task<TrainingUser> TryToProcessLoginTokenInRestService(string[] claims)
        {
            try
            {
                // A token with no dot gives an array of one entry, so this index throws and
                // becomes null, like any service error.
                return await _RestService.ProcessLoginTokenAsync(claims[1]);
            }
            catch
            {
                return null;
            }
        }

        private async Task<string> TryToPostWebServiceOAuthTokenInRestService(Dictionary<string, string> parameters)
        {
            try
            {
                // Any failure becomes an empty string rather than null, and the caller then
                // deserializes that string.
                return await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", parameters);
            }
            catch
            {
                return string.Empty;
            }
        }

        private async Task TryToResetPasswordInRestService()
        {
            try
            {
                await _RestService.ResetPassword(Username);
            }
            catch { }
        }

        /// <summary>
        /// Masked state pairs with the conceal image and unmasked with the reveal image; each run
        /// swaps both values together.
        /// </summary>
        private async Task RevealPassword()
        {
            if (IsPassword)
            {
                ShowHideImg = _RevealImg;
                IsPassword = false;
            }
            else
            {
                ShowHideImg = _ConcealImg;
                IsPassword = true;
            }
        }

        private const string _ConcealImg = "conceal.png";
        private const string _RevealImg = "reveal.png";
    }
}
