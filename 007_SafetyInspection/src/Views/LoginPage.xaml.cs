/*
 * Runs a three-tab account, download and sync page: it signs the user in through the login web
 * service or an OAuth code flow, copies reference data and existing inspections from the server
 * into the local database, and uploads jobs flagged as changed. Session values such as the UUID,
 * user id and account id live in the shared _Variables object, which the requests read. The
 * download and the sync are chains of async methods in which a step calls the next one when it
 * ends, so those calls fix the order of tables and uploads. Integer flags block a second run while
 * a chain is active.
 */
using Newtonsoft.Json.Linq;
using SafetyInspection.Helpers;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using Splat;
using Locator = Splat.Locator;
using LocalizationResourceManager = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using System.Reactive.Linq;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using Xamarin.Forms.PlatformConfiguration;
using SafetyInspection.Models;
using SafetyReports.Models;
using SafetyReports.Resources;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Newtonsoft.Json;
using System.Net.Http;
using Sri.Xamarin.Extensions;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Shared session and settings object, resolved from the Splat locator in the constructor.
        /// The server requests read the UUID, user id and account id from it, and login, logout and
        /// the download steps write their results back to it.
        /// </summary>
        readonly IVariables _Variables;
        /// <summary>
        /// Posts form data to the server and reads replies. LoadJobToSync, LoadJobRPsToSync,
        /// LoadJobSubCatsToSync and LoadJobCommentsToSync post through their own HttpClient and use
        /// this service only to read the body. Pictures and signatures are uploaded through it.
        /// </summary>
        readonly IRestService _RestService;
        readonly IDialogService _DialogService;
        readonly IRoutingService _Routing;
        /// <summary>
        /// Crash reporting service. User details are attached after a successful login and removed
        /// again in PerformUserLogout.
        /// </summary>
        readonly Sri.Xamarin.Logging.ISentryLogger _CrashReporting;
        /// <summary>
        /// Static, so another page can ask for the Sync tab before this page appears. OnAppearing
        /// honours it only on the logged-in path and then resets it to false, so a request affects
        /// a single appearance.
        /// </summary>
        public static bool ShowSync { get; set; }

        /// <summary>
        /// Backing-field setter shared by the bindable properties below. When
        /// EqualityComparer&lt;T&gt;.Default finds the new value equal to the stored one, it
        /// returns false and raises nothing. Otherwise it stores the value, runs onChanged and then
        /// raises the page's PropertyChanged so XAML bindings refresh. For example, setting
        /// AutoCropIsChecked to true twice in a row raises one notification.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Heading over the master account picker. LoadMasterAccounts sets it to a fixed English
        /// text before it requests the list.
        /// </summary>
        string _MasterAccountsTitle;
        public string MasterAccountsTitle
        {
            get
            {
                return _MasterAccountsTitle;
            }
            set
            {
                SetProperty(ref _MasterAccountsTitle, value, "MasterAccountsTitle");
            }
        }

        /// <summary>
        /// Bindable property behind CheckboxColor, so XAML can bind checkbox styling to the page.
        /// The constructor sets it from the app edition.
        /// </summary>
        public static readonly BindableProperty CheckboxColorProperty = BindableProperty.Create(
            propertyName: nameof(CheckboxColor),
            returnType: typeof(Sri.Xamarin.Models.Enums.CheckboxColor),
            declaringType: typeof(LoginPage));

        public Sri.Xamarin.Models.Enums.CheckboxColor CheckboxColor
        {
            get { return (Sri.Xamarin.Models.Enums.CheckboxColor)GetValue(CheckboxColorProperty); }
            set { SetValue(CheckboxColorProperty, value); }
        }

        /// <summary>
        /// Master account shown in the picker. MasterAccount_ItemSelected parses its Value as an
        /// integer and compares it with _Variables.AccountID, so every item's Value has to be
        /// numeric account id text.
        /// </summary>
        Sri.Xamarin.Models.DropDownListItem _SelectedMasterAccount;
        public Sri.Xamarin.Models.DropDownListItem SelectedMasterAccount
        {
            get
            {
                return _SelectedMasterAccount;
            }
            set
            {
                SetProperty(ref _SelectedMasterAccount, value, "SelectedMasterAccount");
            }
        }

        /// <summary>
        /// Filled by LoadMasterAccounts. Once it holds any item, the list is not requested again
        /// for the life of this page instance.
        /// </summary>
        public ObservableCollection<Sri.Xamarin.Models.DropDownListItem> MasterAccounts { get; }

        SafetyInspection.Helpers.TranslateExtension _translate;

        /// <summary>
        /// Chosen download mode: Value "1" is a full download and "2" is incremental.
        /// DownloadDefaultDatabases and LoadChecklists read it to decide which tables are dropped
        /// and whether the server sync table is compared with the local one.
        /// </summary>
        Sri.Xamarin.Models.RadioButtonListItem _SelectedDownloadType;
        public Sri.Xamarin.Models.RadioButtonListItem SelectedDownloadType
        {
            get
            {
                return _SelectedDownloadType;
            }
            set
            {
                SetProperty(ref _SelectedDownloadType, value, "SelectedDownloadType");
            }
        }

        /// <summary>
        /// Radio items built once by LoadDownloadTypes. Several methods reset the selection to
        /// DownloadType[0], which is the Full item, so the order in which the items are added
        /// matters.
        /// </summary>
        public ObservableCollection<Sri.Xamarin.Models.RadioButtonListItem> DownloadType { get; }

        /// <summary>
        /// First of two progress lines for the reference data download. Each step of the chain
        /// writes its step text plus an overall percentage here and a table-level percentage on the
        /// second line.
        /// </summary>
        string _DefaultDownloadStatusOneLbl = "";
        public string DefaultDownloadStatusOneLbl
        {
            get
            {
                return _DefaultDownloadStatusOneLbl;
            }
            set
            {
                SetProperty(ref _DefaultDownloadStatusOneLbl, value, "DefaultDownloadStatusOneLbl");
            }
        }
        string _DefaultDownloadStatusTwoLbl = "";
        public string DefaultDownloadStatusTwoLbl
        {
            get
            {
                return _DefaultDownloadStatusTwoLbl;
            }
            set
            {
                SetProperty(ref _DefaultDownloadStatusTwoLbl, value, "DefaultDownloadStatusTwoLbl");
            }
        }
        /// <summary>
        /// First of three progress lines for the existing-inspections download. LoadJobs writes the
        /// current job here, while LoadJobCatsAndSubCats fills the second line with category
        /// progress and the third with subcategory progress.
        /// </summary>
        string _ExistingInspectionsDownloadStatusOneLbl = "";
        public string ExistingInspectionsDownloadStatusOneLbl
        {
            get
            {
                return _ExistingInspectionsDownloadStatusOneLbl;
            }
            set
            {
                SetProperty(ref _ExistingInspectionsDownloadStatusOneLbl, value, "ExistingInspectionsDownloadStatusOneLbl");
            }
        }
        string _ExistingInspectionsDownloadStatusTwoLbl = "";
        public string ExistingInspectionsDownloadStatusTwoLbl
        {
            get
            {
                return _ExistingInspectionsDownloadStatusTwoLbl;
            }
            set
            {
                SetProperty(ref _ExistingInspectionsDownloadStatusTwoLbl, value, "ExistingInspectionsDownloadStatusTwoLbl");
            }
        }
        string _ExistingInspectionsDownloadStatusThreeLbl = "";
        public string ExistingInspectionsDownloadStatusThreeLbl
        {
            get
            {
                return _ExistingInspectionsDownloadStatusThreeLbl;
            }
            set
            {
                SetProperty(ref _ExistingInspectionsDownloadStatusThreeLbl, value, "ExistingInspectionsDownloadStatusThreeLbl");
            }
        }

        /// <summary>
        /// Bound visibility of the clear option. DownloadInspectionCommand turns it on when
        /// unsynced jobs block a download, and ClearInspectionCommand turns it off once those jobs
        /// are cleared.
        /// </summary>
        bool _ClearInspectionsIsVisible;
        public bool ClearInspectionsIsVisible
        {
            get
            {
                return _ClearInspectionsIsVisible;
            }
            set
            {
                SetProperty(ref _ClearInspectionsIsVisible, value, "ClearInspectionsIsVisible");
            }
        }

        /// <summary>
        /// Bound to the auto-crop checkbox. AutoCropPhotosCheckChanged stores it as "Y" or "N" in
        /// _Variables.AutoCropPhotos, and OnAppearing reads that value back into this property.
        /// </summary>
        bool _AutoCropIsChecked;
        public bool AutoCropIsChecked
        {
            get
            {
                return _AutoCropIsChecked;
            }
            set
            {
                SetProperty(ref _AutoCropIsChecked, value, "AutoCropIsChecked");
            }
        }

        /// <summary>
        /// Run flags: each is 1 while the reference data download or the existing-inspections
        /// download is running, and 0 otherwise. Each is copied to _Variables.Downloading, which
        /// OnAppearing reads to reopen the Download tab while a download is active. The two
        /// download buttons check both flags before either download starts.
        /// </summary>
        int _DownloadDefaultStarted = 0;
        int _DownloadInspectionsStarted = 0;


        /// <summary>
        /// Checklist types saved by LoadChecklists. LoadCustomers walks this list to request each
        /// type's categories and subcategories, so it has to be filled before the customer step
        /// runs.
        /// </summary>
        ArrayList checklistArrayList = new ArrayList();
        /// <summary>
        /// Server sync-table entries whose stamps differ from the local table. LoadSyncTable(true)
        /// builds it, and LoadIncrementalDBDownload walks it one index at a time.
        /// </summary>
        ArrayList incrementalDBDownload = new ArrayList();
        /// <summary>
        /// Ids of the jobs inserted by LoadJobs; replaced with a new list at the start of each
        /// load.
        /// </summary>
        ArrayList jobsArrayList = new ArrayList();


        /// <summary>
        /// Job picked on the Sync tab. Its Value is the local job id: a positive id is a job
        /// already on the server, and zero or a negative id marks a job created on the device.
        /// Every sync step reads it again, so the selection decides which rows each later step
        /// queries.
        /// </summary>
        Sri.Xamarin.Models.DropDownListItem _SelectedJobToSync;
        public Sri.Xamarin.Models.DropDownListItem SelectedJobToSync
        {
            get
            {
                return _SelectedJobToSync;
            }
            set
            {
                SetProperty(ref _SelectedJobToSync, value, "SelectedJobToSync");
            }
        }
        /// <summary>
        /// Categories returned for the current Category entry of an incremental download.
        /// getInspectionSubCatsInc walks it by index to fetch each category's subcategories, and it
        /// is replaced only when the next Category entry is processed.
        /// </summary>
        List<SafetyInspection.Models.wsCat> catsObj;
        /// <summary>
        /// Jobs flagged u = 'Y' in the local jobs table, rebuilt by LoadJobsToSync.
        /// </summary>
        public ObservableCollection<Sri.Xamarin.Models.DropDownListItem> JobsToSync { get; }
        /// <summary>
        /// Language choices from EnumExtensions.GetLanguageList. Each item's Value is the entry's
        /// value, which is matched against culture codes, and its Text is the entry's key.
        /// </summary>
        public ObservableCollection<Sri.Xamarin.Models.DropDownListItem> Languages { get; }


        /// <summary>
        /// Progress line for the sync chain. Each sync step overwrites it with its current action
        /// before doing that work.
        /// </summary>
        string _SyncInspectionStatusOneLbl = "";
        public string SyncInspectionStatusOneLbl
        {
            get
            {
                return _SyncInspectionStatusOneLbl;
            }
            set
            {
                SetProperty(ref _SyncInspectionStatusOneLbl, value, "SyncInspectionStatusOneLbl");
            }
        }
        /// <summary>
        /// Text log of the current sync, separated by &lt;br/&gt; tags. CheckAppModeSetting starts
        /// it, the sync steps append to it, and SendSynclogHttp HTML-encodes and submits it when
        /// the inspections label is tapped.
        /// </summary>
        string _SyncLog = "";
        /// <summary>
        /// Value of the job last picked in the sync list. SendSynclogHttp sends it as the job id of
        /// a submitted log.
        /// </summary>
        string JobToSync = "";
        // Pictures (r) the server refused in this sync; they stay flagged for the next one.
        List<int> _RefusedPics = new List<int>();


        Sri.Xamarin.Models.DropDownListItem _SelectedLanguage;
        public Sri.Xamarin.Models.DropDownListItem SelectedLanguage
        {
            get
            {
                return _SelectedLanguage;
            }
            set
            {
                SetProperty(ref _SelectedLanguage, value, "SelectedLanguage");
            }
        }

        /// <summary>
        /// Copy of the "UserPreferedLanguage" preference, kept so the selection lambdas can match
        /// against it.
        /// </summary>
        string _PreferedLanguage;
        public string PreferedLanguage
        {
            get
            {
                return _PreferedLanguage;
            }
            set
            {
                SetProperty(ref _PreferedLanguage, value, "PreferedLanguage");
            }
        }

        /// <summary>
        /// Set to 1 by CheckAppModeSetting just before the sync chain starts, and set back to 0
        /// only at the end of LoadJobSignaturesToSync. SyncInspectionCommand refuses to start while
        /// it is 1.
        /// </summary>
        int _Syncing = 0;

        /// <summary>
        /// Builds the page. The bound collections are created before InitializeComponent, and the
        /// services are then resolved from the Splat locator. SetElementSize runs only after
        /// _Variables is set, because it reads the language and device type from it. The tap
        /// handlers registered below call the logout, reset, navigation, help and sync-log code.
        /// </summary>
        public LoginPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            MasterAccounts = new ObservableCollection<Sri.Xamarin.Models.DropDownListItem>();
            DownloadType = new ObservableCollection<Sri.Xamarin.Models.RadioButtonListItem>();
            JobsToSync = new ObservableCollection<Sri.Xamarin.Models.DropDownListItem>();
            Languages = new ObservableCollection<Sri.Xamarin.Models.DropDownListItem>();
            InitializeComponent();
            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            _Routing = Locator.Current.GetService<IRoutingService>();
            _CrashReporting = Locator.Current.GetService<Sri.Xamarin.Logging.ISentryLogger>();
            SetElementSize();

            // Shows the app version and the build version together in one label.
            AppVersionLbl.Text = Variables.AppVersion + " " + Variables.BuildVersion;
            // The checkbox style depends on the edition. IsValvoToEHS selects Location180, and
            // every other edition uses Default.
            CheckboxColor = _Variables.IsValvoToEHS
                ? Sri.Xamarin.Models.Enums.CheckboxColor.Location180
                : Sri.Xamarin.Models.Enums.CheckboxColor.Default;

            LanguageStack.IsVisible = false;

            // Logout clears the session through PerformUserLogout and then returns the controls to
            // a logged-out state. This is similar to what OnAppearing builds when _Variables.Auth
            // is not 1.
            LogoutLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    PerformUserLogout();

                    LoggedInAsLbl.Text = "";
                    LogoutLbl.IsVisible = false;
                    deleteAccountBtn.IsVisible = false;
                    MasterAccountStack.IsVisible = false;
                    FormsLoginStack.IsVisible = true;
                    EmailEntry.Text = "";
                    PasswordEntry.Text = "";
                    AutoCropPhotosStack.IsVisible = false;
                    LoginStackLayout.IsVisible = true;
                    // Both labels depend on SelectedApp being 2, so exactly one of reset-password
                    // and create-account is shown.
                    ResetPasswordLabel.IsVisible = _Variables.SelectedApp == 2;
                    LoginAssistanceLabel.IsVisible = true;
                    CreateAccountLabel.IsVisible = !(_Variables.SelectedApp == 2);

                    // The alert is not awaited, so the language and account-creation steps below
                    // run while it is still on screen.
                    _DialogService.DisplayAlert(SafetyReports.Resources.AppResources.NotificationAlertTitle, SafetyReports.Resources.AppResources.LogoutSuccessMsg, SafetyReports.Resources.AppResources.BtnOkay);

                    // The language list is filled only for WatchEHS; when it holds no entry for
                    // the current culture's two-letter code, no language is selected.
                    if (_Variables.SelectedApp == 0)
                    {
                        SelectedLanguage = Languages.SingleOrDefault(p => p.Value == LocalizationResourceManager.Current.CurrentCulture.
                        TwoLetterISOLanguageName);
                    }

                    // The account-creation-flow check is awaited inside the tap handler, so the
                    // page is pushed only after the REST call completes. When it
                    // returns true, Auth is reset to 0 and the user is sent to the LandingPage
                    // instead of staying on this login form.
                    if (_Variables.SelectedApp == 0
                        && await _RestService.IsNewInspectionsAccountCreationFlow())
                    {
                        _Variables.Auth = 0;
                        Application.Current.MainPage.Navigation.PushAsync(new LandingPage());
                    }
                })
            });


            // Each tap flips the password entry between masked and plain text and swaps the eye
            // icon.
            RevealPasswordImg.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    RevealPassword();
                })
            });
            // ResetPasswordHttp is started without being awaited, and its "0" or "1" result is not
            // read here.
            ResetPasswordLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    ResetPasswordHttp();
                })
            });
            LoginAssistanceLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {

                    await Application.Current.MainPage.Navigation.PushAsync(new LoginAssistance());

                })
            });
            CreateAccountLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {

                    await Application.Current.MainPage.Navigation.PushAsync(new RegistrationPage());

                })
            });
            // The three help labels below only show explanatory alerts and change no state.
            DownloadHelpLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    _DialogService.DisplayAlert(
                        SafetyReports.Resources.AppResources.NotificationAlertTitle,
                        SafetyReports.Resources.AppResources.DefaultDatabaseSectionMsg,
                        SafetyReports.Resources.AppResources.BtnOkay);
                })
            });

            DownloadTypeHelpLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    _DialogService.DisplayAlert(
                        SafetyReports.Resources.AppResources.NotificationAlertTitle,
                        SafetyReports.Resources.AppResources.FullIncrementalDownloadMsg,
                        SafetyReports.Resources.AppResources.BtnOkay);
                })
            });

            DownloadInspHelpLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    _DialogService.DisplayAlert(
                        SafetyReports.Resources.AppResources.NotificationAlertTitle,
                        SafetyReports.Resources.AppResources.DownloadExistingInspectionsMsg,
                        SafetyReports.Resources.AppResources.BtnOkay);
                })
            });

            // Tapping this label submits the log of the last sync. This works after a sync
            // finishes or after it stops part way.
            InspectionsLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    SendSynclogHttp();
                })
            });
            _translate = new SafetyInspection.Helpers.TranslateExtension();
        }
        /// <summary>
        /// Switches to the Sync tab. As with every tab switch on this page, the chosen tab's button
        /// turns gray (#C9C9C9), the other two turn white, and only the chosen layout is visible.
        /// </summary>
        public void ShowTheSyncTab()
        {
            AccountBtn.BackgroundColor = Color.FromHex("#fff");
            LoginStackLayout.IsVisible = false;
            DownloadBtn.BackgroundColor = Color.FromHex("#fff");
            DownloadLayout.IsVisible = false;
            SyncBtn.BackgroundColor = Color.FromHex("#C9C9C9");
            SyncLayout.IsVisible = true;
        }

        /// <summary>
        /// Rebuilds the page each time it appears, but only when a network is available; without
        /// one, the controls keep their previous state. It is async void, so the awaited steps
        /// finish after the page is already on screen. For WatchEHS, the language list is loaded
        /// outside the network check.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (await _Variables.HasNetwork(true))
            {
                IsBusy = true;

                Shell.SetTitleView(this, await _Variables.GetHeaderAsync());
                MasterAccountStack.IsVisible = false;

                // _Variables.Downloading is 1 while a download chain runs. The page then reopens
                // on the Download tab and skips the rest of the rebuild, leaving the progress
                // labels as the running chain sets them.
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
                    // An empty JobStat means no online or offline choice has been stored yet, so
                    // it defaults to online.
                    if (_Variables.JobStat == "")
                    {
                        //If Offline Set Offline Else Set Online
                        _Variables.JobStat = "online";
                    }

                    //Download Tab
                    LoadDownloadTypes();

                    // Auth 1 is the logged-in path. Any other value shows the empty login form in
                    // the else branch.
                    if (_Variables.Auth == 1)
                    {
                        // A stored login name shows that name and keeps the form visible. Without
                        // one, the user name is shown and the form is hidden.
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

                        // The stored login and pass code are placed back in the entries, so the
                        // form shows the current credentials.
                        EmailEntry.Text = _Variables.UsersLogin;
                        PasswordEntry.Text = _Variables.PassCode;

                        ResetPasswordLabel.IsVisible = true;
                        LoginAssistanceLabel.IsVisible = false;
                        CreateAccountLabel.IsVisible = false;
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

                        // The sync list is rebuilt on every logged-in appearance, so jobs flagged
                        // for upload since the last visit appear.
                        await LoadJobsToSync();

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

                        ResetPasswordLabel.IsVisible = _Variables.SelectedApp == (int) Apps.Unified;
                        LoginAssistanceLabel.IsVisible = true;
                        CreateAccountLabel.IsVisible = !(_Variables.SelectedApp == (int) Apps.Unified);
                    }

                    // IsBusy is cleared on both branches. The outer reset below also covers the
                    // Downloading path, which skips this line.
                    IsBusy = false;
                }

                IsBusy = false;
            }

            if (_Variables.SelectedApp == (int)Apps.WatchEHS)
            {
                LoadLanguage();
            }
        }

        //Load Download Types
        void LoadDownloadTypes()
        {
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

        /// <summary>
        /// Refills the language picker and selects the stored preference, or the current culture
        /// when none is stored. OnAppearing calls it on each appearance for WatchEHS.
        /// </summary>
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
                // a stored preference is always one of the listed values.
                SelectedLanguage = Languages.Single(pro =>
                    pro.Value == PreferedLanguage);

            }
            else
            {
                // With no saved preference, the language of the current culture is selected; when
                // the list holds no entry for its two-letter code, no language is selected.
                SelectedLanguage = Languages.SingleOrDefault(pro =>
                    pro.Value == LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName);

            }
        }

        /// <summary>
        /// Stores the picked language. In WatchEHS, when the pick differs from the value stored
        /// before this call, it applies that culture and replaces the main page with a new
        /// AppShell, so every page is rebuilt in the new language. Example: with "en" stored,
        /// picking "fr" saves and applies "fr" in the first branch; "en" then differs from "fr", so
        /// the shell is rebuilt. With nothing stored yet, the saved value is null, which also
        /// differs, so the first pick rebuilds the shell too.
        /// </summary>
        private void SelectedLanguage_ItemSelected(object sender, EventArgs e)
        {
            // Read before the preference is overwritten, so it holds the previous choice for the
            // comparison at the end.
            string initialLanguageValue = Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null);


            if (Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null) != null)
            {
                //Returns Selected Language
                Xamarin.Essentials.Preferences.Set("UserPreferedLanguage", SelectedLanguage.Value);
                PreferedLanguage = Preferences.Get("UserPreferedLanguage", null);

                // PreferedLanguage was just stored from the current selection, so Single finds the
                // item that is already selected.
                SelectedLanguage = Languages.Single(pro =>
                    pro.Value == PreferedLanguage);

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
                Application.Current.MainPage = new AppShell();
            }
        }

        /// <summary>
        /// Returning true consumes the Android back press, so the user cannot leave this page that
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

        /// <summary>
        /// Failed logins store Userid "0", so the Download tab opens only for a signed-in user.
        /// </summary>
        private async void DownloadCommand(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Needs a signed-in user, like DownloadCommand. In mode "B" it offers the upgrade page
        /// instead of opening the Sync tab.
        /// </summary>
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
            // Runs only when the picked account differs from the current one. UpdateMasterAccount,
            // which sends SelectedMasterAccount.Value, tells the server first. Then the local
            // account id changes, the current job is cleared, and a full download replaces the
            // reference data for the new account.
            if (int.Parse(SelectedMasterAccount.Value) != _Variables.AccountID)
            {
                IsBusy = true;

                //Sync Master Account Preferences
                await UpdateMasterAccount();

                //Set Master Account Currently Selected
                _Variables.AccountID = int.Parse(SelectedMasterAccount.Value);
                _Variables.CurrentJobId = "";

                AccountBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                LoginStackLayout.IsVisible = false;
                DownloadBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#C9C9C9");
                DownloadLayout.IsVisible = true;
                SyncBtn.BackgroundColor = Xamarin.Forms.Color.FromHex("#fff");
                SyncLayout.IsVisible = false;

                SelectedDownloadType = DownloadType[0];
                await DownloadDefaultDatabases();

                IsBusy = false;
            }
        }

        //Auto Crop Photos
        private async void AutoCropPhotosCheckChanged(object sender, EventArgs e)
        {
            // Only mirrors the checkbox into _Variables.AutoCropPhotos. IsBusy is set and cleared
            // around a synchronous assignment.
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
            // Clears the stored session and removes the user from crash reports. The caller resets
            // the controls afterwards.
            _Variables.Logout();
            _CrashReporting.RemoveUserInfo();
        }

        //Reveal Password
        private string RevealPassword()
        {
            // IsPassword true means the text is masked. Each call flips it and shows the icon for
            // the next action. The empty return value is not read by the tap handler.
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
            // An empty or blank email stops with a prompt and returns "0". Otherwise the reset
            // request is awaited, the success alert follows, and the method returns "1". If
            // ResetPassword throws, the alert is not shown.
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
            // The checks run only while the email entry is visible. With both fields filled,
            // SendLoginStepOne is started without being awaited; it handles its own alerts and
            // busy flag.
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
            // Uses its own RestService instance, created with two null arguments, instead of the
            // injected _RestService.
            RestService _restService = new RestService(null, null);

            var parameters = new Dictionary<string, string>();

            string accountType = "";

            try
            {
                // The account type sent to the server: ApplePay "1" takes precedence, then mode
                // "B", and every other case is reported as Full.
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

                // Nothing is sent unless the user confirms the deletion dialog.
                var displayAlertsResult = await DisplayAlert(AppResources.AccountDeletionTitle, AppResources.AccountDeletionMsg, AppResources.BtnDelete, AppResources.BtnCancel);

                if (displayAlertsResult)
                {
                    IsBusy = true;

                    string siteURL = _Variables.GetServerDomain() + "/loginserv.asmx/DeleteAccount";
                    string result = await _restService.PostWebServiceAsync(siteURL, parameters);

                    // The service replies with a JSON string, so success is the quoted text
                    // "Success". Only leading CR and LF characters are trimmed before the
                    // comparison; any other reply counts as failure.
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
                // Any exception, including one from a null reply, shows the error alert. The
                // finally block clears the busy flag on every path.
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
            // Needs a signed-in user. Mode "B" gets the upgrade offer instead of a toggle.
            if (_Variables.Userid != "0")
            {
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
                    // Going back online first looks for jobs flagged u = 'Y'. If any exist, the
                    // user is pointed to the Sync tab. JobStat changes to online either way.
                    if (_Variables.JobStat == "offline")
                    {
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
                        // Going offline needs confirmation; cancelling leaves JobStat online.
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

        /// <summary>
        /// Runs the OAuth authorization-code flow. WebAuthenticator opens the authorize page and
        /// completes when the browser redirects to the app's callback scheme, and ProcessSSOCode
        /// exchanges the returned code. The random state sent out must come back unchanged, which
        /// ties the callback to this request. Closing the browser raises TaskCanceledException,
        /// which ends the flow without an alert.
        /// </summary>
        private async void SSOLoginCommand(object sender, EventArgs e)
        {
            try
            {
                var tenantId = "common";
                var clientId = "YOUR_CLIENT_ID";
                var state = CreateStateValue();

                // response_mode=query makes the code and state arrive as query parameters of the
                // callback, which WebAuthenticator exposes in Properties.
                var authUrl = new Uri($"https://login.microsoftonline.com/{ tenantId }/oauth2/authorize?client_id={clientId}&response_type=code&redirect_uri=safetyreports://auth&scope=openid&state={state}&response_mode=query");
                var callbackUrl = new Uri("safetyreports://auth");

                var authenticationResult = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);

                // Any of these counts as an invalid sign-in, and nothing is exchanged: a null
                // result, missing properties, a missing state, or a state that differs even in
                // letter case.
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
                // which shows the invalid sign-in alert below.
                var code = authenticationResult.Properties["code"];

                await ProcessSSOCode(code);
            }
            catch (TaskCanceledException)
            {
                // User stopped auth
            }
            catch (KeyNotFoundException)
            {
                await _DialogService.DisplayAlert(AppResources.ProcessSSOAlertTitle, AppResources.ProcessSSOInvalidAlertMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Builds the OAuth state value from 16 cryptographically random bytes.
        /// BitConverter.ToString writes them as uppercase hex pairs joined by dashes, and removing
        /// the dashes leaves 32 hex characters. For example, bytes 0x0A and 0xFF become "0A-FF" and
        /// then "0AFF".
        /// </summary>
        private static string CreateStateValue()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        private async void UpgradeCommand(object sender, EventArgs e)
        {
            // Opens the in-app upgrade page as a modal page.
            InAppUpgradePage popup = new InAppUpgradePage();
            await Navigation.PushModalAsync(popup);
        }

        private async Task ProcessSSOCode(string code)
        {
            // Form fields of the token request. The client id and redirect URI repeat the values
            // sent in the authorize request, which the OAuth 2.0 code grant requires to match.
            Dictionary<string, string> postData = new Dictionary<string, string>
            {
                {"grant_type","authorization_code" },
                {"client_id", "YOUR_CLIENT_ID" },
                {"code", code },
                {"redirect_uri","safetyreports://auth" }
            };

            // Posted to the token endpoint of the common tenant. An empty or blank reply is
            // treated as an invalid sign-in.
            var microsoftResponse = await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", postData);

            if (string.IsNullOrWhiteSpace(microsoftResponse))
            {
                await _DialogService.DisplayAlert(
                    AppResources.ProcessSSOAlertTitle,
                    AppResources.ProcessSSOInvalidAlertMsg,
                    AppResources.BtnOkay
                );
                return;
            }

            // Deserialization gives null for a body like "null", and IdToken can be null; either
            // is shown as an invalid sign-in.
            var authResponse = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(microsoftResponse);
            if (authResponse?.IdToken == null)
            {
                await _DialogService.DisplayAlert(AppResources.ProcessSSOAlertTitle, AppResources.ProcessSSOInvalidAlertMsg, AppResources.BtnOkay);
                return;
            }

            var tokenData = authResponse.IdToken.Split('.');

            // The tokens are stored before the user lookup, so they stay set even if the lookup
            // returns no user.
            _Variables.AccessToken = authResponse.AccessToken;
            _Variables.RefreshToken = authResponse.RefreshToken;

            // An ID token is a JWT, whose second dot-separated part is the payload. That part goes
            // to ProcessLoginTokenAsync to obtain the user, and ProcessUserAfterLogin then applies
            // the result.
            var model = await _RestService.ProcessLoginTokenAsync(tokenData[1]);

            await ProcessUserAfterLogin(model);
        }

        /// <summary>
        /// Applies a user returned by the SSO token step. A null user is an invalid account.
        /// Special UUID texts carry the failure reasons: "Invalid UUID" and "Expired" reset the id
        /// fields and set Auth to 0, and "Account On Hold" clears the whole session. Any other UUID
        /// is a successful login. Unlike SendLoginStepOne, this path shows user.Name in the login
        /// label and does not load master accounts.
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
            if (user.UUID == "Invalid UUID") {
                await _DialogService.DisplayAlert(
                    AppResources.LoginFailedAlertTitle,
                    AppResources.LoginFailedAlertMsg,
                    AppResources.BtnOkay);
                // Failed logins store Userid "0", which the tab commands treat as signed out. The
                // UUID is overwritten so later requests no longer carry the old one.
                _Variables.UUID = "xxxxxx";
                _Variables.Userid = "0";
                _Variables.UserType = "f";
                _Variables.Auth = 0;
            }
            else if (user.UUID == "Account On Hold") {
                await _DialogService.DisplayAlert(AppResources.AccountHoldAlertTitle, AppResources.AccountHoldAlertMsg, AppResources.BtnOkay);
                // On hold clears the login and job fields, sets the mode back to "F", the job type
                // to 1 and the current job id to "0", and disables the photo gallery.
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
                // A failed photo-control lookup yields false instead of stopping the login.
                var photoGalleryEnabled = await TryGetPhotoControlFlagAsync();
                // Passes the current entry texts as login and password, even on the SSO path.
                _Variables.LoadVariablesAfterSuccessfulLogin(user, EmailEntry.Text, PasswordEntry.Text, photoGalleryEnabled, user.SessionToken);
                SelectedDownloadType = DownloadType.FirstOrDefault(x => x.Value == "1");
                // AccountId must be integer text. 0 means the user has no account id, which hides
                // the download type choice.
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
                // The user can start the reference data download right away; declining leaves the
                // Account tab open.
                bool answer = await DisplayAlert(AppResources.DownloadDefaultAlertTitle, AppResources.DownloadDefaultAlertMsg, AppResources.BtnDownload, AppResources.BtnCancel);
                if (answer) {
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
            IsBusy = false;
        }

        /// <summary>
        /// Password login. Posts the entries with a syskey made of a fixed prefix, the platform,
        /// the app version and the device model joined by "~". It reads a list of users and uses
        /// only the first. A null or empty list shows the invalid account alert. "Invalid UUID",
        /// "Expired" and "Expired Account" reset the id fields, and "Account On Hold" clears the
        /// session; these branches leave _Variables.Auth as it was. Every path returns "0".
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
            List<InspUser> userObj = JsonConvert.DeserializeObject<List<InspUser>>(result);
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
                // On success the session is filled from the first user, and the label shows the
                // typed email text. The optional download, the mode panels and the menu reload
                // follow.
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
                await _DialogService.DisplayAlert(AppResources.LoginSuccessAlertTitle, AppResources.LoginSuccessAlertMsg, AppResources.BtnOkay);
                bool answer = await DisplayAlert(AppResources.DownloadDefaultAlertTitle, AppResources.DownloadDefaultAlertMsg, AppResources.BtnDownload, AppResources.BtnCancel);
                if (answer) {
                    AccountBtn.BackgroundColor = Color.FromHex("#fff");
                    LoginStackLayout.IsVisible = false;
                    DownloadBtn.BackgroundColor = Color.FromHex("#C9C9C9");
                    DownloadLayout.IsVisible = true;
                    SyncBtn.BackgroundColor = Color.FromHex("#fff");
                    SyncLayout.IsVisible = false;
                    await DownloadDefaultDatabases();
                }
                SsoLoginButton.IsVisible = !AppShell.CurrentInstance.IsCombinedApp;
                // Mode "B" outside the combined app is the free mode. Every other case is treated
                // as full and loads master accounts. This runs after the optional download above,
                // and it can start another full download if the server marks a different account
                // as active.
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
        /// Fills the master account picker, sending the request only while the collection is empty.
        /// Each account becomes an item whose Value is its account id. When the account marked
        /// active "Y" differs from _Variables.AccountID, it becomes the current account, the
        /// current job is cleared, the Download tab opens and a full download runs inside the loop.
        /// Later accounts are therefore added only after that download finishes. The picker is
        /// shown when the reply held any account.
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
                List<MasterAccount> masterAccountsObj = JsonConvert.DeserializeObject<List<MasterAccount>>(result);
                foreach (MasterAccount mAccount in masterAccountsObj) {
                    var ddlItem = new DropDownListItem();
                    ddlItem.Value = mAccount.accountId;
                    if (mAccount.active == "Y") {
                        ddlItem.Text = mAccount.name;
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
                // Selects the item that matches the current account id; with no match, the
                // selection is null.
                SelectedMasterAccount = MasterAccounts.FirstOrDefault(x => x.Value == _Variables.AccountID.ToString());
                if (masterAccountsObj.Count > 0) { //only for maint company account
                    MasterAccountStack.IsVisible = true;
                }
                else {
                    MasterAccountStack.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Tells the server which master account is now selected. The reply is not read, so the
        /// local switch in MasterAccount_ItemSelected goes ahead regardless.
        /// </summary>
        private async Task UpdateMasterAccount() {
            var postData = new Dictionary<string, string>();
            postData.Add("uuid", _Variables.UUID);
            postData.Add("userid", _Variables.Userid);
            string syskey = "SYSKEY_PLACEHOLDER";
            postData.Add("syskey", syskey);
            postData.Add("accountid", SelectedMasterAccount.Value);
            using (HttpClient http = new HttpClient()) {
                var uri = _Variables.GetServerDomain() + "/loginserv.asmx/UpdateMasterUserAccount";
                await _RestService.PostWebServiceAsync(uri, postData);
            }
        }

        /// <summary>
        /// Wraps GetPhotoControlFlagAsync so that any exception becomes false, which disables the
        /// photo gallery instead of failing the login.
        /// </summary>
        private async Task<bool> TryGetPhotoControlFlagAsync() {
            try {
                return await _RestService.GetPhotoControlFlagAsync();
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Starts the reference data download from its button. If either download is already
        /// running, it shows a notice and returns. After the start notice it resets the two labels,
        /// blocks the calling thread for 100 ms with Thread.Sleep, and awaits the whole chain.
        /// Exceptions that escape a step without its own catch end here as a single error alert.
        /// </summary>
        private async void DownloadDefaultCommand(object sender, EventArgs e) {
            try {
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

        /// <summary>
        /// Shows the sync button area and remembers the picked job for the sync log. A null
        /// selection only shows the area.
        /// </summary>
        private async void JobsToSync_ItemSelected(object sender, EventArgs e) {
            SyncStack.IsVisible = true;
            if (SelectedJobToSync != null) {
                JobToSync = SelectedJobToSync.Value;
            }
        }

        /// <summary>
        /// Submits the collected sync log, and only when a network is available. The log carries
        /// &lt;br/&gt; tags, so it is HTML-encoded before posting; for example, "&lt;br/&gt;UserId:
        /// 5" is sent as "&amp;lt;br/&amp;gt;UserId: 5". An empty log shows an error alert instead.
        /// The server reply is not read, and the method always returns an empty string.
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

        /// <summary>
        /// Rebuilds the sync list from local jobs flagged u = 'Y'. Value is the job id j, Text is
        /// cn and DescriptionText is n. The selection goes to the job with id 0 if one exists,
        /// otherwise it is null. The sync button area stays hidden until a job is picked.
        /// </summary>
        private async Task LoadJobsToSync() {
            JobsToSync.Clear();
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
            SelectedJobToSync = JobsToSync.FirstOrDefault(x => x.Value == "0");
            SyncStack.IsVisible = false;
        }

        /// <summary>
        /// Entry point of the sync button. It checks the network, refuses while _Syncing is 1, and
        /// otherwise validates the app mode before the sync chain starts. Exceptions from the chain
        /// land in the catch, which shows an error and clears the busy flag but leaves _Syncing as
        /// it was.
        /// </summary>
        private async void SyncInspectionCommand(object sender, EventArgs e) {
            try {
                if (await _Variables.HasNetwork(true)) {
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
                _DialogService.DisplayAlert(
                    AppResources.NotificationAlertTitle,
                    AppResources.SyncInspectionErrorMsg,
                    AppResources.BtnOkay);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks the server whether the named setting is allowed for this user. The reply, with CR
        /// LF removed, must be exactly "Valid"; anything else opens the upgrade page. A selected
        /// job value of 0 is refused with a warning, while positive ids and the negative ids of
        /// device-created jobs start the chain. Only TaskCanceledException is caught here; other
        /// errors reach SyncInspectionCommand.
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
                    if (int.Parse(SelectedJobToSync.Value) != 0) {
                        SyncInspectionStatusOneLbl = AppResources.LblStartingSync;
                        // The log is reset, so each sync starts a fresh record holding the user
                        // id, job id and job name.
                        _SyncLog = "";
                        _SyncLog = SyncInspectionStatusOneLbl;
                        _SyncLog = _SyncLog + "<br/>UserId: " + _Variables.Userid;
                        _SyncLog = _SyncLog + "<br/>JobId: " + SelectedJobToSync.Value;
                        _SyncLog = _SyncLog + "<br/>Job: " + SelectedJobToSync.Text;
                        // Set before the chain starts, so a second tap is refused while it runs.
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
            // First sync step: sends the job header and obtains the server job id. perpetual stays
            // "N" unless the create branch reads the row's pe value, so only device-created jobs
            // can reach the perpetual endpoint.
            string perpetual = "N";
            SyncInspectionStatusOneLbl = AppResources.LblGettingDetailData;
            // If several rows share the id, the last row's values are the ones posted.
            var jobs = await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE j = ?", SelectedJobToSync.Value);
            _SyncLog = _SyncLog + "<br/>Job Detail: ";
            UpdateJob job = new UpdateJob();
            foreach (var prjob in jobs) {
                _SyncLog = _SyncLog + prjob.n + ", " + prjob.dd;
                string first8 = "";
                // Removes an 8-character prefix from names whose third character is a dash. For
                // example, "AB-12345Site" has '-' at index 2 and length 12, so Substring(8, 4)
                // gives "Site". A name like "AB-12" is shorter than 8 and is sent whole.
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
                // A positive id updates the server job in place. It sends its own id, order "0",
                // job bank id "0" and ic "1".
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
                    // A device-created job is sent with id "0", so the server creates it. pe "Y"
                    // restarts the running man-hours at 0; "R" keeps them but still uses the
                    // perpetual endpoint below.
                    perpetual = prjob.pe;
                    string runningManhours = prjob.m.ToString();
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
                    // A job bank job id of 0 or less is sent as "0".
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
            // The job is serialized as a one-element JSON array.
            postData.Add("jsonObj", JsonConvert.SerializeObject(new List<UpdateJob> { job }));
            string updateJob = "";
            // addjobPerpetual is used only for a new job whose pe is "Y" or "R". Every other case
            // posts to updatejob.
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
                // The reply has CR LF, double quotes and "/g" removed, so a JSON string reply
                // holding 1234 in quotes becomes the bare text 1234.
                result = result.Replace("\r\n", "").Replace("\"", "");
                result = result.Replace("/g", "");
                // All() is true for an empty string, hence the extra empty check; char.IsNumber
                // also accepts non-ASCII digits. A reply that is not a bare number ends the sync
                // here without an alert, and no later step runs.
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

        /// <summary>
        /// Uploads the job's responsible parties. The job's scl field lists entries separated by
        /// '^', each starting with an id followed by '~', and the ids are joined with commas.
        /// Example: "12~X^34~Y^" splits into "12~X", "34~Y" and "", giving "12,34"; entries without
        /// '~' are skipped. With no ids the request is skipped, and either way the sub category
        /// step follows.
        /// </summary>
        private async Task LoadJobRPsToSync(string newJobId)
        {
            String            rpList = "";
            String            subList = "";
            List<jobs>        jList  = await App.Database.QueryJobsTable("SELECT scl FROM jobs WHERE j = ?",SelectedJobToSync.Value);

            rpList = "";

            foreach (jobs j in jList)
            {
                // If the query returns several rows, the last one's list is used.
                rpList = j.scl;
            }

            if (rpList != "")
            {
                String[] rpArray = rpList.Split('^');

                foreach (String rp in rpArray)
                {
                    if (rp != "" && rp.IndexOf("~") > -1)
                    {
                        if (subList == "")
                        {
                            subList = rp.Split('~')[0];
                        }
                        else
                        {
                            subList += "," + rp.Split('~')[0];
                        }
                    }
                }
            }

            if (subList != "")
            {
                _SyncLog += "<br/>Sub Contractor List: " + subList;

                Dictionary<string, string> post = new Dictionary<string, string>();
                post["uuid"]   = _Variables.UUID;
                post["userid"] = _Variables.Userid;
                post["rpList"]  = subList;

                // Existing jobs keep their own id; device-created jobs use the id the server
                // returned.
                if(int.Parse(SelectedJobToSync.Value) > 0)
                {
                    post["jobid"] = SelectedJobToSync.Value;
                }
                else
                {
                    post["jobid"] = newJobId;
                }

                using (var http = new HttpClient())
                {
                    FormUrlEncodedContent content = new FormUrlEncodedContent(post);
                    var response = await http.PostAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/updaterespparty", content);

                    // The reply is read and normalized but not checked, so a refused update does
                    // not stop the chain.
                    string _Content = await _RestService.GetJsonString(response);
                    _Content = _Content.Replace("\r\n", "")
                        .Replace("\"", "")
                        .Replace("/g", "");


                    SyncInspectionStatusOneLbl = AppResources.LblGettingJobSubCats;

                    await LoadJobSubCatsToSync(newJobId);
                }
            }
            else
            {
                SyncInspectionStatusOneLbl = AppResources.LblGettingJobSubCats;
                await LoadJobSubCatsToSync(newJobId);
            }

        }

        /// <summary>
        /// Uploads inspection results one category at a time, in the category order t. For each
        /// category it reads the subcategory rows, with their names taken from subcat and sorted by
        /// t and ii. It maps them to subCatSync objects and posts them to updatesubcatsJobType with
        /// the category id, job type and account id. Replies are not checked. With no categories it
        /// goes straight to the comments step.
        /// </summary>
        private async Task LoadJobSubCatsToSync(string newJobId)
        {
            List<jobcat> cList = await App.Database.QueryJobCatTable("SELECT mj, c, n, r, i, jc, m, j, t FROM jobcat WHERE mj = ? ORDER BY t", SelectedJobToSync.Value);

            if (cList.Count > 0)
            {
                foreach (jobcat jc in cList)
                {
                    
                    string catId              = jc.c.ToString();
                    string catComments        = jc.m;
                     
                    List<jobsubcat> subCatsList = await App.Database.QueryJobSubCatTable(@"SELECT jobsubcat.mj, jobsubcat.s, jobsubcat.c, subcat.n, jobsubcat.i, jobsubcat.pi, jobsubcat.yb, 
                                                                                jobsubcat.nb, jobsubcat.p, jobsubcat.f, jobsubcat.op, jobsubcat.of, jobsubcat.m, jobsubcat.t, jobsubcat.u, 
                                                                                jobsubcat.jc, jobsubcat.ic, jobsubcat.iv, jobsubcat.ip, jobsubcat.scl, jobsubcat.udfOne, jobsubcat.udfTwo, jobsubcat.ii, jobsubcat.im
                                                                                FROM jobsubcat
                                                                                LEFT OUTER JOIN subcat ON jobsubcat.s = subcat.s
																				WHERE jobsubcat.mj = ? and jobsubcat.c = ? ORDER BY jobsubcat.t, jobsubcat.ii", SelectedJobToSync.Value, catId);


                    List<subCatSync> subCatList = new List<subCatSync>();

                    foreach (jobsubcat jsc in subCatsList)
                    {
                        // Null yb and nb values are sent as empty strings.
                        string yb = "";
                        if (jsc.yb != null)
                        {
                            yb = jsc.yb;
                        }
                        string nb = "";
                        if (jsc.nb != null)
                        {
                            nb = jsc.nb;
                        }
                        // The platform and the app version joined by '*', sent with every
                        // subcategory.
                        string pf  = Device.RuntimePlatform + "*" + Variables.AppVer;

                        subCatSync subCat = new subCatSync();
                        subCat.pi   = jsc.i;
                        subCat.yb   = yb;
                        subCat.nb   = nb;
                        subCat.s    = jsc.s.ToString();
                        subCat.pc   = jsc.p.ToString();
                        subCat.fc   = jsc.f.ToString();
                        subCat.opc  = jsc.op.ToString();
                        subCat.ofc  = jsc.of.ToString();
                        subCat.c    = jsc.c.ToString();
                        subCat.jc   = jsc.jc.ToString();
                        subCat.cm   = catComments;
                        subCat.ic   = jsc.ic;
                        subCat.iv   = jsc.iv;
                        subCat.ip   = jsc.ip.ToString();
                        subCat.scl  = jsc.scl;
                        subCat.udfOne = jsc.udfOne;
                        subCat.udfTwo = jsc.udfTwo;
                        subCat.ii     = jsc.ii.ToString();
                        subCat.pf   = pf;
                        subCat.im   = jsc.im.ToString();

                        // Only negative ids take the new server id here; an id of 0 keeps mj. The
                        // jobid posted below uses newJobId for any id of 0 or less when the new id
                        // is positive.
                        if (int.Parse(SelectedJobToSync.Value) < 0)
                        {
                            subCat.j    = newJobId;
                        }
                        else
                        {
                            subCat.j    = jsc.mj.ToString();
                        }

                        subCatList.Add(subCat);
                    }

                    // The job type sent below comes from the first row of this query.
                    List<jobs> jobList = await App.Database.QueryJobsTable("SELECT t FROM jobs WHERE j = ?", SelectedJobToSync.Value);

                    _SyncLog += "<br/>Update Sub Cats: ";
                    _SyncLog += "<br/>CatId: " + catId;

                    SyncInspectionStatusOneLbl = AppResources.LblUpdatingSubCats;

                    Dictionary<string, string> post = new Dictionary<string, string>();

                    post["userid"]          = _Variables.Userid;

                    if (int.Parse(SelectedJobToSync.Value) <= 0 && int.Parse(newJobId) > 0)
                    {
                        post["jobid"]           = newJobId;
                    }
                    else
                    {
                        post["jobid"]           = SelectedJobToSync.Value;
                    }

                    post["catid"]              = catId;
                    post["jsonObj"]            = JsonConvert.SerializeObject(subCatList);

                    post["comments"]           = "";
                    post["uuid"]               = _Variables.UUID;
                    post["jobType"]            = jobList[0].t;
                    post["accountID"]          = _Variables.AccountID.ToString();

                    using (var http = new HttpClient())
                    {
                        FormUrlEncodedContent content = new FormUrlEncodedContent(post);
                        var response = await http.PostAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/updatesubcatsJobType", content);
                        string _Content = await _RestService.GetJsonString(response);
                        _Content = _Content.Replace("\r\n", "")
                            .Replace("\"", "")
                            .Replace("/g", "");
                    }
                }

                SyncInspectionStatusOneLbl = AppResources.LblUpdatedSubCats;
                await LoadJobCommentsToSync(newJobId);

            }
            else
            {
                await LoadJobCommentsToSync(newJobId);
            }
        }

        private async Task LoadJobCommentsToSync(string newJobId)
        {
            // Uploads the job's comment block as a one-element JSON array. If several rows exist,
            // the last one's values are sent; with none, an empty object is sent. The reply is
            // read but not checked, and the pictures step always follows.
            UpdateJobComments        commentsJson = new UpdateJobComments();
            SyncInspectionStatusOneLbl = AppResources.LblGettingJobComments;
            List<jobcomments> jCommentsList = await App.Database.QueryJobsCommentsTable("SELECT j, cc, dm, pm, cm, ne, nc, mo, mt FROM jobcomments WHERE j = ?", SelectedJobToSync.Value);

            foreach (jobcomments jc in jCommentsList)
            {
                commentsJson.c  = jc.cc;
                commentsJson.dm = jc.dm;
                commentsJson.pm = jc.pm;
                commentsJson.cm = jc.cm;
                commentsJson.ne = jc.ne.ToString();
                commentsJson.nc = jc.nc.ToString();
                commentsJson.m  = jc.mo;
                commentsJson.mm = jc.mt;
            }

            SyncInspectionStatusOneLbl = AppResources.LblSavingJobComments;

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]    = _Variables.UUID;

            if (int.Parse(SelectedJobToSync.Value) > 0)
            {
                post["jobid"]   = SelectedJobToSync.Value;
            }
            else
            {
                post["jobid"]   = newJobId;
            }

            post["userid"]  = _Variables.Userid;
            post["syskey"]  = "YOUR_SYSKEY";
            post["jsonObj"] = JsonConvert.SerializeObject(new List<UpdateJobComments>() { commentsJson });

            _SyncLog += "<br/>Update Job Comments";

            using (var http = new HttpClient())
            {
                FormUrlEncodedContent content = new FormUrlEncodedContent(post);
                var response = await http.PostAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/updatejobcomments", content);
                string _Content = await _RestService.GetJsonString(response);
                _Content = _Content.Replace("\r\n", "")
                    .Replace("\"", "")
                    .Replace("/g", "");

                SyncInspectionStatusOneLbl = AppResources.LblLoadingJobPics;
                await LoadJobPicsToSync(newJobId);
            }
        }

        /// <summary>
        /// Uploads the job's pictures flagged f = 'Y'. When a picture's stored path no longer
        /// exists, the file is looked up by its name in the app folder, and if it is still missing
        /// it is skipped. A reply other than "ok", in any letter case, adds the picture's r to
        /// _RefusedPics.
        /// </summary>
        private async Task LoadJobPicsToSync(string newJobId)
        {
            SyncInspectionStatusOneLbl = AppResources.LblGettingJobPictures;
            List<jobpics> jPicsList = await App.Database.QueryJobPicsTable("SELECT r, j, u, d, p, n, f, s, del, ii, f FROM jobpics WHERE j = ? AND f = 'Y'",SelectedJobToSync.Value);

            _SyncLog += "<br/>Job Pics: " + JsonConvert.SerializeObject(jPicsList);
            // Cleared on each sync, so only this run's refusals are flagged again.
            _RefusedPics.Clear();

            foreach (jobpics jp in jPicsList)
            {
                SyncInspectionStatusOneLbl = AppResources.LblSavingJobPictures;

                string imgLoc = jp.n;

                if(System.IO.File.Exists(imgLoc) == false)
                {
                    // Keeps the part from the last '/' and appends it to the app folder. For
                    // example, "/old/dir/pic1.jpg" becomes GetFolderPath() + "/pic1.jpg".
                    imgLoc = _Variables.GetFolderPath() + imgLoc.Substring(imgLoc.LastIndexOf("/"), imgLoc.Length - imgLoc.LastIndexOf("/"));
                }

                if (System.IO.File.Exists(imgLoc))
                {
                    byte[] imageBytes = System.IO.File.ReadAllBytes(imgLoc);

                    string jobId = "0";

                    if (int.Parse(SelectedJobToSync.Value) > 0)
                    {
                        jobId = SelectedJobToSync.Value;
                    }
                    else
                    {
                        jobId = newJobId;
                    }

                    _SyncLog += "<br/>Update Job Pic: " + jp.r.ToString();

                    string _PicSr = "0";

                    // Pictures with an r of 0 or less are sent with "0".
                    if (jp.r > 0)
                        _PicSr = jp.r.ToString();

                    var result = await _RestService.UpdatePhotoAsync(jobId, jp.s.ToString(), _PicSr, jp.d, imageBytes, jp.ii.ToString());
                    if (result.ToLower() != "ok")
                        _RefusedPics.Add(jp.r);
                }
            }

            await LoadJobSignaturesToSync(newJobId);
        }

        /// <summary>
        /// Uploads up to two signatures per job row, then updates the local database. Each
        /// non-empty path uses the same file-name fallback as the pictures, is posted with its own
        /// fixed code, and its reply is not checked. A device-created job that received a positive
        /// server id is then renumbered across all five job tables, with u and f cleared. Any other
        /// job only has u and f cleared. Refused pictures are flagged again, the sync state is
        /// reset, and the list and header refresh.
        /// </summary>
        private async Task LoadJobSignaturesToSync(string newJobId)
        {
            SyncInspectionStatusOneLbl = AppResources.LblGettingJobSignatures;
            List<jobs> jobList = await App.Database.QueryJobsTable("SELECT sinp, siURL, sid, sinpt, siURLt, sidt FROM jobs WHERE j = ?", SelectedJobToSync.Value);

            _SyncLog += "<br/>Job Signatures: " + JsonConvert.SerializeObject(jobList);

            foreach (jobs job in jobList)
            {
                SyncInspectionStatusOneLbl = AppResources.LblSavingJobSignature;

                string jobId = "0";

                if (int.Parse(SelectedJobToSync.Value) > 0)
                {
                    jobId = SelectedJobToSync.Value;
                }
                else
                {
                    jobId = newJobId;
                }

                if (job.sinp != "")
                {
                    string imgLoc = job.sinp;

                    if (System.IO.File.Exists(imgLoc) == false)
                    {
                        imgLoc = _Variables.GetFolderPath() + imgLoc.Substring(imgLoc.LastIndexOf("/"), imgLoc.Length - imgLoc.LastIndexOf("/"));
                    }

                    if (System.IO.File.Exists(imgLoc))
                    {
                        byte[] imageBytes = System.IO.File.ReadAllBytes(imgLoc);

                        _SyncLog += "<br/>Update Job Signature";
                        var result = await _RestService.UpdateSigAsync(jobId, "11", imageBytes);
                    }
                }

                if (job.sinpt != "")
                {
                    string imgLocTwo = job.sinpt;

                    if (System.IO.File.Exists(imgLocTwo) == false)
                    {
                        imgLocTwo = _Variables.GetFolderPath() + imgLocTwo.Substring(imgLocTwo.LastIndexOf("/"), imgLocTwo.Length - imgLocTwo.LastIndexOf("/"));
                    }

                    if (System.IO.File.Exists(imgLocTwo))
                    {
                        byte[] imageBytes = System.IO.File.ReadAllBytes(imgLocTwo);

                        _SyncLog += "<br/>Update Job Signature";
                        var result = await _RestService.UpdateSigAsync(jobId, "22", imageBytes);
                    }
                }
            }

            ArrayList sqlArray = new ArrayList();
            int oldId = int.Parse(SelectedJobToSync.Value);

            // Renumbering applies only when the old id is below 1 and the server returned a
            // positive id. The statements are passed to ExecuteTrans together.
            if (oldId < 1 && int.Parse(newJobId) > 0)
            {
                int newId = int.Parse(newJobId);
                // Rows move from the device id to the server id; in jobsubcat and jobcat both mj
                // and j change.
                sqlArray.Add("UPDATE jobs SET u = 'N', j = " + newId + " WHERE j = " + oldId);
                sqlArray.Add("UPDATE jobsubcat SET mj = " + newId + ", j = " + newId + " WHERE mj = " + oldId);
                sqlArray.Add("UPDATE jobcat SET mj = " + newId + ", j = " + newId + " WHERE mj = " + oldId);
                // Clears f on all of the job's pictures (those the server refused are flagged again
                // below), so the next sync's f = 'Y' query skips them.
                sqlArray.Add("UPDATE jobpics SET f = 'N', j = " + newId + " WHERE j = " + oldId);
                sqlArray.Add("UPDATE jobcomments SET j = " + newId + " WHERE j = " + oldId);
            }
            else
            {
                sqlArray.Add("UPDATE jobs SET u = 'N' WHERE j = " + oldId);
                sqlArray.Add("UPDATE jobpics SET f = 'N' WHERE j = " + oldId);
            }

            if (sqlArray.Count > 0)
            {
                await App.Database.ExecuteTrans(sqlArray);
                sqlArray = new ArrayList();
            }

            // A picture the server refused keeps f = 'Y', and its job u = 'Y', so the next sync sends it again.
            foreach (int r in _RefusedPics)
            {
                await App.Database.Execute("UPDATE jobpics SET f = 'Y' WHERE r = ?", r);
                // These statements run after the renumbering, so the subquery finds the job's new
                // id.
                await App.Database.Execute("UPDATE jobs SET u = 'Y' WHERE j = (SELECT j FROM jobpics WHERE r = ?)", r);
            }

            SyncInspectionStatusOneLbl = AppResources.LblSyncInspectionStatusOne;
            // Cleared only here, at the end of a complete chain.
            _Syncing = 0;
            _SyncLog += "<br/><br/>SYNC COMPLETE!";
            await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.SyncedSuccessMsg, AppResources.BtnOkay);
            
            
            // The list reloads, so synced jobs, now u = 'N', drop out while jobs with refused
            // pictures remain.
            await LoadJobsToSync();



            var curPage = (Application.Current.MainPage as AppShell).CurrentPage as BottomTabsPage;
            curPage.UpdateHeader();

        }

        private async Task DownloadDefaultDatabases()
        {
            // Starts the reference data download when a network is available; without one it
            // returns with the flags unchanged. The flags are raised and the last download date is
            // cleared before any table is dropped, so an interrupted download shows no date.
            // LoadChecklists and the steps it calls then refill the dropped tables.
            if (await _Variables.HasNetwork(true))
            {
                _DownloadDefaultStarted = 1;
                _Variables.Downloading  = _DownloadDefaultStarted;
                _Variables.DBDownload   = "";

                // Type "2" keeps company, cat and subcat; any other value
                // drops everything. The tables are dropped before reloading, so a failed download
                // leaves them empty.
                if (SelectedDownloadType.Value == "2")
                {
                    await App.Database.DropCatTypeAsync();
                    await App.Database.DropJobTypesAsync();
                    await App.Database.DropAccountSettingsAsync();
                    await App.Database.DropSeverityRatingsAsync();
                    await App.Database.DropContributingFactorsAsync();
                    await App.Database.DropResponsiblePartiesAsync();
                    await App.Database.DropResponsiblePartiesCustomerExcludesAsync();
                    await App.Database.DropResponsiblePartiesCustomerIncludesAsync();
                    await App.Database.DropJobBankGroupsAsync();
                    await App.Database.DropJobBankJobsAsync();
                    await App.Database.DropJobBankCommentsAsync();
                    await App.Database.DropJobBankJobsGroupsXrefAsync();

                    await LoadChecklists();
                }
                else
                {
                    await App.Database.DropCatTypeAsync();
                    await App.Database.DropCompanyAsync();
                    await App.Database.DropCatAsync();
                    await App.Database.DropSubCatAsync();
                    await App.Database.DropJobTypesAsync();
                    await App.Database.DropAccountSettingsAsync();
                    await App.Database.DropSeverityRatingsAsync();
                    await App.Database.DropContributingFactorsAsync();
                    await App.Database.DropResponsiblePartiesAsync();
                    await App.Database.DropResponsiblePartiesCustomerExcludesAsync();
                    await App.Database.DropResponsiblePartiesCustomerIncludesAsync();
                    await App.Database.DropJobBankGroupsAsync();
                    await App.Database.DropJobBankJobsAsync();
                    await App.Database.DropJobBankCommentsAsync();
                    await App.Database.DropJobBankJobsGroupsXrefAsync();

                    DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep1StatusOne + ": 0%";
                    DefaultDownloadStatusTwoLbl = AppResources.LblInspectionLists + ": 0%";


                    await LoadChecklists();
                }
            }
        }

        /// <summary>
        /// Downloads checklist types, saves each one and keeps it in checklistArrayList. A reply of
        /// the text Invalid UUID gives an empty list. Errors show an alert, but the chain
        /// continues: incremental mode goes on to the sync table comparison and full mode to
        /// customers.
        /// </summary>
        private async Task LoadChecklists()
        {
            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]    = _Variables.UUID;
            post["userid"]  = _Variables.Userid;

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getcategorytypes", post);
                List<cattype> _Items = null;

                // The stripped copy is used only to detect the Invalid UUID text. The JSON is
                // parsed from the raw reply, because removing the quotes would break it.
                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<cattype>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<cattype>>(_Content);
                }

                checklistArrayList = new ArrayList();

                foreach (cattype ct in _Items)
                {
                    await App.Database.SaveCatTypeAsync(ct);
                    checklistArrayList.Add(ct);
                }

            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadChecklistErrorMsg, AppResources.BtnOkay);
            }

            // Incremental mode skips customers and the full category load here; those come from
            // the sync-table walk.
            if (SelectedDownloadType.Value == "2")
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep1StatusOne + ": 0%";
                DefaultDownloadStatusTwoLbl = AppResources.LblSyncTable + ": 0%";

                await LoadSyncTable(true);

            }else
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep1StatusOne + ": 10%";
                DefaultDownloadStatusTwoLbl = AppResources.LblInspectionLists + ": 100%";
                await LoadCustomers();
            }

            
        }

        /// <summary>
        /// Strips CR LF pairs, double quotes and the text "/g" from a reply. For example, a JSON
        /// string reply of Invalid UUID in quotes followed by CR LF becomes the bare text Invalid
        /// UUID, which the download steps compare against.
        /// </summary>
        private string FormatResponseContent(String content)
        {
          return  content.Replace("\r\n", "")
                .Replace("\"", "")
                .Replace("/g", "");
        }

        /// <summary>
        /// Full-mode step. It downloads customers into the company table, requests the categories
        /// and subcategories of each checklist type saved earlier, and then continues with job
        /// types. A failed customer request shows an alert, but the chain continues.
        /// </summary>
        private async Task LoadCustomers()
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 10%";
            DefaultDownloadStatusTwoLbl = AppResources.LblCompanyLists + ": 0%";

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]    = _Variables.UUID;
            post["userid"]  = _Variables.Userid;
            post["syskey"]  = "YOUR_SYSKEY";

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getcustomers", post);
                _Content = _Content.RemoveXmlElements();
                List<company> _Items = null;

                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<company>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<company>>(_Content);
                }

                foreach (company cs in _Items)
                {
                    await App.Database.SaveCompanyAsync(cs);
                }

            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadCustomerErrorMsg, AppResources.BtnOkay);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 20%";
            DefaultDownloadStatusTwoLbl = AppResources.LblCompanyLists + ": 100%";

            // One request per checklist type, awaited in order.
            foreach (cattype ct in checklistArrayList)
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep3StatusOne + ": 30%";
                DefaultDownloadStatusTwoLbl = ct.n + AppResources.LblCatsSubs + " : 0%";

                await LoadChecklistCategoriesAndSubCategories(ct);
            }

            await LoadJobTypes();
        }

        /// <summary>
        /// Downloads all categories (catid "0") and their subcategories for one checklist type and
        /// inserts them with generated SQL. Single quotes in text are doubled, so O'Brien becomes
        /// 'O''Brien'. Categories get j and jc -1, an empty m and i 'N'. Subcategories get i 'N', j
        /// and jc -1, yb and nb 'N' and zero counters. All inserts for the type go to ExecuteTrans
        /// together, and a failure shows an alert for this type only.
        /// </summary>
        private async Task LoadChecklistCategoriesAndSubCategories(cattype ct)
        {
            Dictionary<string, string> post = new Dictionary<string, string>();
            post["userid"]          = _Variables.Userid;
            post["uuid"]            = _Variables.UUID;
            post["reporttype"]      = ct.r;
            post["catid"]           = "0";

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getCatsAndSubs", post);
                _Content = _Content.RemoveXmlElements();
                List<catDownload> _Items = null;

                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<catDownload>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<catDownload>>(_Content);
                }

                ArrayList sqlArray = new ArrayList();

                foreach (catDownload c in _Items)
                {

                    sqlArray.Add("INSERT INTO cat(c, n, r, j, jc, m, i, s) VALUES(" + c.c.ToString() + ", '" + c.cn.Replace("'", "''") + "', '" + c.r.Replace("'", "''") + "', " + (-1).ToString() + ", " + (-1).ToString() + ", '', 'N','" + c.cs.ToString().Replace("'", "''") + "')");

                    foreach (wsSubCat sc in c.subCats)
                    {
                        sqlArray.Add("INSERT INTO subcat(s, c, n, i, j, jc, yb, nb, p, f, m, st, nr) VALUES(" + sc.s.ToString() + ", " + sc.c.ToString() + ", '" + sc.sn.Replace("'", "''") + "', 'N', " + (-1).ToString() + ", " + (-1).ToString() + ", 'N', 'N', " + (0).ToString() + ", " + (0).ToString() + ", " + (0).ToString() + ", '" + sc.ss.ToString().Replace("'", "''") + "', '" + sc.nr.Replace("'", "''") + "')");
                    }
                }

                await App.Database.ExecuteTrans(sqlArray);

                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep3StatusOne + ": 30%";
                DefaultDownloadStatusTwoLbl = ct.n + " -  " + AppResources.LblCatsSubs + ": 100%";

            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadChecklitCatgSubCatgMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Downloads job types for the current account. Both the full path and the end of the
        /// incremental walk reach this step, so every step after it runs in both modes.
        /// </summary>
        private async Task LoadJobTypes()
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep4StatusOne + ": 30%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobTypeLists + ": 0%";

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]        = _Variables.UUID;
            post["userid"]      = _Variables.Userid;
            post["accountID"]   = _Variables.AccountID.ToString();

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getJobTypesByUser", post);
                List<jobTypes> _Items = null;

                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<jobTypes>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<jobTypes>>(_Content);
                }

                foreach (jobTypes jt in _Items)
                {
                    await App.Database.SaveJobTypesAsync(jt);
                }

            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadJobTypeErrorMsg, AppResources.BtnOkay);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep4StatusOne + ": 40%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobTypeLists + ": 100%";

            await LoadAccountSettings();
        }

        /// <summary>
        /// Downloads account settings and maps each web field onto the short column names of
        /// accountSettings before saving. Errors show an alert, and the chain continues.
        /// </summary>
        private async Task LoadAccountSettings()
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep5StatusOne + ": 40%";
            DefaultDownloadStatusTwoLbl = AppResources.LblAccountSettings + ": 0%";

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]        = _Variables.UUID;
            post["userid"]      = _Variables.Userid;
            post["accountID"]   = _Variables.AccountID.ToString();

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getAccountSettings", post);
                _Content = _Content.RemoveXmlElements();
                List<wsAccountSettings> _Items = null;

                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<wsAccountSettings>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<wsAccountSettings>>(_Content);
                }

                foreach (wsAccountSettings ac in _Items)
                {
                    accountSettings acc = new accountSettings();
                    acc.fOne  = ac.f1;
                    acc.fTwo  = ac.f2;
                    acc.fThree = ac.f3;
                    acc.mon    = ac.miscOneName;
                    acc.mov    = ac.miscOneValue;
                    acc.mtn    = ac.miscTwoName;
                    acc.mtv    = ac.miscTwoValue;
                    acc.ujb    = ac.useJobBank;
                    acc.cgf    = ac.cgf;
                    acc.rdiv   = ac.RequireDivision;
                    acc.rl     = ac.RequireLocation;
                    acc.rsc    = ac.RequireSiteContact;
                    acc.rpt    = ac.RequirePositionTitle;
                    acc.rgc    = ac.RequireGenContractor;
                    acc.rdesc  = ac.RequireDescription;
                    acc.re     = ac.RequireEmployees;
                    acc.rc     = ac.RequireContractors;
                    acc.rcc    = ac.RequireClosingComments;
                    acc.sci    = ac.SubContractorInclude;
                    acc.dtsip  = ac.DefaultToScheduledInProgress;

                    await App.Database.SaveAccountSettingsAsync(acc);
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadAccountSettingMsg, AppResources.BtnOkay);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep5StatusOne + ": 50%";
            DefaultDownloadStatusTwoLbl = AppResources.LblAccountSettings + ": 100%";

            await LoadSeverityRatings();
        }

        /// <summary>
        /// Downloads severity ratings. Errors show an alert, and the chain continues to
        /// contributing factors.
        /// </summary>
        private async Task LoadSeverityRatings()
        {
            string severityRatingsWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep6StatusOne + ": 50%";
            DefaultDownloadStatusTwoLbl = AppResources.LblSeverityRatings + ": 0%";
                
            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;

            try
            {
                severityRatingsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/selectSeverityRatings", jObj);

                List<severityRatings> severityRatingsObj = null;
                string responseContent = FormatResponseContent(severityRatingsWebService);
                if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
                {
                    severityRatingsObj = new List<severityRatings>();
                }
                else
                {
                    severityRatingsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<severityRatings>>(severityRatingsWebService);
                }

                foreach (severityRatings sr in severityRatingsObj)
                {
                    await App.Database.SaveSeverityRatingsAsync(sr);
                }
            }
            catch (Exception e)
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadSeverityErrorMsg, AppResources.BtnOkay);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep6StatusOne + ": 60%";
            DefaultDownloadStatusTwoLbl = AppResources.LblSeverityRatings + ": 100%";

            await LoadContributingFactors();                              
        }

        /// <summary>
        /// Downloads contributing factors. This step has no catch of its own, so a failed request
        /// or an unparsable reply propagates to whoever started the chain, and the later steps do
        /// not run.
        /// </summary>
        private async Task LoadContributingFactors()
        {
            string contributingFactorsWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep7StatusOne + ": 60%";
            DefaultDownloadStatusTwoLbl = AppResources.LblContributingFactors + ": 0%";

            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;

            contributingFactorsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/selectContributingFactors", jObj);
            contributingFactorsWebService.RemoveXmlElements();

            List<contributingFactors> contributingFactorsObj = null;
            string responseContent = FormatResponseContent(contributingFactorsWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                contributingFactorsObj = new List<contributingFactors>();
            }
            else
            {
                contributingFactorsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<contributingFactors>>(contributingFactorsWebService); 
            }

            foreach (contributingFactors cf in contributingFactorsObj)
            {
                await App.Database.SaveContributingFactorsAsync(cf);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep7StatusOne + ": 70%";
            DefaultDownloadStatusTwoLbl = AppResources.LblContributingFactors + ": 100%";

            await LoadResponsibleParties();
        }

        /// <summary>
        /// Downloads responsible parties for the account. Like the two steps after it, it has no
        /// catch, so errors propagate up the chain.
        /// </summary>
        private async Task LoadResponsibleParties()
        {
            string responsiblePartiesDataWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 70%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsibleParties + ": 0%";

            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;
            jObj["accountID"] = _Variables.AccountID.ToString();

            responsiblePartiesDataWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getrespparty", jObj);
            responsiblePartiesDataWebService.RemoveXmlElements();

            List<responsibleParties> responsiblePartiesObj = null;
            string responseContent = FormatResponseContent(responsiblePartiesDataWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                responsiblePartiesObj = new List<responsibleParties>();
            }
            else
            {
                responsiblePartiesObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<responsibleParties>>(responsiblePartiesDataWebService);
            }
           
            foreach (responsibleParties rp in responsiblePartiesObj)
            {
                await App.Database.SaveResponsiblePartiesAsync(rp);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 73%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsibleParties + ": 100%";

            await LoadResponsiblePartiesCustomerExcludes();
        }

        //RESPONSIBLE PARTIES CUSTOMER EXCLUDES DOWNLOAD
        private async Task LoadResponsiblePartiesCustomerExcludes()
        {
            // Saves each customer exclusion row as returned; an Invalid UUID reply saves none.
            string responsiblePartiesCustomerExcludesDataWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 73%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsiblePartiesExcludes + ": 0%";

            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;
            jObj["accountID"] = _Variables.AccountID.ToString();

            responsiblePartiesCustomerExcludesDataWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getresppartycompanyexcludes", jObj);
            
            List<responsiblePartiesCustomerExcludes> responsiblePartiesCustomerExcludesObj = null;
            string responsePartyContent = FormatResponseContent(responsiblePartiesCustomerExcludesDataWebService);
            if (!string.IsNullOrWhiteSpace(responsePartyContent) && responsePartyContent.Equals("Invalid UUID"))
            {
                responsiblePartiesCustomerExcludesObj = new List<responsiblePartiesCustomerExcludes>();
            }
            else
            {
                responsiblePartiesCustomerExcludesObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<responsiblePartiesCustomerExcludes>>(responsiblePartiesCustomerExcludesDataWebService);
            }
          
            foreach (responsiblePartiesCustomerExcludes rpce in responsiblePartiesCustomerExcludesObj)
            {
                await App.Database.SaveResponsiblePartiesCustomerExcludesAsync(rpce);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 76%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsiblePartiesExcludes + ": 100%";

            await LoadResponsiblePartiesCustomerIncludes();
        }

        //RESPONSIBLE PARTIES CUSTOMER INCLUDES DOWNLOAD
        private async Task LoadResponsiblePartiesCustomerIncludes()
        {
            // Saves each customer inclusion row as returned. In mode "B" this step also ends the
            // chain.
            string responsiblePartiesCustomerIncludesDataWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 76%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsiblePartiesIncludes + ": 0%";

            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;
            jObj["accountID"] = _Variables.AccountID.ToString();

            responsiblePartiesCustomerIncludesDataWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getresppartycompanyincludes", jObj);         
            
            List<responsiblePartiesCustomerIncludes> responsiblePartiesCustomerIncludesObj = null;
            string responseContent2 = FormatResponseContent(responsiblePartiesCustomerIncludesDataWebService);
            if (!string.IsNullOrWhiteSpace(responseContent2) && responseContent2.Equals("Invalid UUID"))
            {
                responsiblePartiesCustomerIncludesObj = new List<responsiblePartiesCustomerIncludes>();
            }
            else
            {
                responsiblePartiesCustomerIncludesObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<responsiblePartiesCustomerIncludes>>(responsiblePartiesCustomerIncludesDataWebService);
            }
            
            foreach (responsiblePartiesCustomerIncludes rpci in responsiblePartiesCustomerIncludesObj)
            {
                await App.Database.SaveResponsiblePartiesCustomerIncludesAsync(rpci);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 80%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsiblePartiesIncludes + ": 100%";

            // Mode "B" finishes here: it stamps the download date as MM/dd/yyyy and clears the run
            // flags. Other modes go on to the job bank steps and finish in LoadSyncTable.
            if (_Variables.AppMode == "B")
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 100%";
                DefaultDownloadStatusTwoLbl = AppResources.LblDownloadComplete;
                _Variables.DBDownload = DateTime.Now.ToString("MM/dd/yyyy");

                _DownloadDefaultStarted = 0;
                _Variables.Downloading = _DownloadDefaultStarted;

                this.IsBusy = false;
            }
            else
            {
                await LoadJobBankGroups();
            }
        }

        //LOAD JOB BANK GROUPS
        private async Task LoadJobBankGroups()
        {
            // Downloads job bank groups and maps jbg and gn onto the local g and n columns.
            string jobBankGroupsWebService;
            Dictionary<string, string> jObj2 = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 80%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBanGroups + ": 0%";

            jObj2["uuid"] = _Variables.UUID;
            jObj2["userid"] = _Variables.Userid;
            jObj2["accountid"] = _Variables.AccountID.ToString();

            jobBankGroupsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobbankgroups", jObj2);
            jobBankGroupsWebService.RemoveXmlElements();

            List<wsJobBankGroups> wsJobBankGroupsObj = null;
            string responseContent = FormatResponseContent(jobBankGroupsWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                wsJobBankGroupsObj = new List<wsJobBankGroups>();
            }
            else
            {
                wsJobBankGroupsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsJobBankGroups>>(jobBankGroupsWebService);
            }
            
            foreach (wsJobBankGroups ws in wsJobBankGroupsObj)
            {
                jobBankGroups jbg = new jobBankGroups();
                jbg.g = ws.jbg;
                jbg.n = ws.gn;
                await App.Database.SaveJobBankGroupsAsync(jbg);
            }
            
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 83%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBanGroups + ": 100%";

            await LoadJobBankJobs();
        }

        //LOAD JOB BANK JOBS
        private async Task LoadJobBankJobs()
        {
            // Downloads job bank jobs, sending job and group ids of "0" in the request, and saves
            // each job together with its comment row.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 83%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBankJobs + ": 0%";

            Dictionary<string, string> jObj2 = new Dictionary<string, string>();

            jObj2["uuid"] = _Variables.UUID;
            jObj2["userid"] = _Variables.Userid;
            jObj2["accountid"] = _Variables.AccountID.ToString();
            jObj2["jobid"] = "0";
            jObj2["jobbankgroupid"] = "0";

            string jobBankJobsWebService;
            jobBankJobsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobbankjobs", jObj2);
            jobBankJobsWebService.RemoveXmlElements();

            List<wsJobBankJobs> wsJobBankJobsObj = null;
            string responseContent = FormatResponseContent(jobBankJobsWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                wsJobBankJobsObj = new List<wsJobBankJobs>();
            }
            else
            {
                wsJobBankJobsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsJobBankJobs>>(jobBankJobsWebService);
            }

            int counter = 0;
            foreach (wsJobBankJobs ws in wsJobBankJobsObj)
            {
                // counter gives each job its order o, starting at 1 in reply order.
                counter += 1;
                jobBankJobs jbj = new jobBankJobs();
                jbj.j = ws.j;
                jbj.n = ws.n;
                jbj.cn = ws.c;
                // cu and mj must be integer text. ne and nc are parsed only when non-empty, so an
                // empty value keeps the default.
                jbj.ci = int.Parse(ws.cu);
                jbj.d = ws.desc;
                jbj.dv = ws.dv;
                jbj.l = ws.l;
                jbj.t = ws.t;
                jbj.c = ws.jc;
                jbj.s = ws.s;
                jbj.p = ws.p;
                jbj.g = ws.g;
                jbj.m = int.Parse(ws.mj);
                jbj.r = ws.rt;
                jbj.i = ws.m;
                jbj.u = "N";
                jbj.o = counter;
                jbj.pe = ws.pe;
                jbj.oj = ws.j;
                jbj.dd = ws.d;
                jbj.scl = ws.scl;
                jbj.sinp = ws.sinp;
                jbj.siURL = ws.siURL;
                jbj.sid = ws.sid;
                // DateTime.Parse uses the device's current culture, so the reply's date text is
                // read in that culture before it is rewritten as yyyy-MM-dd.
                jbj.dueDate = DateTime.Parse(ws.d).ToString("yyyy-MM-dd");
                jbj.pgp = ws.pgp;
                
                jobBankJobsComments jbjc = new jobBankJobsComments();
                jbjc.j = ws.j;
                jbjc.cc = ws.cc;
                jbjc.dm = ws.dm;
                jbjc.pm = ws.pm;
                jbjc.cm = ws.cm;
                if (ws.ne != "")
                {
                    jbjc.ne = int.Parse(ws.ne);
                }
                if (ws.nc != "")
                {
                    jbjc.nc = int.Parse(ws.nc);
                }
                jbjc.mo = ws.m1;
                jbjc.mt = ws.m2;

                await App.Database.SaveJobBankJobsAsync(jbj);
                await App.Database.SaveJobBankCommentsAsync(jbjc);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 87%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBankJobs + ": 100%";

            await LoadJobBankGroupsXRef();
        }

        //LOAD JOB BANK JOB GROUPS XREF
        private async Task LoadJobBankGroupsXRef()
        {
            // Downloads the job-to-group cross references, then replaces the local sync table
            // through LoadSyncTable(false), which ends the full chain.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 87%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBanJobsGroups + ": 0%";

            Dictionary<string, string> jObj2 = new Dictionary<string, string>();
            jObj2["uuid"] = _Variables.UUID;
            jObj2["userid"] = _Variables.Userid;
            jObj2["accountid"] = _Variables.AccountID.ToString();
            
            string jobBankGroupsXRefWebService;

            jobBankGroupsXRefWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobsjobbankgroupxref", jObj2);

            List<jobBankJobsGroupsXref> jobBankJobsGroupsXrefObj = null;
            string responseContent = FormatResponseContent(jobBankGroupsXRefWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                jobBankJobsGroupsXrefObj = new List<jobBankJobsGroupsXref>();
            }
            else
            {
                jobBankJobsGroupsXrefObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<jobBankJobsGroupsXref>>(jobBankGroupsXRefWebService);
            }
           
            foreach (jobBankJobsGroupsXref jbjg in jobBankJobsGroupsXrefObj)
            {
                await App.Database.SaveJobBankJobsGroupsXrefAsync(jbjg);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 100%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBanJobsGroups + ": 100%";
            
            // The labels are overwritten at once with those of the final sync-table step.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep10StatusOne + ": 0%";
            DefaultDownloadStatusTwoLbl = AppResources.LblSyncTable + ": 0%";
            await LoadSyncTable(false);
        }

        /// <summary>
        /// Fetches the server's sync table. With compareLocalDb false, it replaces the local table,
        /// stamps the download date and clears the run flags, which ends the chain. With true, it
        /// builds incrementalDBDownload from server entries matched locally on table, account and
        /// key. A missing local row queues SyncId 0, and a differing local row queues the local
        /// SyncId. Example: a server SyncId of 12 against a local 9 queues 9.
        /// </summary>
        private async Task LoadSyncTable(bool compareLocalDb)
        {
            Dictionary<string, string> syncTableJObj = new Dictionary<string, string>();
            syncTableJObj["uuid"] = _Variables.UUID;
            syncTableJObj["userId"] = _Variables.Userid;
            syncTableJObj["accountId"] = _Variables.AccountID.ToString();

            try
            {                
                string syncTableData = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getSyncTable", syncTableJObj);
               
                string responseContent = FormatResponseContent(syncTableData);
                List<syncTable> syncTableObj;
                if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
                {
                    syncTableObj = new List<syncTable>();
                }
                else
                {
                    syncTableObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<syncTable>>(syncTableData);
                }

                //if compareLocalDb is true... proceed with incremental db download
                if (compareLocalDb == true)
                {
                    DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep1StatusOne + ": 10%";
                    DefaultDownloadStatusTwoLbl = AppResources.LblTableComparison + ": 100%";

                    incrementalDBDownload = new ArrayList();

                    foreach (syncTable st in syncTableObj)
                    {
                        // Local rows are matched on the table name, the account id as text, and
                        // the key value.
                        List<syncTable> selectSyncObj = await App.Database.QuerySyncTable("SELECT SyncTable, SyncId, AccountId, KeyValue FROM syncTable WHERE SyncTable = ? and AccountId = ? and KeyValue = ?", st.SyncTable, st.AccountId.ToString(), st.KeyValue);

                        if (selectSyncObj.Count == 0)
                        {
                            syncTable stnew = new syncTable();
                            stnew.AccountId = st.AccountId;
                            stnew.SyncTable = st.SyncTable;
                            stnew.KeyValue = st.KeyValue;
                            stnew.SyncId = 0;
                            incrementalDBDownload.Add(stnew);
                        }
                        else
                        {
                            // If several local rows match, one entry is queued for each row whose
                            // SyncId differs.
                            foreach (syncTable sl in selectSyncObj)
                            {
                                if (sl.SyncId != st.SyncId)
                                {
                                    syncTable slnew = new syncTable();
                                    slnew.AccountId = st.AccountId;
                                    slnew.SyncTable = st.SyncTable;
                                    slnew.KeyValue = st.KeyValue;
                                    slnew.SyncId = sl.SyncId;
                                    incrementalDBDownload.Add(slnew);
                                }
                            }
                        }
                    }

                    // The incremental walk ends in LoadJobTypes, whose chain reaches
                    // LoadSyncTable(false), which stores the new server stamps. In mode "B" the
                    // chain stops at the customer inclusions instead.
                    await LoadIncrementalDBDownload(0);
                }
                else
                {
                    // The local sync table is dropped and refilled with the server rows as they
                    // arrived.
                    await App.Database.DropSyncTablesAsync();

                    foreach (syncTable st in syncTableObj)
                    {
                        await App.Database.SaveSyncTablesAsync(st);
                    }

                    _Variables.DBDownload = DateTime.Now.ToString("MM/dd/yyyy");

                    DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep10StatusOne + ": 100%";
                    DefaultDownloadStatusTwoLbl = AppResources.LblDownloadComplete;

                    _DownloadDefaultStarted = 0;
                    _Variables.Downloading = _DownloadDefaultStarted;

                    this.IsBusy = false;
                }
            }
            catch (Exception e)
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.SyncTableErrorMsg, AppResources.BtnOkay);
            }
        }


        private async Task LoadIncrementalDBDownload(int syncTableIndex)
        {
            // Processes the queued entry at syncTableIndex; once the index passes the end, it
            // continues with job types. Category entries update categories and subcategories, then
            // remove archived categories. SubCategory entries remove archived subcategories.
            // Customer entries update companies, then remove archived ones. Each path calls this
            // method again with the next index from deep inside its chain, so the Category and
            // Customer archive removals run only after every later entry and the remaining
            // download steps have finished. Any other table name calls nothing further.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 10%";
            DefaultDownloadStatusTwoLbl = AppResources.LblProcessingChanges + ": 0%";

            if (syncTableIndex <= incrementalDBDownload.Count - 1) {
                syncTable st = (syncTable)this.incrementalDBDownload[syncTableIndex];

                if (st.SyncTable == "Category")
                {
                    await LoadChecklistsIncremental(syncTableIndex, 0, st.KeyValue, 0, st.SyncId);

                    await LoadCategoryArchive(st.KeyValue, st.SyncId);
                }
                else if (st.SyncTable == "SubCategory")
                {
                    await LoadSubCategoryArchive(syncTableIndex, st.KeyValue, st.SyncId);
                }
                else if (st.SyncTable == "Customer")
                {
                    await LoadCompanyIncremental(syncTableIndex, st.SyncId);

                    await LoadCustomerArchive(st.SyncId);
                }
            }
            else
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 20%";
                DefaultDownloadStatusTwoLbl = AppResources.LblProcessingChanges + ": 100%";

                await LoadJobTypes();
            }
        }

        private async Task LoadChecklistsIncremental(int syncTableIndex, int catIndex, string rpt, int cid, int syncId)
        {

            // Requests report lists for a report type and sync id. With cid 0 the reply is the
            // category list, which is stored in catsObj and applied by
            // LoadChecklistsCatIncremental. With a category id, the reply is that category's
            // subcategories, applied by LoadChecklistsSubCatIncremental with catIndex carried
            // along.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 15%";
            DefaultDownloadStatusTwoLbl = AppResources.LblProcessingChanges + ": 50%";

            Dictionary<string, string> jObj2 = new Dictionary<string, string>();

            jObj2["uuid"] = _Variables.UUID;
            jObj2["userid"] = _Variables.Userid;
            jObj2["reporttype"] = rpt;
            jObj2["catid"] = cid.ToString();
            jObj2["syncId"] = syncId.ToString();

            string catsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getinspectionlistsInc", jObj2);

            if (cid == 0)
            {
                catsObj = null;

                catsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsCat>>(catsWebService);

                await LoadChecklistsCatIncremental(syncTableIndex, cid);
            }
            else
            {
                List<wsSubCat> subCatsObj = null;

                subCatsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsSubCat>>(catsWebService);

                await LoadChecklistsSubCatIncremental(syncTableIndex, catIndex, subCatsObj, cid);
            }

        }

        private async Task LoadCategoryArchive(string rpt, int syncId)
        {
            // Deletes every category the server returns as archived for this sync id, along with
            // its subcategories, in one ExecuteTrans call. It does not continue the walk.
            Dictionary<string, string> jArcObj = new Dictionary<string, string>();

            string categoryArchiveWebService;

            ArrayList queries = new ArrayList();

            jArcObj["uuid"] = _Variables.UUID;
            jArcObj["userId"] = _Variables.Userid;
            jArcObj["reportType"] = rpt;
            jArcObj["accountId"] = _Variables.AccountID.ToString();
            jArcObj["syncId"] = syncId.ToString();

            categoryArchiveWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getCategoryArchive", jArcObj);

            List<CategoryArchive> categoryArchiveObj = null;

            categoryArchiveObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CategoryArchive>>(categoryArchiveWebService);

            foreach (CategoryArchive cat in categoryArchiveObj)
            {
                queries.Add("DELETE FROM cat WHERE c = " + cat.CatId.ToString());
                queries.Add("DELETE FROM subcat WHERE c = " + cat.CatId.ToString());
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
        }

        private async Task LoadSubCategoryArchive(int syncTableIndex, string rpt, int syncId)
        {
            // Deletes the archived subcategories returned for the entry, then continues the walk
            // with the next index.
            Dictionary<string, string> jArcObj = new Dictionary<string, string>();

            string subCategoryArchiveWebService;

            ArrayList queries = new ArrayList();

            jArcObj["uuid"] = _Variables.UUID;
            jArcObj["userId"] = _Variables.Userid;
            jArcObj["reportType"] = rpt;
            jArcObj["accountId"] = _Variables.AccountID.ToString();
            jArcObj["syncId"] = syncId.ToString();

            subCategoryArchiveWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getSubCategoryArchive", jArcObj);

            List<SubCategoryArchive> subCategoryArchiveObj = null;

            subCategoryArchiveObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SubCategoryArchive>>(subCategoryArchiveWebService);

            foreach (SubCategoryArchive sc in subCategoryArchiveObj)
            {
                queries.Add("DELETE FROM subcat WHERE s = " + sc.SubCatId.ToString());
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            await LoadIncrementalDBDownload(syncTableIndex + 1);
        }

        private async Task LoadCustomerArchive(int syncId)
        {
            // Deletes the archived customers from the company table. It does not continue the
            // walk.
            Dictionary<string, string> jArcObj = new Dictionary<string, string>();

            string customerArchiveWebService;

            ArrayList queries = new ArrayList();

            jArcObj["uuid"] = _Variables.UUID;
            jArcObj["userId"] = _Variables.Userid;
            jArcObj["accountId"] = _Variables.AccountID.ToString();
            jArcObj["syncId"] = syncId.ToString();

            customerArchiveWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getCustomerArchive", jArcObj);

            List<companyArchive> customerArchiveObj = null;

            customerArchiveObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<companyArchive>>(customerArchiveWebService);

            foreach (companyArchive cmp in customerArchiveObj)
            {
                queries.Add("DELETE FROM company WHERE i = " + cmp.CustomerId.ToString());
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

        }

        private async Task LoadChecklistsCatIncremental(int syncTableIndex, int cid)
        {
            // Upserts the categories in catsObj. A category id not found locally is inserted with
            // the same defaults as the full download; an existing one has its n and s updated.
            // Then subcategories are fetched category by category from index 0, or the walk moves
            // to the next entry when the list is empty.
            ArrayList queries = new ArrayList();

            foreach (wsCat cat in catsObj)
            {
                // One lookup per category decides between insert and update.
                if ((await App.Database.QueryCatTable("SELECT * FROM cat WHERE c = ?", cat.c.ToString())).Count == 0)
                {
                    queries.Add("INSERT INTO cat(c, n, r, j, jc, m, i, s) VALUES(" + cat.c.ToString() + ", '" + cat.cn.Replace("'", "''") + "', '" + cat.r.Replace("'", "''") + "', " + (-1).ToString() + ", " + (-1).ToString() + ", '', 'N'," + SqlLiteral(cat.cs) + ")");
                }
                else
                {
                    queries.Add("UPDATE cat SET n = '" + cat.cn.Replace("'", "''") + "', s = " + SqlLiteral(cat.cs) + " WHERE c = " + cat.c.ToString());
                }
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            if (catsObj.Count > 0)
            {
                await getInspectionSubCatsInc(syncTableIndex, 0);
            }
            else
            {
                await LoadIncrementalDBDownload(syncTableIndex + 1);
            }
        }

        private async Task getInspectionSubCatsInc(int syncTableIndex, int catIndex)
        {
            // Walks catsObj by mutual recursion: this method, LoadChecklistsIncremental and
            // LoadChecklistsSubCatIncremental call each other with catIndex + 1 until the index
            // passes the end. With three categories it handles indices 0, 1 and 2, and index 3
            // moves on to the next sync entry. The SubCategory stamp stored under the category's
            // report type r is sent as syncId, or 0 when none is stored.
            if (catIndex <= catsObj.Count - 1)
            {
                wsCat cat = this.catsObj[catIndex];

                int syncId = 0;

                List<syncTable> st = await App.Database.QuerySyncTable("SELECT SyncTable, SyncId, AccountId, KeyValue FROM syncTable WHERE SyncTable = ? and KeyValue = ?", "SubCategory", cat.r);
                if (st.Count > 0)
                {
                    syncId = st[0].SyncId;
                }

                await LoadChecklistsIncremental(syncTableIndex, catIndex, cat.r, cat.c, syncId);
            }
            else
            {
                await LoadIncrementalDBDownload(syncTableIndex + 1);
            }
        }

        private async Task LoadChecklistsSubCatIncremental(int syncTableIndex, int catIndex, List<wsSubCat> subCatsObj, int cid)
        {
            // Upserts one category's subcategories by s. New ones get the full-download defaults,
            // and existing ones have n, st and nr updated. Then it moves to the next category.
            ArrayList queries = new ArrayList();

            foreach (wsSubCat subCat in subCatsObj)
            {
                if ((await App.Database.QuerySubCatTable("SELECT * FROM subcat WHERE s = ?", subCat.s.ToString())).Count == 0)
                {
                        queries.Add("INSERT INTO subcat(s, c, n, i, j, jc, yb, nb, p, f, m, st, nr) VALUES(" + subCat.s.ToString() + "," + subCat.c.ToString() + ",'" + subCat.sn.Replace("'", "''") + "', 'N'," + (-1).ToString() + "," + (-1).ToString() + ",'N','N'," + 0.ToString() + "," + 0.ToString() + "," + 0.ToString() + "," + SqlLiteral(subCat.ss) + ",'" + subCat.nr.Replace("'", "''") + "')");
                }
                else
                {
                    queries.Add("UPDATE subcat SET n = '" + subCat.sn.Replace("'", "''") + "', st = " + SqlLiteral(subCat.ss) + ", nr = '" + subCat.nr.Replace("'", "''") + "' WHERE s = " + subCat.s.ToString());

                }
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            await getInspectionSubCatsInc(syncTableIndex, catIndex + 1);

        }

        private static string SqlLiteral(object value)
        {
            // Quotes a value as an SQL text literal, doubling single quotes. Convert.ToString
            // turns null into an empty string, so null becomes ''. Example: O'Neil gives
            // 'O''Neil'.
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }

        private async System.Threading.Tasks.Task LoadCompanyIncremental(int syncTableIndex, int syncId)
        {
            // Fetches the customers returned for this sync id and upserts them by i, updating n
            // and u of existing rows. It then continues the walk with the next index.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep3StatusOne + ": 20%";
            DefaultDownloadStatusTwoLbl = AppResources.LblProcessingCompanies + ": 0%";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["uuid"] = _Variables.UUID;
            parameters["userid"] = _Variables.Userid;
            parameters["syskey"] = "YOUR_SYSKEY";
            parameters["syncId"] = syncId.ToString();
            var companyObj = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getcustomersInc", parameters);
            List<company> companies = null;
            companies = JsonConvert.DeserializeObject<List<company>>(companyObj.RemoveXmlElements());
            //Insert the new data to the local database

            ArrayList queries = new ArrayList();
            foreach (SafetyInspection.Models.company co in companies)
            {
                if ((await App.Database.QueryCompany("SELECT * FROM company WHERE i = ?", new String[] { co.i.ToString() })).Count == 0)
                {
                    queries.Add("INSERT INTO company(i, n, u) VALUES(" + SqlNumber(co.i) + ",'" + co.n.Replace("'", "''") + "'," + SqlNumber(co.u) + ")");
                }
                else
                {
                    queries.Add("UPDATE company SET n = '" + co.n.Replace("'", "''") + "', u = " + SqlNumber(co.u) + " WHERE i = " + SqlNumber(co.i));
                }
            }
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
            await LoadIncrementalDBDownload(syncTableIndex + 1);
        }

        private async void DownloadInspectionCommand (Object sender, EventArgs e)
        {
            // Starts the existing-inspections download in full mode. Either running download
            // blocks it with a notice. LoadJobs drops all job tables, so if any job is flagged u =
            // 'Y' the user is sent to the Sync tab with the clear option shown. Otherwise the
            // flags are raised and LoadJobs runs. Mode "B" gets the upgrade offer; other modes do
            // nothing.
            IsBusy = true;
            
            if (_Variables.AppMode == "F")
            {
                if (_DownloadDefaultStarted == 1)
                {
                    //alert the user that it has already started downloading the database
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.DownloadDefaultDBMsg, AppResources.BtnOkay);
                    
                }
                else if (_DownloadInspectionsStarted == 1)
                {
                    //alert the user that it has already started downloading the inspections
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.DownloadExistingDBMsg, AppResources.BtnOkay);
                    
                }
                else
                {
                    //check if there's inspection to sync
                    if ((await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE u = 'Y'", new String[0])).Count > 0)
                    {
                        //show warning
                        await _DialogService.DisplayAlert(AppResources.WarningAlertTitle, AppResources.LoadJobWarningMsg, AppResources.BtnOkay);
                        AccountBtn.BackgroundColor = Color.FromHex("#fff");
                        LoginStackLayout.IsVisible = false;
                        DownloadBtn.BackgroundColor = Color.FromHex("#fff");
                        DownloadLayout.IsVisible = false;
                        SyncBtn.BackgroundColor = Color.FromHex("#C9C9C9");
                        SyncLayout.IsVisible = true;
                        ClearInspectionsStack.IsVisible = true;
                        ClearInspectionsIsVisible = true;
                    }
                    else
                    {
                        //show warning
                        await _DialogService.DisplayAlert(AppResources.WarningAlertTitle, AppResources.ExistingInspDownloadWarningMsg, AppResources.BtnOkay);
                        _DownloadInspectionsStarted = 1;
                        _Variables.Downloading = _DownloadInspectionsStarted;
                        try
                        {
                            await this.LoadJobs();
                        }
                        catch
                        {
                            // A network error or a reply that does not parse ends the download
                            // here; the flag is cleared so that a later tap can start it again.
                            _DownloadInspectionsStarted = 0;
                            _Variables.Downloading = _DownloadInspectionsStarted;
                            await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobsErrorMsg, AppResources.BtnOkay);
                        }
                    }
                }
            }
            else if (_Variables.AppMode == "B")
            {
                //show warning
                if (await this.DisplayAlert(AppResources.UpgradeFullVersionTitle, AppResources.UpgradeFullVersionMsg, AppResources.BtnUpgrade, AppResources.BtnCancel))
                {
                    //navigate to upgrade page
                    var inAPPUpgradePage = new InAppUpgradePage();
                    await Navigation.PushModalAsync(inAPPUpgradePage);
                }

            }

            IsBusy = false;
        }

        private async void ClearInspectionCommand (Object sender, EventArgs e)
        {
            // After confirmation, every flagged job gets u = 'N'. The local rows stay, but they
            // drop out of the sync list and no longer block the existing-inspections download.
            if (await this.DisplayAlert(AppResources.WarningAlertTitle, AppResources.ClearInspectionWarningMsg, AppResources.BtnClear, AppResources.BtnCancel))
            {
                ArrayList queries = new ArrayList();
                queries.Add("UPDATE jobs SET u = 'N' WHERE u = 'Y'");

                if (queries.Count > 0)
                {
                    await App.Database.ExecuteTrans(queries);
                    queries = new ArrayList();
                }

                ClearInspectionsStack.IsVisible = false;
                ClearInspectionsIsVisible = false;
                await _DialogService.DisplayAlert("", AppResources.ClearInspectionSuccessMsg, AppResources.BtnOkay);
                await LoadJobsToSync();
            }
        }

        private async System.Threading.Tasks.Task LoadJobs()
        {
            // Replaces all local jobs with the user's jobs from the server. The reply is parsed
            // before any table is dropped, so an unparsable reply leaves existing jobs in place.
            // The sync date is cleared first, so a load that fails after the drops shows no date.
            // Each job and its comment row are inserted in one ExecuteTrans call, then categories,
            // subcategories and pictures are loaded job by job.
            ExistingInspectionsDownloadStatusOneLbl = AppResources.LblLoadingJobs;
            ExistingInspectionsDownloadStatusTwoLbl = "";
            ExistingInspectionsDownloadStatusThreeLbl = "";

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["uuid"] = _Variables.UUID;
            parameters["userid"] = _Variables.Userid;
            parameters["jobtype"] = "1";
            var jobObj = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobs", parameters);
            String jobsStr = jobObj.RemoveXmlElements();
            List<wsJobs> jobsObj = JsonConvert.DeserializeObject<List<wsJobs>>(jobsStr);
            _Variables.DBSyncDate = "";
            //clear existing job table;
            await App.Database.DropJobsTablesAsync();
            await App.Database.DropJobsCommentsTablesAsync();
            await App.Database.DropJobCatTablesAsync();
            await App.Database.DropJobSubCatTablesAsync();
            await App.Database.DropJobPicsTablesAsync();
            ArrayList queries = new ArrayList();
            jobsArrayList = new ArrayList();
            int jobOrder = 0;
            foreach (wsJobs wsJob in jobsObj)
            {
                // oj holds the job's own id only for user type "f" on perpetual jobs; every other
                // job gets 0.
                int oj = 0;

                if(_Variables.UserType == "f")
                {
                    if(wsJob.pe == "Y") {
                        oj = int.Parse(wsJob.j);
                    }
                }
 
                //jobs
                string newDueDate = wsJob.d;

                // Rewrites MM/dd/yyyy text into yyyy-MM-dd by position: characters 6 to 9 are the
                // year, 0 to 1 the month, and 3 to 4 the day. A shorter string throws, and
                // DownloadInspectionCommand catches the exception.
                newDueDate = newDueDate.Substring(6, 4) + "-" + newDueDate.Substring(0, 2) + "-" + newDueDate.Substring(3, 2);
                // Downloaded jobs start with u 'N', order o from 0 in reply order, empty
                // second-signature fields and job bank id 0.
                queries.Add("INSERT INTO jobs(j, n, cn, ci, d, dv, l, t, c, s, p, g, m, r, i, u, o, pe, oj, dd, scl, sinp, siURL, sid, dueDate, sinpt, siURLt, sidt, jbjid, pgp) " +
                    "VALUES(" + SqlNumber(wsJob.j) + ",'" + wsJob.n.Replace("'","''") +"', '" + wsJob.c.Replace("'", "''") + "', " + SqlNumber(wsJob.cu) + ",'" + wsJob.desc.Replace("'", "''") + "', '" + wsJob.dv.Replace("'", "''") + "', '" + wsJob.l.Replace("'", "''") + "', '" + wsJob.t.Replace("'", "''") + "', '" + wsJob.jc.Replace("'", "''") + "', '" + wsJob.s.Replace("'", "''") + "', '" + wsJob.p.Replace("'", "''") + "', '" + wsJob.g.Replace("'", "''") + "', " + SqlNumber(wsJob.mj) + ",'" + wsJob.rt.Replace("'", "''") + "', " + SqlNumber(wsJob.m) + ", 'N'," + jobOrder.ToString() + ",'" + wsJob.pe.Replace("'", "''") + "', " + oj.ToString() + ",'" + wsJob.d.Replace("'", "''") + "', '" + wsJob.scl.Replace("'", "''") + "', '" + wsJob.sinp.Replace("'", "''") + "', '" + wsJob.siURL.Replace("'", "''") + "', '" + wsJob.sid.Replace("'", "''") + "', '"+ newDueDate.Replace("'", "''") +"', '', '', '', 0,'" + wsJob.pgp.Replace("'","''") + "')");
                jobOrder++;
                jobsArrayList.Add(wsJob.j);
                // Empty ne and nc become the text null, which SqlNumber writes unquoted as SQL
                // NULL.
                string ne = wsJob.ne != "" ? wsJob.ne : "null";
                ne = ne == "" ? "null" : ne;
                string nc = wsJob.nc != "" ? wsJob.nc : "null";
                nc = nc == "" ? "null" : nc;

                //jobcomments
                queries.Add("INSERT INTO jobcomments(j, cc, dm, pm, cm, ne, nc, mo, mt) " +
                    "VALUES(" + SqlNumber(wsJob.j) + ",'" + wsJob.cc.Replace("'", "''") + "', '" + wsJob.dm.Replace("'", "''") + "', '" + wsJob.pm.Replace("'", "''") + "', '" + wsJob.cm.Replace("'", "''") + "', " + SqlNumber(ne) + "," + SqlNumber(nc) + ",'" + wsJob.m1.Replace("'", "''") + "', '" + wsJob.m2.Replace("'", "''") + "')");
            }
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            //for each job, load categories, subcategories
            int jobCounter = 0;
            // Each job's categories and pictures are fetched one job at a time, in reply order.
            foreach (wsJobs wsJob in jobsObj)
            {
                jobCounter += 1;
                ExistingInspectionsDownloadStatusOneLbl = AppResources.LblLoadingJob + " " +  wsJob.n;
                ExistingInspectionsDownloadStatusTwoLbl = AppResources.LblLoadingJobCategories;
                ExistingInspectionsDownloadStatusThreeLbl = "";
                await LoadJobCatsAndSubCats(wsJob.j);
                ExistingInspectionsDownloadStatusTwoLbl = AppResources.LblLoadingJobPictures;
                ExistingInspectionsDownloadStatusThreeLbl = "";
                await LoadJobPictures(wsJob.j);
            }
            // The started flag is cleared here on success; if an exception occurs earlier,
            // DownloadInspectionCommand clears it.
            _DownloadInspectionsStarted = 0;
            _Variables.Downloading = _DownloadInspectionsStarted;
            ExistingInspectionsDownloadStatusOneLbl = AppResources.LblDownloadComplete + "!";
            ExistingInspectionsDownloadStatusTwoLbl = "";
            ExistingInspectionsDownloadStatusThreeLbl = "";
            _Variables.DBSyncDate = DateTime.Now.ToString("MM/dd/yyyy");
        }

        private async System.Threading.Tasks.Task LoadJobCatsAndSubCats (String jobId)
        {
            // Downloads one job's categories with their subcategories and inserts them, with mj
            // set to the job id, in one ExecuteTrans call.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["uuid"] = _Variables.UUID;
            parameters["userid"] = _Variables.Userid;
            parameters["jobid"] = jobId;
           
            var jobCatAndSubCatObj = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobcategoryAndSubCategories", parameters);

            List<jobcatDownload> jobCatAndSubCatObjs = null;
            jobCatAndSubCatObjs = JsonConvert.DeserializeObject<List<jobcatDownload>>(jobCatAndSubCatObj.RemoveXmlElements());

            ArrayList queries = new ArrayList();

            int categoryCounter = 1;
            foreach (jobcatDownload wJobCat in jobCatAndSubCatObjs)
            {

                //jobcat
                queries.Add("INSERT INTO jobcat(mj, c, n, r, j, jc, m, i, t) " +
                    "VALUES(" + SqlNumber(jobId) + "," + SqlNumber(wJobCat.c) + ",'" + wJobCat.n.Replace("'","''") + "', ''," + SqlNumber(wJobCat.j) + "," + SqlNumber(wJobCat.jc) + ",'" + wJobCat.m.Replace("'", "''") + "', '" + wJobCat.i.Replace("'", "''") + "', " + SqlNumber(wJobCat.t) + ")");

                // Category progress counts from 1, so the first of four categories shows 25% and
                // the last shows 100%. The value is not rounded.
                ExistingInspectionsDownloadStatusTwoLbl = AppResources.LblCategory + " : " + wJobCat.n + " " + ((double) categoryCounter / jobCatAndSubCatObjs.Count * 100).ToString() + "%";

                //subcategory
                int subCategoryCounter = 0;
                foreach (wsJobsubcat wJobSubCat in wJobCat.subCats)
                {
                    // Subcategory progress counts from 0, so four subcategories show 0, 25, 50 and
                    // 75 percent.
                    ExistingInspectionsDownloadStatusThreeLbl = AppResources.LblSubCategory + ": " + wJobSubCat.n + " " + ((double)subCategoryCounter/wJobCat.subCats.Count * 100).ToString() + "%";
                    // Empty j and c become -1; non-empty ones must be integer text.
                    int ipid = -1;

                    if (wJobSubCat.j != "")
                    {
                        ipid = int.Parse(wJobSubCat.j);
                    }

                    int cid = -1;
                    if (wJobSubCat.c != "")
                    {
                        cid = int.Parse(wJobSubCat.c);
                    }
                    string yb = "";
                    string nb = "";

                    // A result of "P" sets yb on and nb off, "F" does the reverse, and any other
                    // value leaves both empty.
                    if (wJobSubCat.i == "P")
                    {
                        yb = "on";
                        nb = "off";
                    }

                    if (wJobSubCat.i == "F")
                    {
                        yb = "off";
                        nb = "on";
                    }

                    int monitoringCheck = 0;
                    if (wJobSubCat.ip != "")
                    {
                        monitoringCheck = int.Parse(wJobSubCat.ip);
                    }

                    // i is written to both i and pi, and p and f go to both the current columns
                    // and op/of, so the stored originals start equal to the downloaded values.
                    queries.Add("INSERT INTO jobsubcat(mj,s,c,n,i,pi,j,jc,yb,nb,p,f,op,of,m,t,ic,iv,ip,scl,udfOne,udfTwo,u,ii,im) " +
                        "VALUES(" + SqlNumber(jobId) + "," + SqlNumber(wJobSubCat.s) + "," + cid.ToString() + ",'" + wJobSubCat.n.Replace("'", "''") + "','" + wJobSubCat.i.Replace("'", "''") + "','" + wJobSubCat.i.Replace("'", "''") + "'," + ipid.ToString() + "," + SqlNumber(wJobCat.c) + ",'" + yb + "','" + nb + "'," + SqlNumber(wJobSubCat.p) + "," + SqlNumber(wJobSubCat.f) + "," + SqlNumber(wJobSubCat.p) + "," + SqlNumber(wJobSubCat.f) + "," + SqlNumber(wJobSubCat.m) + "," + SqlNumber(wJobSubCat.t) + ",'" + wJobSubCat.ic.Replace("'", "''") + "','" + Convert.ToString(wJobSubCat.iv).Replace("'", "''") + "'," + monitoringCheck.ToString() + ",'" + Convert.ToString(wJobSubCat.scl).Replace("'", "''") + "','" + Convert.ToString(wJobSubCat.udfOne).Replace("'", "''") + "','" + Convert.ToString(wJobSubCat.udfTwo).Replace("'", "''") + "','N'," + SqlNumber(wJobSubCat.ii) + "," + SqlNumber(wJobSubCat.im) + ")");
                    subCategoryCounter += 1;
                }

                categoryCounter++;
            }
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
        }

        private async System.Threading.Tasks.Task LoadJobPictures(String jobId)
        {

            /* Load jobpic */
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Downloads one job's picture records. p becomes a server URL by prefixing the server
            // domain. n, the local path read by LoadJobPicsToSync, is left empty and f is 'N', so
            // these rows are not uploaded again.
            parameters["uuid"] = _Variables.UUID;
            parameters["userid"] = _Variables.Userid;
            parameters["jobid"] = jobId;
            var jobPicObj = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getpictures", parameters);
           
            List<jobpics> jobPicObjs = JsonConvert.DeserializeObject<List<jobpics>>(jobPicObj.RemoveXmlElements());

            ArrayList queries = new ArrayList();
            foreach (jobpics wJPic in jobPicObjs)
            {
                var cleanPictureSource = _Variables.GetServerDomain() + wJPic.p;
                var d = "";
                d = wJPic.d;
                queries.Add("INSERT INTO jobpics(r,j,u,d,p,n,f,s,ii,del) " +
                    "VALUES(" + SqlNumber(wJPic.r) + "," + SqlNumber(jobId) + "," + SqlNumber(wJPic.u) + ",'" + d.Replace("'", "''") + "', '" + cleanPictureSource.Replace("'", "''") + "', '','N'," + SqlNumber(wJPic.s) + "," + SqlNumber(wJPic.ii) + "," + 0.ToString() + ")");
            }
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
        }

        private static string SqlNumber(object value)
        {
            // Writes a value into SQL as a number where it can. Null gives null. Text that parses
            // as a decimal in invariant culture, with an optional sign and decimal point, stays
            // unquoted, and so does the word null in any case. Anything else is quoted with single
            // quotes doubled. Examples: "42" gives 42 and "-3.5" gives -3.5, while "1,000" and an
            // empty string become '1,000' and ''.
            string text = value == null ? "null" : value.ToString();
            if (decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _)
                || string.Equals(text, "null", StringComparison.OrdinalIgnoreCase))
            {
                return text;
            }
            return "'" + text.Replace("'", "''") + "'";
        }

        private void SetElementSize()
        {
            // For languages other than English, widens the three main buttons to 530 on tablets
            // and 320 on phones, and makes two of them 60 tall on Android phones. On Android, the
            // default download button's text is upper-cased.
            if (!_Variables.IsEnglish())
            {
                if (_Variables.IsTablet())
                {
                    BtnDownloadDefaultDatabases.WidthRequest = 530;
                    BtnDownloadExistingInspections.WidthRequest = 530;
                    BtnSyncInspection.WidthRequest = 530;
                }
                else
                {
                    BtnDownloadDefaultDatabases.WidthRequest = 320;
                    BtnDownloadExistingInspections.WidthRequest = 320;
                    BtnSyncInspection.WidthRequest = 320;
                }
                
                if (_Variables.IsAndroid() && !_Variables.IsTablet()){
                    BtnDownloadDefaultDatabases.HeightRequest = 60;
                    BtnDownloadExistingInspections.HeightRequest = 60;
                }
            }
            if (_Variables.IsAndroid()){
                BtnDownloadDefaultDatabases.Text = AppResources.BtnDownloadDefaultDatabases.ToUpper();
            }
        }
    }

    /// <summary>
    /// JSON shape of one master account in the GetMasterUserAccounts reply. The short keys a, n and
    /// act map onto these properties, and active "Y" marks the account that LoadMasterAccounts
    /// treats as current.
    /// </summary>
    public class MasterAccount
    {
        [JsonProperty("a")]
        public string accountId { get; set; }

        [JsonProperty("n")]
        public string name { get; set; }

        [JsonProperty("act")]
        public string active { get; set; }
    }
}
