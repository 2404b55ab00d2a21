using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using SafetyInspection.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using SafetyInspection.Helpers;
using Sri.Xamarin.Models;
using Sri.Xamarin.Interfaces;
using Xamarin.Essentials;
using SafetyReports.Models;
using SafetyReports.Resources;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Handles a sign-in result already turned into a user object. The UUID field doubles as a
        /// status: the texts "Invalid UUID", "Account On Hold" and "Expired" mean the sign-in was
        /// refused, and any other value counts as success. IsBusy is set here and cleared on every
        /// path before returning.
        /// </summary>
        private async Task ProcessUserAfterLogin(InspUser user) {
            IsBusy = true;
            if (user == null) {
                await _DialogService.DisplayAlert(
                    AppResources.InvalidAccountAlertTitle,
                    AppResources.InvalidAccountAlertMsg,
                    AppResources.BtnOkay);
                IsBusy = false;
                return;
            }
            // Sentinel compare is exact and case-sensitive, so any other spelling from the server
            // falls through to the success branch.
            if (user.UUID == "Invalid UUID") {
                await _DialogService.DisplayAlert(
                    AppResources.LoginFailedAlertTitle,
                    AppResources.LoginFailedAlertMsg,
                    AppResources.BtnOkay);
                // A failed sign-in leaves a placeholder identity with Userid "0" and Auth 0 rather
                // than empty values, so later code sees an explicit unauthenticated user.
                _Variables.UUID = "xxxxxx";
                _Variables.Userid = "0";
                _Variables.UserType = "f";
                _Variables.Auth = 0;
            }
            else if (user.UUID == "Account On Hold") {
                // On hold clears the whole session, including credentials, the selected account
                // and the current job, and drops the app back to mode "F". This is broader than
                // the failed and expired branches, which only reset the identity fields.
                await _DialogService.DisplayAlert(AppResources.AccountHoldAlertTitle, AppResources.AccountHoldAlertMsg, AppResources.BtnOkay);
                _Variables.UUID = "";
                _Variables.Userid = "0";
                _Variables.UserType = "";
                _Variables.UsersEmail = "";
                _Variables.UsersLogin = "";
                _Variables.PassCode = "";
                _Variables.AccountID = 0;
                _Variables.IsFree = true;
                _Variables.CurrentJobId = "0";
                _Variables.CurrentJobName = "";
                _Variables.CurrentCompany = "";
                _Variables.CurrentLocation = "";
                _Variables.CurrentJobMode = "";
                _Variables.CurrentJobType = 1;
                _Variables.PerpetualJob = "";
                _Variables.DueDate = "";
                _Variables.AppMode = "F";
                _Variables.PhotoGalleryEnabled = false;
            }
            else if (user.UUID == "Expired") {
                await _DialogService.DisplayAlert(AppResources.ExpiredAccountAlertTitle, AppResources.ExpiredAlertMsg, AppResources.BtnOkay);
                _Variables.UUID = "xxxxxx";
                _Variables.Userid = "0";
                _Variables.UserType = "f";
                _Variables.Auth = 0;
            }
            else {
                // The photo flag lookup never throws. Any failure reads as false, so a missing
                // flag cannot block a sign-in that otherwise succeeded.
                var photoGalleryEnabled = await TryGetPhotoControlFlagAsync();
                // Stores the typed email and password together with the user, so the entry fields
                // must still hold what was submitted when this runs.
                _Variables.LoadVariablesAfterSuccessfulLogin(user, EmailEntry.Text, PasswordEntry.Text, photoGalleryEnabled, user.SessionToken);
                SelectedDownloadType = DownloadType.FirstOrDefault(x => x.Value == "1");
                // int.Parse throws on a null or non-numeric AccountId. An AccountId of 0 means the
                // user has no company account, so the download type choice is hidden.
                if (int.Parse(user.AccountId) == 0) { //does the user have an account id
                    DownloadTypeStack.IsVisible = false;
                }
                else {
                    DownloadTypeStack.IsVisible = true;
                }
                LoggedInAsLbl.Text = AppResources.LblLoggedInAs + ": " + user.Name;
                LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;
                deleteAccountBtn.IsVisible = (_Variables.SelectedApp != Apps.Unified.GetInt());
                LoginAssistanceLabel.IsVisible = false;
                CreateAccountLabel.IsVisible = false;
                OnlineOfflineStack.IsVisible = true;
                _CrashReporting.AddUserInfo(_Variables.Userid, _Variables.UsersEmail, _Variables.UsersName);
                await _DialogService.DisplayAlert(AppResources.LoginSuccessAlertTitle, AppResources.LoginSuccessAlertMsg, AppResources.BtnOkay);
                // Downloading defaults is optional. Cancel skips it, but the menus below still
                // load.
                bool answer = await DisplayAlert(AppResources.DownloadDefaultAlertTitle, AppResources.DownloadDefaultAlertMsg, AppResources.BtnDownload, AppResources.BtnCancel);
                if (answer) {
                    // Switches the page to the download tab by highlighting its button and hiding
                    // the login and sync panels before the download starts.
                    AccountBtn.BackgroundColor = Color.FromHex("#fff");
                    LoginStackLayout.IsVisible = false;
                    DownloadBtn.BackgroundColor = Color.FromHex("#C9C9C9");
                    DownloadLayout.IsVisible = true;
                    SyncBtn.BackgroundColor = Color.FromHex("#fff");
                    SyncLayout.IsVisible = false;
                    await DownloadDefaultDatabases();
                }
                // dynamic loading menus
                await ((AppShell)Xamarin.Forms.Shell.Current).GetMenuHttp();
            }
            // On success the menus load twice, once inside the success branch and again here,
            // because this call runs on every path that reaches this point.
            IsBusy = false;
            // dynamic loading menus
            await ((AppShell)Xamarin.Forms.Shell.Current).GetMenuHttp();
        }

        /// <summary>
        /// Sends the credentials and a "~"-joined device key (platform, app version, model) and
        /// reads the reply as a list of users. Only the first entry is used. Always returns "0", so
        /// callers cannot read the outcome from the return value.
        /// </summary>
        private async Task<string> SendLoginStepOne() {
            IsBusy = true;
            var postData = new Dictionary<string, string>();
            postData.Add("username", EmailEntry.Text);
            postData.Add("password", PasswordEntry.Text);
            string syskey = "SYSKEY_PLACEHOLDER~" + Device.RuntimePlatform + "~" + Variables.AppVer + "~" + DeviceInfo.Model;
            postData.Add("syskey", syskey);
            var uri = _Variables.GetServerDomain() + "/loginserv.asmx/getuseruuid";
            var result = await _RestService.PostWebServiceAsync(uri, postData);
            // Deserializes before any empty check. A null result from the REST call would throw
            // here, while the text "null" or "[]" reaches the invalid-account alert.
            List<InspUser> userObj = JsonConvert.DeserializeObject<List<InspUser>>(result);
            // This replace runs after the parse, so it has no effect on userObj.
            result = result.Replace("/g", "");
            if (userObj == null || userObj.Count == 0) {
                await _DialogService.DisplayAlert(AppResources.InvalidAccountAlertTitle, AppResources.InvalidAccountAlertMsg, AppResources.BtnOkay);
                IsBusy = false;
                return "0";
            }
            if (userObj[0].UUID == "Invalid UUID") {
                await _DialogService.DisplayAlert(AppResources.LoginFailedAlertTitle, AppResources.LoginFailedAlertMsg, AppResources.BtnOkay);
                _Variables.UUID = "xxxxxx";
                _Variables.Userid = "0";
                _Variables.UserType = "f";
            }
            else if (userObj[0].UUID == "Account On Hold") {
                await _DialogService.DisplayAlert(AppResources.AccountHoldAlertTitle, AppResources.AccountHoldAlertMsg, AppResources.BtnOkay);
                _Variables.UUID = "";
                _Variables.Userid = "0";
                _Variables.UserType = "";
                _Variables.UsersEmail = "";
                _Variables.UsersLogin = "";
                _Variables.UsersHistoryUrl = "";
                _Variables.PassCode = "";
                _Variables.AccountID = 0;
                _Variables.IsFree = true;
                _Variables.CurrentJobId = "0";
                _Variables.CurrentJobName = "";
                _Variables.CurrentCompany = "";
                _Variables.CurrentLocation = "";
                _Variables.CurrentJobMode = "";
                _Variables.CurrentJobType = 1;
                _Variables.PerpetualJob = "";
                _Variables.DueDate = "";
                _Variables.AppMode = "F";
                _Variables.PhotoGalleryEnabled = false;
            }
            else if (userObj[0].UUID == "Expired") {
                await _DialogService.DisplayAlert(AppResources.ExpiredAccountAlertTitle, AppResources.ExpiredAlertMsg, AppResources.BtnOkay);
                _Variables.UUID = "xxxxxx";
                _Variables.Userid = "0";
                _Variables.UserType = "f";
            }
            else if (userObj[0].UUID == "Expired Account") {
                await _DialogService.DisplayAlert(AppResources.ExpiredAccountAlertTitle, AppResources.ExpiredAccountAlertMsg, AppResources.BtnOkay);
                _Variables.UUID = "xxxxxx";
                _Variables.Userid = "0";
                _Variables.UserType = "f";
            }
            else {
                var photoGalleryEnabled = await TryGetPhotoControlFlagAsync();
                _Variables.LoadVariablesAfterSuccessfulLogin(userObj[0], EmailEntry.Text, PasswordEntry.Text, photoGalleryEnabled, userObj[0].SessionToken);
                SelectedDownloadType = DownloadType.FirstOrDefault(x => x.Value == "1");
                if (int.Parse(userObj[0].AccountId) == 0) { //does the user have an account id
                    DownloadTypeStack.IsVisible = false;
                }
                else {
                    DownloadTypeStack.IsVisible = true;
                }
                LoggedInAsLbl.Text = AppResources.LblLoggedInAs + ": " + EmailEntry.Text;
                LogoutLbl.IsVisible = !_Variables.IsValvoToEHS;
                deleteAccountBtn.IsVisible = (_Variables.SelectedApp != Apps.Unified.GetInt());
                LoginAssistanceLabel.IsVisible = false;
                CreateAccountLabel.IsVisible = false;
                OnlineOfflineStack.IsVisible = true;
                _CrashReporting.AddUserInfo(_Variables.Userid, _Variables.UsersEmail, _Variables.UsersName);
                // In this method the message and title arguments are passed in the opposite order
                // to ProcessUserAfterLogin.
                await _DialogService.DisplayAlert(AppResources.LoginSuccessAlertMsg, AppResources.LoginSuccessAlertTitle, AppResources.BtnOkay);
                bool answer = await DisplayAlert(AppResources.DownloadDefaultAlertMsg, AppResources.DownloadDefaultAlertTitle, AppResources.BtnDownload, AppResources.BtnCancel);
                if (answer) {
                    AccountBtn.BackgroundColor = Color.FromHex("#fff");
                    LoginStackLayout.IsVisible = false;
                    DownloadBtn.BackgroundColor = Color.FromHex("#C9C9C9");
                    DownloadLayout.IsVisible = true;
                    SyncBtn.BackgroundColor = Color.FromHex("#fff");
                    SyncLayout.IsVisible = false;
                    await DownloadDefaultDatabases();
                }
                // SSO stays hidden in the combined app.
                SsoLoginButton.IsVisible = !AppShell.CurrentInstance.IsCombinedApp;
                // Mode "B" means a free account, but only outside the combined app. A combined-app
                // user with mode "B" takes the paid path and loads master accounts.
                if (userObj[0].Mode == "B" && !AppShell.CurrentInstance.IsCombinedApp) { //free app
                    MasterAccountStack.IsVisible = false;
                    FreeAccountStack.IsVisible = true;
                    AppModeLbl.Text = AppResources.LblAppModeFree;
                }
                else { // Paid app // check if the user has multiple accounts and list them
                    AppModeLbl.Text = AppResources.LblAppModeFull;
                    FreeAccountStack.IsVisible = false;
                    await LoadMasterAccounts();
                }
                // dynamic loading menus
                await ((AppShell)Xamarin.Forms.Shell.Current).GetMenuHttp();
            }
            IsBusy = false;
            return "0";
        }

        /// <summary>
        /// Fills the master account list once. If it is already filled, this only shows it, so a
        /// list from an earlier sign-in is reused until something clears MasterAccounts.
        /// </summary>
        private async Task LoadMasterAccounts() {
            if (MasterAccounts.Count > 0) {
                MasterAccountStack.IsVisible = true;
                return;
            }
            var postData = new Dictionary<string, string>();
            postData.Add("uuid", _Variables.UUID);
            postData.Add("userid", _Variables.Userid);
            string syskey = "SYSKEY_PLACEHOLDER";
            postData.Add("syskey", syskey);
            MasterAccountsTitle = "Selected Account";
            using (HttpClient http = new HttpClient()) {
                var uri = _Variables.GetServerDomain() + "/loginserv.asmx/GetMasterUserAccounts";
                var result = await _RestService.PostWebServiceAsync(uri, postData);
                // The reply may arrive with HTML-escaped ampersands, for example "A &amp; B",
                // which is restored to "A & B" before JSON parsing.
                if (!String.IsNullOrWhiteSpace(result)) {
                    if (result.Contains("&amp;")) {
                        result = result.Replace("&amp;", "&");
                    }
                }
                // A null or empty result deserializes to null and the foreach then throws, so this
                // relies on the server always returning a JSON list.
                List<MasterAccount> masterAccountsObj = JsonConvert.DeserializeObject<List<MasterAccount>>(result);
                foreach (MasterAccount mAccount in masterAccountsObj) {
                    var ddlItem = new DropDownListItem();
                    ddlItem.Value = mAccount.accountId;
                    if (mAccount.active == "Y") {
                        ddlItem.Text = mAccount.name;
                        // Any active account that differs from the current one becomes the current
                        // account, clears the current job and triggers a default download. With
                        // several active accounts each one is downloaded in turn, and the last one
                        // wins.
                        if (int.Parse(mAccount.accountId) != _Variables.AccountID) {
                            _Variables.AccountID = int.Parse(mAccount.accountId);
                            _Variables.CurrentJobId = "";
                            AccountBtn.BackgroundColor = Color.FromHex("#fff");
                            LoginStackLayout.IsVisible = false;
                            DownloadBtn.BackgroundColor = Color.FromHex("#C9C9C9");
                            DownloadLayout.IsVisible = true;
                            SyncBtn.BackgroundColor = Color.FromHex("#fff");
                            SyncLayout.IsVisible = false;
                            SelectedDownloadType = DownloadType.FirstOrDefault(x => x.Value == "1");
                            await DownloadDefaultDatabases();
                        }
                    }
                    else {
                        ddlItem.Text = mAccount.name;
                    }
                    ddlItem.Color = "White";
                    MasterAccounts.Add(ddlItem);
                }
                // Selection matches the value as text, so AccountID 12 matches "12". If nothing
                // matches, the selection is null.
                SelectedMasterAccount = MasterAccounts.FirstOrDefault(x => x.Value == _Variables.AccountID.ToString());
                // The stack is shown only when the server listed at least one account.
                if (masterAccountsObj.Count > 0) { //only for maint company account
                    MasterAccountStack.IsVisible = true;
                }
                else {
                    MasterAccountStack.IsVisible = false;
                }
            }
        }

        private async Task UpdateMasterAccount() {
            var postData = new Dictionary<string, string>();
            postData.Add("uuid", _Variables.UUID);
            postData.Add("userid", _Variables.Userid);
            string syskey = "SYSKEY_PLACEHOLDER";
            postData.Add("syskey", syskey);
            // SelectedMasterAccount must not be null here, or reading Value throws.
            postData.Add("accountid", SelectedMasterAccount.Value);
            using (HttpClient http = new HttpClient()) {
                var uri = _Variables.GetServerDomain() + "/loginserv.asmx/UpdateMasterUserAccount";
                await _RestService.PostWebServiceAsync(uri, postData);
            }
        }

        /// <summary>
        /// Wraps the flag request so any exception becomes false.
        /// </summary>
        private async Task<bool> TryGetPhotoControlFlagAsync() {
            try {
                return await _RestService.GetPhotoControlFlagAsync();
            }
            catch {
                return false;
            }
        }

        private async void DownloadDefaultCommand(object sender, EventArgs e) {
            try {
                // The 1/0 flags guard against starting a second download while a default or
                // inspection download is running. They are checked here and updated elsewhere.
                if (_DownloadDefaultStarted == 1) {
                    await _DialogService.DisplayAlert(
                        AppResources.NotificationAlertTitle,
                        AppResources.DownloadDefaultStartedMsg,
                        AppResources.BtnOkay);
                    return;
                }
                if (_DownloadInspectionsStarted == 1) {
                    await _DialogService.DisplayAlert(
                        AppResources.NotificationAlertTitle,
                        AppResources.DownloadInspectionsStartedMsg,
                        AppResources.BtnOkay);
                    return;
                }
                IsBusy = true;
                await _DialogService.DisplayAlert(
                    AppResources.NotificationAlertTitle,
                    AppResources.DownloadDefaultInitiatedMsg,
                    AppResources.BtnOkay);
                DefaultDownloadStatusOneLbl = AppResources.LblDefaultDownloadStatusOne + ": 0%";
                DefaultDownloadStatusTwoLbl = AppResources.LblDefaultDownloadStatusTwo;
                // This is a blocking sleep on the calling thread, not an await, so the UI is held
                // for 100 ms.
                System.Threading.Thread.Sleep(100);
                await DownloadDefaultDatabases();
                IsBusy = false;
            }
            catch {
                await _DialogService.DisplayAlert(
                    AppResources.NotificationAlertTitle,
                    AppResources.DownloadDefaultErrorMsg,
                    AppResources.BtnOkay);
                IsBusy = false;
            }
        }

        private async void JobsToSync_ItemSelected(object sender, EventArgs e) {
            SyncStack.IsVisible = true;
            if (SelectedJobToSync != null) {
                JobToSync = SelectedJobToSync.Value;
            }
        }

        /// <summary>
        /// Sends the collected sync log HTML-encoded, tagged with the user and the chosen job. With
        /// no network nothing happens, and an empty log only shows an error. Always returns an
        /// empty string.
        /// </summary>
        private async Task<string> SendSynclogHttp() {
            if (await _Variables.HasNetwork(true)) {
                if (_SyncLog != "") {
                    var postData = new Dictionary<string, string>();
                    postData.Add("userid", _Variables.Userid);
                    postData.Add("jobid", JobToSync);
                    string log = System.Web.HttpUtility.HtmlEncode(_SyncLog);
                    postData.Add("errorMessage", log);
                    var uri = _Variables.GetSyncDomain() + "/loginserv.asmx/SubmitSyncError"; ;
                    await _RestService.PostWebServiceAsync(uri, postData);
                    await DisplayAlert(
                        AppResources.SynclogSuccessAlertTitle,
                        AppResources.SynclogSuccessAlertMsg,
                        AppResources.BtnOkay,
                        AppResources.BtnCancel);
                }
                else {
                    await DisplayAlert(
                        AppResources.ErrorAlertTitle,
                        AppResources.SynclogErrorMsg,
                        AppResources.BtnOkay,
                        AppResources.BtnCancel);
                }
            }
            return "";
        }

        private async Task LoadJobsToSync() {
            JobsToSync.Clear();
            // Lists only local jobs flagged u = 'Y', meaning edited locally and waiting to be
            // sent.
            var jobs = await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE u = 'Y'");
            if (jobs.Count > 0) {
                foreach (var job in jobs) {
                    DropDownListItem ddlItem = new DropDownListItem();
                    ddlItem.Value = job.j.ToString();
                    ddlItem.DescriptionText = job.n;
                    ddlItem.Text = job.cn;
                    ddlItem.Color = "White";
                    JobsToSync.Add(ddlItem);
                }
            }
            // Preselects a job whose id is "0", if one exists. Otherwise the selection is null and
            // the sync panel stays hidden until a job is picked.
            SelectedJobToSync = JobsToSync.FirstOrDefault(x => x.Value == "0");
            SyncStack.IsVisible = false;
        }

        private async void SyncInspectionCommand(object sender, EventArgs e) {
            try {
                if (await _Variables.HasNetwork(true)) {
                    // _Syncing blocks a second sync while one is running. This method never resets
                    // it.
                    if (_Syncing == 0) {
                        await CheckAppModeSetting("OfflineMode");
                    }
                    else {
                        await _DialogService.DisplayAlert(
                            AppResources.NotificationAlertTitle,
                            AppResources.SyncInspectionWaitingMsg,
                            AppResources.BtnOkay);
                    }
                }
            }
            catch {
                // This alert is not awaited, so IsBusy is cleared right away.
                _DialogService.DisplayAlert(
                    AppResources.NotificationAlertTitle,
                    AppResources.SyncInspectionErrorMsg,
                    AppResources.BtnOkay);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks the server whether the named mode is allowed. Only the exact reply "Valid" after
        /// newlines are removed lets the sync go on; any other reply opens the upgrade page. A
        /// cancelled request clears IsBusy, but other exceptions pass to the caller with IsBusy
        /// still set.
        /// </summary>
        private async Task CheckAppModeSetting(string setting) {
            IsBusy = true;
            try {
                var postData = new Dictionary<string, string>();
                postData.Add("uuid", _Variables.UUID);
                postData.Add("userid", _Variables.Userid);
                string syskey = "SYSKEY_PLACEHOLDER";
                postData.Add("syskey", syskey);
                postData.Add("setting", setting);
                var uri = _Variables.GetServerDomain() + "/loginserv.asmx/CheckAppModeSetting"; ;
                var result = await _RestService.PostWebServiceAsync(uri, postData);
                result = result.Replace("\r\n", "");
                if (result == "Valid") {
                    // Job id 0 means no job was chosen. This parse throws if SelectedJobToSync is
                    // null.
                    if (int.Parse(SelectedJobToSync.Value) != 0) {
                        SyncInspectionStatusOneLbl = AppResources.LblStartingSync;
                        _SyncLog = "";
                        // The sync log is rebuilt from scratch for each sync and uses <br/> as the
                        // line separator, because it is later sent as HTML-encoded text.
                        _SyncLog = SyncInspectionStatusOneLbl;
                        _SyncLog = _SyncLog + "<br/>UserId: " + _Variables.Userid;
                        _SyncLog = _SyncLog + "<br/>JobId: " + SelectedJobToSync.Value;
                        _SyncLog = _SyncLog + "<br/>Job: " + SelectedJobToSync.Text;
                        _Syncing = 1;
                        await LoadJobToSync();
                    }
                    else {
                        await _DialogService.DisplayAlert(
                            AppResources.NotificationAlertTitle,
                            AppResources.AppModeSettingWarningMsg,
                            AppResources.BtnOkay);
                    }
                }
                else {
                    await Application.Current.MainPage.Navigation.PushAsync(new InAppUpgradePage());
                }
                IsBusy = false;
            }
            catch (TaskCanceledException) {
                IsBusy = false;
            }
        }

        /* Begin sync a specific job */
        private async Task LoadJobToSync() {
            string perpetual = "N";
            SyncInspectionStatusOneLbl = AppResources.LblGettingDetailData;
            var jobs = await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE j = ?", SelectedJobToSync.Value);
            _SyncLog = _SyncLog + "<br/>Job Detail: ";
            UpdateJob job = new UpdateJob();
            foreach (var prjob in jobs) {
                _SyncLog = _SyncLog + prjob.n + ", " + prjob.dd;
                string first8 = "";
                // Names shaped like "NN-" with at least 8 characters lose their first 8
                // characters. For example, "12-34567Site A" becomes "Site A". Other names are kept
                // whole.
                if (prjob.n.IndexOf("-") == 2 && prjob.n.Length >= 8) {
                    first8 = prjob.n.Substring(8, prjob.n.Length - 8);
                }
                else {
                    first8 = prjob.n;
                }
                string dueDate = "";
                try {
                    dueDate = prjob.dd;
                }
                catch {
                }
                // A positive id updates the existing server job with that id. Zero or a negative
                // id creates a new job, where "o" carries the origin job and manhours can restart.
                if (int.Parse(SelectedJobToSync.Value) > 0) { //Edit existing job
                    job.n = first8;
                    job.d = prjob.d;
                    job.l = prjob.l;
                    job.jt = prjob.t;
                    job.c = prjob.c;
                    job.cu = prjob.ci.ToString();
                    job.s = prjob.s;
                    job.p = prjob.p;
                    job.g = prjob.g;
                    job.dv = prjob.dv;
                    job.m = prjob.m.ToString();
                    job.j = SelectedJobToSync.Value;
                    job.u = _Variables.Userid;
                    job.r = prjob.r;
                    job.i = prjob.i.ToString();
                    job.o = "0";
                    job.jbjid = "0";
                    job.dd = dueDate;
                    job.ic = "1";
                    job.pgp = prjob.pgp;
                }
                else { //Create new job
                    perpetual = prjob.pe;
                    string runningManhours = prjob.m.ToString();
                    // Perpetual jobs start a new cycle, so their running manhours restart at "0".
                    if (perpetual == "Y") { //we restart running manhours if perpetual job
                        runningManhours = "0";
                    }
                    job.n = first8;
                    job.d = prjob.d;
                    job.l = prjob.l;
                    job.jt = prjob.t;
                    job.c = prjob.c;
                    job.cu = prjob.ci.ToString();
                    job.s = prjob.s;
                    job.p = prjob.p;
                    job.g = prjob.g;
                    job.dv = prjob.dv;
                    job.m = runningManhours;
                    job.j = "0";
                    job.u = _Variables.Userid;
                    job.r = prjob.r;
                    job.i = prjob.i.ToString();
                    job.o = prjob.oj.ToString();
                    job.dd = dueDate;
                    job.ic = prjob.includeCCs.ToString();
                    job.pgp = prjob.pgp;
                    // A linked job id is sent only when it is positive. Otherwise it is sent as
                    // "0".
                    if (prjob.jbjid > 0) {
                        job.jbjid = prjob.jbjid.ToString();
                    }
                    else {
                        job.jbjid = "0";
                    }
                }
            }
            SyncInspectionStatusOneLbl = AppResources.LblGotJobDetail;
            Dictionary<string, string> postData = new Dictionary<string,string>();
            postData.Add("uuid", _Variables.UUID);
            postData.Add("jobid", SelectedJobToSync.Value);
            postData.Add("userid", _Variables.Userid);
            string syskey = "SYSKEY_PLACEHOLDER";
            postData.Add("syskey", syskey);
            // The server expects a one-element JSON array, even though it holds a single job.
            postData.Add("jsonObj", JsonConvert.SerializeObject(new List<UpdateJob> { job }));
            string updateJob = "";
            // Only a new perpetual ("Y") or recurring ("R") job uses addjobPerpetual. Every other
            // case goes to updatejob.
            if (perpetual == "Y" || perpetual == "R") {
                if (int.Parse(SelectedJobToSync.Value) <= 0) {
                    updateJob = "/loginserv.asmx/addjobPerpetual";
                }
                else {
                    updateJob = "/loginserv.asmx/updatejob";
                }
            }
            else {
                updateJob = "/loginserv.asmx/updatejob";
            }
            using (HttpClient http = new HttpClient()) {
                HttpResponseMessage message = await http.PostAsync(_Variables.GetSyncDomain() + updateJob, new FormUrlEncodedContent(postData));
                var result = await _RestService.GetJsonString(message);
                // The reply is stripped of newlines, quotes and "/g", then must be all digits to
                // count as the server job id. Any other reply silently ends the sync without a
                // message, and _Syncing is not reset here.
                result = result.Replace("\r\n", "").Replace("\"", "");
                result = result.Replace("/g", "");
                bool isNumeric = result.All(char.IsNumber);
                if (isNumeric && result != "") {
                    SyncInspectionStatusOneLbl = AppResources.LblUpdatedJobDetail;
                    string existingJobId = result;
                    _SyncLog = _SyncLog + "<br/>New Job Id: " + existingJobId;
                    SyncInspectionStatusOneLbl = AppResources.LblGettingJobRPs;
                    await LoadJobRPsToSync(existingJobId);
                }
            }
        }
    }
}
