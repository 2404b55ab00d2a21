using Splat;
using SQLite;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using SafetyInspection.Services;
using SafetyInspection.Models;
using SafetyReports.Models;
using SafetyReports.Resources;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Newtonsoft.Json;

namespace SafetyInspection.Views
{
    public partial class LoginPage : ContentPage
    {
        protected override async void OnAppearing()
        {
            if (await _Variables.HasNetwork(true))
            {
                IsBusy = true;

                Shell.SetTitleView(this, await _Variables.GetHeaderAsync());
                MasterAccountStack.IsVisible = false;

                // While a download is running, the page opens on the Download tab and skips all
                // the login setup below.
                if (_Variables.Downloading == 1)
                {
                    AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                    LoginStackLayout.IsVisible = false;
                    DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                    DownloadLayout.IsVisible = true;
                    SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                    SyncLayout.IsVisible = false;
                }
                else
                {
                    // An empty job state counts as online, so the checks below always see either
                    // "online" or "offline".
                    if (_Variables.JobStat == "")
                    {
                        //If Offline Set Offline Else Set Online
                        _Variables.JobStat = "online";
                    }

                    //Download Tab
                    LoadDownloadTypes();

                    if (_Variables.Auth == 1)
                    {
                        if (_Variables.UsersLogin != "")
                        {
                            LoggedInAsLbl.Text = AppResources.LblLoggedInAs + ": " + _Variables.UsersLogin;
                            FormsLoginStack.IsVisible = true;
                        }
                        else
                        {
                            LoggedInAsLbl.Text = AppResources.LblLoggedInAs + ": " + _Variables.UsersName;
                            FormsLoginStack.IsVisible = false;
                        }

                        AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                        LoginStackLayout.IsVisible = true;
                        DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                        DownloadLayout.IsVisible = false;
                        SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                        SyncLayout.IsVisible = false;

                        //FULL APP
                        if (_Variables.AppMode == "F" && _Variables.JobStat == "online")
                        {
                            //Master Account
                            await LoadMasterAccounts();
                        }

                        LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;

                        deleteAccountBtn.IsVisible = _Variables.SelectedApp != Apps.Unified.GetInt();

                        EmailEntry.Text = _Variables.UsersLogin;
                        PasswordEntry.Text = _Variables.PassCode;

                        ResetPasswordLabel.IsVisible = true;
                        LoginAssistanceLabel.IsVisible = false;
                        CreateAccountLabel.IsVisible = false;
                        // Single sign-on is hidden inside the combined app.
                        SsoLoginButton.IsVisible = !AppShell.CurrentInstance.IsCombinedApp;

                        //App Mode
                        if (_Variables.AppMode == "B" && !AppShell.CurrentInstance.IsCombinedApp)
                        {
                            OnlineOfflineStack.IsVisible = true;
                            FreeAccountStack.IsVisible = true;
                            DownloadTypeStack.IsVisible = false;
                        }
                        else
                        {
                            OnlineOfflineStack.IsVisible = true;
                            FreeAccountStack.IsVisible = false;
                            DownloadTypeStack.IsVisible = true;
                        }

                        //Job Stat
                        if (_Variables.JobStat == "offline")
                        {
                            OnlineOfflineBtn.BackgroundColor = Color.FromHex("#000");
                            OnlineOfflineBtn.TextColor = Color.FromHex("#fff");
                            OnlineOfflineBtn.Text = AppResources.BtnOffline;
                        }
                        else
                        {
                            OnlineOfflineBtn.BackgroundColor = Color.FromHex("#0A9C4A");
                            OnlineOfflineBtn.TextColor = Color.FromHex("#fff");
                            OnlineOfflineBtn.Text = AppResources.BtnOnline;
                        }

                        //Auto Crop Photos
                        if (_Variables.AutoCropPhotos == "Y")
                        {
                            AutoCropIsChecked = true;
                        }
                        else
                        {
                            AutoCropIsChecked = false;
                        }
                        AutoCropPhotosStack.IsVisible = true;

                        //Download Database
                        if (_Variables.DBDownload == "")
                        {
                            DefaultDownloadStatusOneLbl = "";
                            DefaultDownloadStatusTwoLbl = "";
                            // DownloadType[0] is always present here because LoadDownloadTypes
                            // filled the list above.
                            SelectedDownloadType = DownloadType[0];
                        }
                        else
                        {
                            DefaultDownloadStatusOneLbl = AppResources.LblDownloaded + ": " + _Variables.DBDownload;
                            DefaultDownloadStatusTwoLbl = "";
                            SelectedDownloadType = DownloadType[0];
                        }

                        //Load Jobs To Sync
                        if (_Variables.DBSyncDate == "")
                        {
                            ExistingInspectionsDownloadStatusOneLbl = "";
                            ExistingInspectionsDownloadStatusTwoLbl = "";
                            ExistingInspectionsDownloadStatusThreeLbl = "";
                        }
                        else
                        {
                            ExistingInspectionsDownloadStatusOneLbl = AppResources.LblDownloaded + ": " + _Variables.DBSyncDate;
                            ExistingInspectionsDownloadStatusTwoLbl = "";
                            ExistingInspectionsDownloadStatusThreeLbl = "";
                        }

                        await LoadJobsToSync();

                        // ShowSync works once: it opens the Sync tab on this appearance and is
                        // then cleared, so later visits open on Account.
                        if (ShowSync)
                        {
                            AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                            LoginStackLayout.IsVisible = false;
                            DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                            DownloadLayout.IsVisible = false;
                            SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                            SyncLayout.IsVisible = true;
                            ShowSync = false;
                        }
                    }
                    else
                    {
                        LoggedInAsLbl.Text = "";

                        AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                        LoginStackLayout.IsVisible = true;
                        DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                        DownloadLayout.IsVisible = false;
                        SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                        SyncLayout.IsVisible = false;

                        MasterAccountStack.IsVisible = false;
                        LogoutLbl.IsVisible = false;
                        deleteAccountBtn.IsVisible = false;

                        EmailEntry.Text = "";
                        PasswordEntry.Text = "";

                        AutoCropPhotosStack.IsVisible = false;

                        // With no user signed in, the Unified app shows reset password but not
                        // create account, and every other app shows the opposite.
                        ResetPasswordLabel.IsVisible = _Variables.SelectedApp == (int) Apps.Unified;
                        LoginAssistanceLabel.IsVisible = true;
                        CreateAccountLabel.IsVisible = !(_Variables.SelectedApp == (int) Apps.Unified);
                    }

                    IsBusy = false;
                }

                IsBusy = false;
            }

            // The language list is built only for WatchEHS, and this runs even when there is no
            // network.
            if (_Variables.SelectedApp == (int)Apps.WatchEHS)
            {
                LoadLanguage();
            }
        }

