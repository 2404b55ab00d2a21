using Newtonsoft.Json.Linq;
using SafetyInspection.Helpers;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using Splat;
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

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        readonly IVariables _Variables;
        readonly IRestService _RestService;
        readonly IDialogService _DialogService;
        readonly IRoutingService _Routing;
        readonly Sri.Xamarin.Logging.ISentryLogger _CrashReporting;
        /// <summary>
        /// This flag is static, so its value is shared by every LoginPage instance instead of
        /// belonging to one page.
        /// </summary>
        public static bool ShowSync { get; set; }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so bindings are not
        /// refreshed by redundant sets. The onChanged callback runs after the field is stored and
        /// before the notification, so it sees the new value but listeners have not been told yet.
        /// Returns true only when a change was made.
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
        /// A bindable property, unlike the plain properties here that notify through SetProperty,
        /// so it can be styled or bound from XAML. When nothing sets it, it falls back to the
        /// enum's default value.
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

        public ObservableCollection<Sri.Xamarin.Models.DropDownListItem> MasterAccounts { get; }

        SafetyInspection.Helpers.TranslateExtension _translate;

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

        public ObservableCollection<Sri.Xamarin.Models.RadioButtonListItem> DownloadType { get; }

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
        /// These are kept as int counters rather than bools, and 0 means the operation has not
        /// started.
        /// </summary>
        int _DownloadDefaultStarted = 0;
        int _DownloadInspectionsStarted = 0;


        ArrayList checklistArrayList = new ArrayList();
        ArrayList incrementalDBDownload = new ArrayList();
        ArrayList jobsArrayList = new ArrayList();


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
        List<SafetyInspection.Models.wsCat> catsObj;
        public ObservableCollection<Sri.Xamarin.Models.DropDownListItem> JobsToSync { get; }
        public ObservableCollection<Sri.Xamarin.Models.DropDownListItem> Languages { get; }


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
        string _SyncLog = "";
        string JobToSync = "";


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
        /// 0 means no sync is in progress.
        /// </summary>
        int _Syncing = 0;

        /// <summary>
        /// The four collections are created before InitializeComponent so that XAML bindings to
        /// them find non-null instances while the page is built. Services are resolved from the
        /// Splat locator after that, so no binding or handler may use them during
        /// InitializeComponent.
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
            // Sizing is applied once the XAML elements exist, because it works on controls created
            // by InitializeComponent.
            SetElementSize();

            AppVersionLbl.Text = Variables.AppVersion + " " + Variables.BuildVersion;
            // The checkbox style depends on the edition. IsValvoToEHS selects Location180, and
            // every other edition uses Default.
            CheckboxColor = _Variables.IsValvoToEHS
                ? Sri.Xamarin.Models.Enums.CheckboxColor.Location180
                : Sri.Xamarin.Models.Enums.CheckboxColor.Default;

            // The language picker starts hidden, and its visibility is left for other code to
            // change.
            LanguageStack.IsVisible = false;

            LogoutLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The session is cleared before the form is reset, so the fields and labels
                    // below describe a logged-out state. The reset and create-account labels are
                    // mutually exclusive: when SelectedApp is 2, only reset is shown; for any
                    // other value, only create-account is shown.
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
                    ResetPasswordLabel.IsVisible = _Variables.SelectedApp == 2;
                    LoginAssistanceLabel.IsVisible = true;
                    CreateAccountLabel.IsVisible = !(_Variables.SelectedApp == 2);

                    // The confirmation alert is not awaited, so the language and navigation steps
                    // below run while it is still on screen.
                    _DialogService.DisplayAlert(SafetyReports.Resources.AppResources.NotificationAlertTitle, SafetyReports.Resources.AppResources.LogoutSuccessMsg, SafetyReports.Resources.AppResources.BtnOkay);

                    // Single throws if Languages holds no item whose Value matches the current
                    // culture's two-letter code, or holds more than one. For example, with the
                    // culture set to French, exactly one entry with Value "fr" must exist, or the
                    // logout tap fails at this line.
                    if (_Variables.SelectedApp == 0)
                    {
                        SelectedLanguage = Languages.Single(p => p.Value == LocalizationResourceManager.Current.CurrentCulture.
                        TwoLetterISOLanguageName);
                    }

                    // The account-creation-flow check blocks on .Result inside the tap handler, so
                    // the UI thread waits for the REST call before the page is pushed. When it
                    // returns true, Auth is reset to 0 and the user is sent to the LandingPage
                    // instead of staying on this login form.
                    if (_Variables.SelectedApp == 0
                        && _RestService.IsNewInspectionsAccountCreationFlow().Result)
                    {
                        _Variables.Auth = 0;
                        Application.Current.MainPage.Navigation.PushAsync(new LandingPage());
                    }
                })
            });


            RevealPasswordImg.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    RevealPassword();
                })
            });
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

            // Tapping the inspections label sends the sync log to the server.
            InspectionsLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    SendSynclogHttp();
                })
            });
            // The translate helper is created last, after all the tap handlers are wired, so that
            // none of them can run before it exists.
            _translate = new SafetyInspection.Helpers.TranslateExtension();
        }
        /// <summary>
        /// Marks the sync tab as active: it gets the grey background, its layout is the only one
        /// shown, and the account and download tabs are hidden and reset to white. To switch tabs
        /// in the same way, keep these colour and visibility pairs in step.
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
    }
}