        //Load Download Types
        void LoadDownloadTypes()
        {
            // The list is filled once for the life of the page, so later appearances keep the
            // labels and colours set the first time.
            if (DownloadType.Count > 0)
            {
                return;
            }

            // ValvoTo EHS uses fixed English labels in gray; other apps use localized labels in
            // blue. In both cases "1" is Full and is checked by default.
            if (_Variables.IsValvoToEHS)
            {
                DownloadType.Add(new RadioButtonListItem()
                {
                    Value = "1",
                    Color = RadioButtonColor.Gray,
                    Label = "Full", 
                    IsChecked = true
                });

                DownloadType.Add(new RadioButtonListItem()
                {
                    Value = "2",
                    Color = RadioButtonColor.Gray,
                    Label = "Incremental"
                });
            }
            else
            {
                DownloadType.Add(new RadioButtonListItem()
                {
                    Value = "1",
                    Color = RadioButtonColor.Blue,
                    Label = AppResources.RbtFull, 
                    IsChecked = true
                });

                DownloadType.Add(new RadioButtonListItem()
                {
                    Value = "2",
                    Color = RadioButtonColor.Blue,
                    Label = AppResources.RbtIncremental
                });
            }

            if (SelectedDownloadType == null)
            {
                SelectedDownloadType = DownloadType[0];
            }
        }

        void LoadLanguage()
        {
            Languages.Clear();

            foreach (KeyValuePair<string, string> lang in EnumExtensions.GetLanguageList())
            {
                DropDownListItem language = new DropDownListItem();
                language.Value = lang.Value.ToString();
                language.Text = lang.Key.ToString();

                Languages.Add(language);
            }

            if (Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null) != null)
            {
                //Returns Selected Type
                PreferedLanguage = Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null);

                // Single throws when no language in the list matches, or when more than one does;
                // this covers a stored preference and the device culture alike.
                SelectedLanguage = Languages.Single(pro =>
                    pro.Value == PreferedLanguage);

            }
            else
            {
                // With no saved preference, the two-letter code of the current culture must be one
                // of the listed values.
                SelectedLanguage = Languages.Single(pro =>
                    pro.Value == LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName);

            }
        }

        private void SelectedLanguage_ItemSelected(object sender, EventArgs e)
        {
            // The old value is read before it is overwritten so the check at the end can tell
            // whether the language really changed.
            string initialLanguageValue = Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null);


            if (Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null) != null)
            {
                //Returns Selected Language
                Xamarin.Essentials.Preferences.Set("UserPreferedLanguage", SelectedLanguage.Value);
                PreferedLanguage = Preferences.Get("UserPreferedLanguage", null);

                SelectedLanguage = Languages.Single(pro =>
                    pro.Value == PreferedLanguage);

                // When a preference already existed the culture is set here, and it may be set
                // again below.
                SafetyInspection.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(PreferedLanguage));
            }
            else
            {
                //Returns Selected Language
                Xamarin.Essentials.Preferences.Set("UserPreferedLanguage", SelectedLanguage.Value);

                SelectedLanguage = Languages.Single(pro =>
                    pro.Value == SelectedLanguage.Value);
            }

            if (initialLanguageValue != SelectedLanguage.Value && _Variables.SelectedApp==(int)Apps.WatchEHS)
            {
                SafetyInspection.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(SelectedLanguage.Value));
                // The shell is rebuilt so that every page picks up the new culture; this happens
                // only for WatchEHS and only when the value changed.
                Application.Current.MainPage = new AppShell();
            }
        }

        /// <summary>
        /// Returning true consumes the back press, so the user cannot leave the login page that
        /// way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Disable Back Button Android
            return true;
        }

        private async void AccountCommand(object sender, EventArgs e)
        {
            AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
            LoginStackLayout.IsVisible = true;
            DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
            DownloadLayout.IsVisible = false;
            SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
            SyncLayout.IsVisible = false;
        }

        private async void DownloadCommand(object sender, EventArgs e)
        {
            // A Userid of "0" means no one is signed in; the Download, Sync and online or offline
            // controls ask the user to log in first.
            if (_Variables.Userid != "0")
            {
                AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                LoginStackLayout.IsVisible = false;
                DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                DownloadLayout.IsVisible = true;
                SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                SyncLayout.IsVisible = false;
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.DownloadTabValidateMsg, AppResources.BtnOkay);
            }
        }

        private async void SyncCommand(object sender, EventArgs e)
        {
            if (_Variables.Userid != "0")
            {
                if (_Variables.AppMode == "B")
                {
                    var result = await DisplayAlert(AppResources.UpgradeFullVersionTitle, AppResources.UpgradeFullVersionMsg, AppResources.BtnUpgrade, AppResources.BtnCancel);

                    if (result)
                    {
                        InAppUpgradePage popup = new InAppUpgradePage();
                        await Navigation.PushModalAsync(popup);
                    }
                }
                else
                {
                    AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                    LoginStackLayout.IsVisible = false;
                    DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                    DownloadLayout.IsVisible = false;
                    SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                    SyncLayout.IsVisible = true;
                }
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.SyncTabClickValidateMsg, AppResources.BtnOkay);
            }
        }

        //Switch Master Context
        private async void MasterAccount_ItemSelected(object sender, EventArgs e)
        {
            // Picking the account that is already active does nothing; int.Parse throws if the
            // value is not a whole number.
            if (int.Parse(SelectedMasterAccount.Value) != _Variables.AccountID)
            {
                IsBusy = true;

                //Sync Master Account Preferences
                await UpdateMasterAccount();

                //Set Master Account Currently Selected
                _Variables.AccountID = int.Parse(SelectedMasterAccount.Value);
                // The current job id is cleared because it belongs to the previous account.
                _Variables.CurrentJobId = "";

                AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                LoginStackLayout.IsVisible = false;
                DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                DownloadLayout.IsVisible = true;
                SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                SyncLayout.IsVisible = false;

                // A change of account always reloads the full download set, the first entry in the
                // list.
                SelectedDownloadType = DownloadType[0];
                await DownloadDefaultDatabases();

                IsBusy = false;
            }
        }

        //Auto Crop Photos
        private async void AutoCropPhotosCheckChanged(object sender, EventArgs e)
        {
            IsBusy = true;

            if (AutoCropIsChecked)
            {
                _Variables.AutoCropPhotos = "Y";
            }
            else
            {
                _Variables.AutoCropPhotos = "N";
            }

            IsBusy = false;
        }

        private void PerformUserLogout()
        {
            _Variables.Logout();
            _CrashReporting.RemoveUserInfo();
        }

        //Reveal Password
        private string RevealPassword()
        {
            if (PasswordEntry.IsPassword)
            {
                RevealPasswordImg.Source = "conceal.png";
                PasswordEntry.IsPassword = false;
            }
            else
            {
                RevealPasswordImg.Source = "reveal.png";
                PasswordEntry.IsPassword = true;
            }

            return "";
        }

        //Reset Email Password
        private async Task<string> ResetPasswordHttp()
        {
            // An empty email returns "0" with no request sent; "1" means the reset request was
            // sent.
            if (String.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.ResetValidateEmailMsg, AppResources.BtnOkay);

                return "0";
            }


            await _RestService.ResetPassword(EmailEntry.Text);
            await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.ResetSuccessMsg, AppResources.BtnOkay);

            return "1";
        }

        //Login Command
        private async void LoginCommand(object sender, EventArgs e)
        {
            // The login runs only when the email field is visible and both fields hold more than
            // whitespace.
            if (EmailEntry.IsVisible)
            {
                if (String.IsNullOrWhiteSpace(EmailEntry.Text) || String.IsNullOrWhiteSpace(PasswordEntry.Text))
                {
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.LoginSuccessAlertTitle, AppResources.BtnOkay);
                }
                else
                {
                    SendLoginStepOne();
                }
            }
        }

        //Delete User Account
        private async void DeleteAccount(object sender, EventArgs e)
        {
            RestService _restService = new RestService(null, null);

            var parameters = new Dictionary<string, string>();

            string accountType = "";

            try
            {
                // The account type sent with the request is picked in this order: Apple Pay first,
                // then a mode "B" free trial, and "Full" otherwise.
                if (_Variables.ApplePay == "1")
                {
                    accountType = "Apple Pay";
                }
                else if (_Variables.AppMode == "B")
                {
                    accountType = "Free Trial";
                }
                else
                {
                    accountType = "Full";
                }

                parameters["userid"] = _Variables.Userid;
                parameters["accounttype"] = accountType;

                // Nothing is sent unless the user confirms; a cancel leaves IsBusy unchanged, and
                // the finally block clears it on every path.
                var displayAlertsResult = await DisplayAlert(AppResources.AccountDeletionTitle, AppResources.AccountDeletionMsg, AppResources.BtnDelete, AppResources.BtnCancel);

                if (displayAlertsResult)
                {
                    IsBusy = true;

                    string siteURL = _Variables.GetServerDomain() + "/loginserv.asmx/DeleteAccount";
                    string result = await _restService.PostWebServiceAsync(siteURL, parameters);

                    // The service answers with a JSON string, so success is the literal text
                    // "Success" with its quotes, after leading carriage returns and line feeds are
                    // trimmed; any other body counts as a failure.
                    if (result.TrimStart(new char[] { '\r', '\n' }) == "\"Success\"")
                    {
                        // success
                        await _DialogService.DisplayAlert(
                            AppResources.NotificationAlertTitle,
                            AppResources.AccountDeletionSuccessMsg,
                            AppResources.BtnOkay
                        );
                    }
                    else
                    {
                        await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.AccountDeletionErrorMsg, AppResources.BtnOkay);
                    }

                    IsBusy = false;
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.AccountDeletionErrorMsg, AppResources.BtnOkay);
            }
            finally
            {
                IsBusy = false;
            }
        }

        //Online Offline Logic
        private async void OnlineOfflineCommand(object sender, EventArgs e)
        {
            if (_Variables.Userid != "0")
            {
                // Mode "B" cannot go offline or sync; the user is offered the upgrade page
                // instead.
                if (_Variables.AppMode == "B")
                {
                    var result = await DisplayAlert(AppResources.UpgradeFullVersionTitle, AppResources.UpgradeFullVersionMsg, AppResources.BtnUpgrade,AppResources.BtnCancel);

                    if (result)
                    {
                        InAppUpgradePage popup = new InAppUpgradePage();
                        await Navigation.PushModalAsync(popup);
                    }
                }
                else
                {
                    if (_Variables.JobStat == "offline")
                    {
                        // Rows with u = 'Y' are the inspections still waiting to sync; when any
                        // exist the user is told and sent to the Sync tab, but the state still
                        // switches to online.
                        var jobsToSync = await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE u = 'Y'");

                        if (jobsToSync.Count > 0)
                        {
                            await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.SyncInspectionsOfflineMsg, AppResources.BtnOkay);

                            AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                            LoginStackLayout.IsVisible = false;
                            DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                            DownloadLayout.IsVisible = false;
                            SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                            SyncLayout.IsVisible = true;
                        }

                        //Set Offline To Online Stat                    
                        _Variables.JobStat = "online";

                        OnlineOfflineBtn.BackgroundColor = Color.FromHex("#0A9C4A");
                        OnlineOfflineBtn.TextColor = Color.FromHex("#fff");
                        OnlineOfflineBtn.Text = AppResources.BtnOnline;

                        ((Application.Current.MainPage as AppShell).CurrentPage as BottomTabsPage).UpdateHeader();
                    }
                    else 
                    {
                        var result = await DisplayAlert(AppResources.OfflineClickAlertTitle, AppResources.OfflineClickAlertMsg, AppResources.BtnGoOffline,AppResources.BtnCancel);

                        if (result)
                        {
                            //Set Online To Offline Stat
                            _Variables.JobStat = "offline";

                            OnlineOfflineBtn.BackgroundColor = Color.FromHex("#000");
                            OnlineOfflineBtn.TextColor = Color.FromHex("#fff");
                            OnlineOfflineBtn.Text = AppResources.BtnOffline;

                            ((Application.Current.MainPage as AppShell).CurrentPage as BottomTabsPage).UpdateHeader();
                        }
                    }
                }            
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.OnlineClickAlertMsg, AppResources.BtnOkay);
            }
        }

        private async void SSOLoginCommand(object sender, EventArgs e)
        {
            try
            {
                var tenantId = "common";
                var clientId = "YOUR_CLIENT_ID";
                var state = CreateStateValue();

                var authUrl = new Uri($"https://login.microsoftonline.com/{ tenantId }/oauth2/authorize?client_id={clientId}&response_type=code&redirect_uri=safetyreports://auth&scope=openid&state={state}&response_mode=query");
                var callbackUrl = new Uri("safetyreports://auth");

                var authenticationResult = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);

                // The state must come back unchanged under an ordinal comparison; a missing
                // result, missing properties or any mismatch in text or case stops the login here,
                // before the code is read.
                if (authenticationResult == null
                    || authenticationResult.Properties == null
                    || !authenticationResult.Properties.TryGetValue("state", out var returnedState)
                    || !string.Equals(returnedState, state, StringComparison.Ordinal))
                {
                    await _DialogService.DisplayAlert(
                        AppResources.ProcessSSOAlertTitle,
                        AppResources.ProcessSSOInvalidAlertMsg,
                        AppResources.BtnOkay
                    );
                    return;
                }

                // This indexer throws KeyNotFoundException when the callback carries no "code",
                // and only TaskCanceledException is caught below, so that case is not handled in
                // this method.
                var code = authenticationResult.Properties["code"];

                await ProcessSSOCode(code);
            }
            catch (TaskCanceledException)
            {
                // User stopped auth
            }
        }

        private static string CreateStateValue()
        {
            // 16 bytes from the cryptographic generator give 128 bits, so the value sent to the
            // sign-in page cannot be predicted and a redirect that carries a different state is
            // turned away below.
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // Hex-encodes the 16 random bytes with the dashes stripped, so the state is always 32
            // uppercase hex characters, for example "0A1B..." with no separators, and can go into
            // the query string as it stands.
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        private async void UpgradeCommand(object sender, EventArgs e)
        {
            InAppUpgradePage popup = new InAppUpgradePage();
            await Navigation.PushModalAsync(popup);
        }

        private async Task ProcessSSOCode(string code)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>
            {
                {"grant_type","authorization_code" },
                {"client_id", "YOUR_CLIENT_ID" },
                {"code", code },
                {"redirect_uri","safetyreports://auth" }
            };

            var microsoftResponse = await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", postData);

            // An empty or whitespace reply from the token endpoint is shown as an invalid sign-in
            // instead of being parsed.
            if (string.IsNullOrWhiteSpace(microsoftResponse))
            {
                await _DialogService.DisplayAlert(
                    AppResources.ProcessSSOAlertTitle,
                    AppResources.ProcessSSOInvalidAlertMsg,
                    AppResources.BtnOkay
                );
                return;
            }

            // Deserialization gives null for a body like "null", and IdToken can be null, so
            // either one fails on the next line.
            var authResponse = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(microsoftResponse);

            // An ID token is three dot-separated base64url parts, header.payload.signature, so
            // index 1 is the claims payload passed on below; a token with fewer than two parts
            // throws here.
            var tokenData = authResponse.IdToken.Split('.');

            _Variables.AccessToken = authResponse.AccessToken;
            _Variables.RefreshToken = authResponse.RefreshToken;

            var model = await _RestService.ProcessLoginTokenAsync(tokenData[1]);

            await ProcessUserAfterLogin(model);
        }
    }
}
