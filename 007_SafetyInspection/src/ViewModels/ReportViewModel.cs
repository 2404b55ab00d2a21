/*
 * Drives the report page: it loads the current job's safety score, saved report defaults, report
 * types and e-mail recipients, lets the user choose format, options and recipients, and posts the
 * report for preview or sending. OnPageAppearing is the entry point; it checks login, download and
 * job state, fills the header, and reloads every option list when the current job differs from
 * PreviousJobId. Preview and Submit both go through CheckAppModeSetting, which asks the server
 * whether the action is allowed before CreateReport builds a SubmitReport from the bound
 * properties and passes it to TryToEmailReport. Shared session state (user, job id, app mode,
 * network) comes from the IVariables service. The TryToGet and TryToEmail helpers show an alert
 * and return null on failure, so callers can simply stop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyReports.Resources;
using SafetyReports.Services;
using SafetyInspection.ViewModels;
using SafetyInspection.Views;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Splat;

namespace SafetyInspection.ViewModels
{
    public class ReportViewModel : BaseViewModel, IHasScrollViewModel
    {
        /// <summary>
        /// Supplies the scroll view used by ScrollToTop. Nothing in this class assigns it, so it
        /// has to be set from outside before a job reload calls ScrollToTop.
        /// </summary>
        public IHasScrollView View { get; set; }

        #region Page Initialize

        /// <summary>
        /// Service fields filled in the constructor. The rest service and routing fall back to the
        /// Splat locator when passed as null; the other three always come from the locator.
        /// </summary>
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        private readonly INavigation _Navigation;
        /// <summary>
        /// Jumps the page back to its top without animation. It is called on a job change so the
        /// freshly reset form starts at the top. The returned task is not awaited.
        /// </summary>
        private void ScrollToTop()
        {
            View.SView.ScrollToAsync(0, 0, false);
        }
        /// <summary>
        /// Picked once in the constructor from IsValvoToEHS: Error when true, Primary otherwise.
        /// SearchMyContacts applies the same rule to each contact row.
        /// </summary>
        public CheckboxColor CheckboxColor { get; set; }
        /// <summary>
        /// Id of the job whose options were last loaded. OnPageAppearing compares the parsed
        /// CurrentJobId against it and resets the form only when they differ, so coming back to
        /// this page for the same job keeps the user's edits. It starts at 0.
        /// </summary>
        private int _PreviousJobId;
        public int PreviousJobId
        {
            get => _PreviousJobId;
            set
            {
                SetProperty(ref _PreviousJobId, value);
            }
        }
        
        /// <summary>
        /// The main form and the in-app preview are shown alternately. CreateReport flips them for
        /// a non-Android preview, and ClosePreview or OnPageAppearing flips them back.
        /// </summary>
        private bool _MainIsVisible = true;
        public bool MainIsVisible
        {
            get => _MainIsVisible;
            set
            {
                SetProperty(ref _MainIsVisible, value);
            }
        }
        private bool _PreviewIsVisible = false;
        public bool PreviewIsVisible
        {
            get => _PreviewIsVisible;
            set
            {
                SetProperty(ref _PreviewIsVisible, value);
            }
        }

        /// <summary>
        /// Set on each job reload, to 19 on tablets and 12 otherwise; 10 is only the value before
        /// the first reload.
        /// </summary>
        private int _fontSizeToUse = 10;
        public int FontSizeToUse
        {
            get => _fontSizeToUse;
            set
            {
                SetProperty(ref _fontSizeToUse, value);
            }
        }
        /// <summary>
        /// The header texts (company, inspection, date, location) are rebuilt on every online
        /// appearance from IVariables, each prefixed with its localized label.
        /// </summary>
        private string _Company;

        public string Company
        {
            get => _Company;
            set
            {
                SetProperty(ref _Company, value);
            }
        }

        private string _Inspection;

        public string Inspection
        {
            get => _Inspection;
            set
            {
                SetProperty(ref _Inspection, value);
            }
        }
        private string _InspectionDate;

        public string InspectionDate
        {
            get => _InspectionDate;
            set
            {
                SetProperty(ref _InspectionDate, value);
            }
        }
        private string _Location;

        public string Location
        {
            get => _Location;
            set
            {
                SetProperty(ref _Location, value);
            }
        }
        /// <summary>
        /// Holds the display text. LoadJobSummary briefly stores the bare rounded number here
        /// before adding the label and percent sign.
        /// </summary>
        private string _SafetyScore;

        public string SafetyScore
        {
            get => _SafetyScore;
            set
            {
                SetProperty(ref _SafetyScore, value);
            }
        }
        /// <summary>
        /// True only when UserType is "f". It is recomputed on each job reload.
        /// </summary>
        private bool _FullUserEnabled;

        public bool FullUserEnabled
        {
            get => _FullUserEnabled;
            set
            {
                SetProperty(ref _FullUserEnabled, value);
            }
        }

        public Command ShowHideReportSettingsCommand { get; }

        /// <summary>
        /// Collapsed on each job reload. ShowHideReportSettings toggles it, except in app mode "B".
        /// </summary>
        private bool _ReportSettingsIsVisible;

        public bool ReportSettingsIsVisible
        {
            get => _ReportSettingsIsVisible;
            set
            {
                SetProperty(ref _ReportSettingsIsVisible, value);
            }
        }
        /// <summary>
        /// Its Value has the form "i~d" built in LoadReportTypes. CreateReport splits it on '~' and
        /// sends the first part as ti and the second as ts. A null value blocks report creation.
        /// </summary>
        private DropDownListItem _SelectedReportType;

        public DropDownListItem SelectedReportType
        {
            get => _SelectedReportType;
            set
            {
                SetProperty(ref _SelectedReportType, value);
            }
        }

        public ObservableCollection<DropDownListItem> ReportTypeList { get; }
        /// <summary>
        /// Points to one of the two Formats entries. Its Value, "1" for Word or "0" for PDF, is
        /// sent as the report's w field.
        /// </summary>
        private RadioButtonListItem _SelectedFormat;

        public RadioButtonListItem SelectedFormat
        {
            get => _SelectedFormat;
            set
            {
                SetProperty(ref _SelectedFormat, value);
            }
        }

        public ObservableCollection<RadioButtonListItem> Formats { get; }
        private bool _IncludeCoverLetterCb;

        public bool IncludeCoverLetterCb
        {
            get => _IncludeCoverLetterCb;
            set
            {
                SetProperty(ref _IncludeCoverLetterCb, value);
            }
        }
        /// <summary>
        /// Starts from the user's saved default, then is forced to false when PhotoGalleryEnabled
        /// is off.
        /// </summary>
        private bool _IncludePituresCb;

        public bool IncludePituresCb
        {
            get => _IncludePituresCb;
            set
            {
                SetProperty(ref _IncludePituresCb, value);
            }
        }
        /// <summary>
        /// Mirrors PhotoGalleryEnabled after each defaults load, so the pictures checkbox can't be
        /// ticked when the gallery is disabled.
        /// </summary>
        private bool _IncludePituresCbEnable;

        public bool IncludePituresCbEnable
        {
            get => _IncludePituresCbEnable;
            set
            {
                SetProperty(ref _IncludePituresCbEnable, value);
            }
        }
        private bool _IncludeRecsCb;

        public bool IncludeRecsCb
        {
            get => _IncludeRecsCb;
            set
            {
                SetProperty(ref _IncludeRecsCb, value);
            }
        }
        private bool _IncludeSfetyScoreCb;

        public bool IncludeSfetyScoreCb
        {
            get => _IncludeSfetyScoreCb;
            set
            {
                SetProperty(ref _IncludeSfetyScoreCb, value);
            }
        }
        /// <summary>
        /// Reset to true on each job reload. When true, CreateReport sends EmailInspectorLbl as the
        /// report's e field; otherwise it sends an empty string.
        /// </summary>
        private bool _EmailInspectorCb = true;

        public bool EmailInspectorCb
        {
            get => _EmailInspectorCb;
            set
            {
                SetProperty(ref _EmailInspectorCb, value);
            }
        }
        /// <summary>
        /// LoadEmails fills this with the HTML-decoded address from the last row returned by the
        /// server.
        /// </summary>
        private string _EmailInspectorLbl = "";

        public string EmailInspectorLbl
        {
            get => _EmailInspectorLbl;
            set
            {
                SetProperty(ref _EmailInspectorLbl, value);
            }
        }
        /// <summary>
        /// Also controls ic: "1" together with the company contact address, or "0" together with an
        /// empty one.
        /// </summary>
        private bool _EmailCompanyContactCb;

        public bool EmailCompanyContactCb
        {
            get => _EmailCompanyContactCb;
            set
            {
                SetProperty(ref _EmailCompanyContactCb, value);
            }
        }

        private string _EmailCompanyContactLbl = "";
        public string EmailCompanyContactLbl
        {
            get => _EmailCompanyContactLbl;
            set
            {
                SetProperty(ref _EmailCompanyContactLbl, value);
            }
        }
        public Command ShowHideCCsCommand { get; }
        /// <summary>
        /// LoadEmails opens this list when it holds 10 entries or fewer, and collapses it above
        /// that.
        /// </summary>
        private bool _CCsIsVisible = false;

        public bool CCsIsVisible
        {
            get => _CCsIsVisible;
            set
            {
                SetProperty(ref _CCsIsVisible, value);
            }
        }

        /// <summary>
        /// Counter text shown beside the CC list. It is rebuilt from the IsChecked flags whenever
        /// SelectedCCList changes and again at the end of LoadEmails.
        /// </summary>
        private string _CCsSelected = "0 Of 0 " + AppResources.LblSelected;

        public string CCsSelected
        {
            get => _CCsSelected;
            set
            {
                SetProperty(ref _CCsSelected, value);
            }
        }
       
        /// <summary>
        /// Saved CC addresses for the job. Each Value is "id~address"; CreateReport splits it to
        /// add the address to the recipients and the id to the list saved by TryToSaveEmailCCs.
        /// </summary>
        public ObservableCollection<CheckboxListItem> CCList { get; }
        /// <summary>
        /// Watched only for changes. The handler counts the IsChecked flags on CCList and does not
        /// read this collection's contents.
        /// </summary>
        public ObservableCollection<object> SelectedCCList { get; }
        public Command ShowHideContactsCommand { get; }
        /// <summary>
        /// Also set to false when the device contacts can't be read.
        /// </summary>
        private bool _ContactsIsVisible = false;

        public bool ContactsIsVisible
        {
            get => _ContactsIsVisible;
            set
            {
                SetProperty(ref _ContactsIsVisible, value);
            }
        }

        private string _ContactsSelected = "0 Of 0 " + AppResources.LblSelected;

        public string ContactsSelected
        {
            get => _ContactsSelected;
            set
            {
                SetProperty(ref _ContactsSelected, value);
            }
        }
        /// <summary>
        /// Every change reruns SearchMyContacts through the OnPropertyChanged override, so the
        /// visible contacts are filtered as the user types.
        /// </summary>
        private string _SearchMyContactsText = "";

        public string SearchMyContactsText
        {
            get => _SearchMyContactsText;
            set
            {
                SetProperty(ref _SearchMyContactsText, value);
            }
        }

        public Command SearchMyContactsCommand { get; }
        /// <summary>
        /// The full, sorted set of device contact e-mails, loaded lazily by SearchMyContacts.
        /// ContactList holds a filtered subset of these same item objects, so ticking a row in the
        /// filtered view also ticks it here. It is cleared on a job change so the contacts are read
        /// again.
        /// </summary>
        public List<CheckboxListItem> AllContactCheckboxes { get; set; }
        public ObservableCollection<CheckboxListItem> ContactList { get; }
        public ObservableCollection<object> SelectedContactList { get; }
        /// <summary>
        /// Free-text extra recipients. A non-blank value must pass IsEmailAddress in
        /// GetClientSideValidationErrors, and each non-empty one is appended to the report's
        /// recipient string followed by '~'.
        /// </summary>
        private string _EmailOthersOne = "";

        public string EmailOthersOne
        {
            get => _EmailOthersOne;
            set
            {
                SetProperty(ref _EmailOthersOne, value);
            }
        }
        private string _EmailOthersTwo = "";

        public string EmailOthersTwo
        {
            get => _EmailOthersTwo;
            set
            {
                SetProperty(ref _EmailOthersTwo, value);
            }
        }
        private string _EmailOthersThree = "";

        public string EmailOthersThree
        {
            get => _EmailOthersThree;
            set
            {
                SetProperty(ref _EmailOthersThree, value);
            }
        }
        /// <summary>
        /// Sent as hp, "1" or "0". Reset to false on each job reload.
        /// </summary>
        private bool _HighPriorityCb;

        public bool HighPriorityCb
        {
            get => _HighPriorityCb;
            set
            {
                SetProperty(ref _HighPriorityCb, value);
            }
        }
        /// <summary>
        /// Sent as ec. A preview appends "~preview" to it.
        /// </summary>
        private string _EmailComments = "";

        public string EmailComments
        {
            get => _EmailComments;
            set
            {
                SetProperty(ref _EmailComments, value);
            }
        }

        /// <summary>
        /// Rebuilt on every job change so it uses the current account id.
        /// </summary>
        private ISafetyDocItemProvider _SafetyDocsProvider;

        public ISafetyDocItemProvider SafetyDocsProvider { get => _SafetyDocsProvider; set => SetProperty(ref _SafetyDocsProvider, value); }

        /// <summary>
        /// Holds up to three uploaded documents. For a real submission, CreateSafetyDocsUrlsList
        /// joins their FullName values. They are cleared after a successful send and on a job
        /// change.
        /// </summary>
        private SafetyDocItem _SafetyDoc1 = null;

        public SafetyDocItem SafetyDoc1
        {
            get => _SafetyDoc1;
            set
            {
                SetProperty(ref _SafetyDoc1, value);
            }
        }
        private SafetyDocItem _SafetyDoc2 = null;

        public SafetyDocItem SafetyDoc2
        {
            get => _SafetyDoc2;
            set
            {
                SetProperty(ref _SafetyDoc2, value);
            }
        }

        private SafetyDocItem _SafetyDoc3 = null;

        public SafetyDocItem SafetyDoc3
        {
            get => _SafetyDoc3;
            set
            {
                SetProperty(ref _SafetyDoc3, value);
            }
        }

        /// <summary>
        /// Set to the text after the first '~' of an "OK~" preview reply, for the in-app preview on
        /// non-Android platforms.
        /// </summary>
        private string _PreviewUrl = "";

        public string PreviewUrl
        {
            get => _PreviewUrl;
            set
            {
                SetProperty(ref _PreviewUrl, value);
            }
        }
        
        /// <summary>
        /// Preview and Submit share one path: both call CheckAppModeSetting with the name of the
        /// monthly limit to check, and only a "Valid" reply goes on to CreateReport.
        /// </summary>
        public Command CloseCommand { get; }
        public Command PreviewCommand { get; }
        public Command SubmitCommand { get; }
        /// <summary>
        /// Shown in app mode "B" when the first part of the stats reply is non-empty. PreviewsUsed
        /// holds that part exactly as received.
        /// </summary>
        private bool _PreviewsIsVisible = false;

        public bool PreviewsIsVisible
        {
            get => _PreviewsIsVisible;
            set
            {
                SetProperty(ref _PreviewsIsVisible, value);
            }
        }
        private string _PreviewsUsed = "";

        public string PreviewsUsed
        {
            get => _PreviewsUsed;
            set
            {
                SetProperty(ref _PreviewsUsed, value);
            }
        }
        /// <summary>
        /// Shown in app mode "B" when the second part of the stats reply is non-empty.
        /// SubmissionsUsed holds that part as received.
        /// </summary>
        private bool _SubmissionsIsVisible = false;

        public bool SubmissionsIsVisible
        {
            get => _SubmissionsIsVisible;
            set
            {
                SetProperty(ref _SubmissionsIsVisible, value);
            }
        }
        private string _SubmissionsUsed = "";
        public string SubmissionsUsed
        {
            get => _SubmissionsUsed;
            set
            {
                SetProperty(ref _SubmissionsUsed, value);
            }
        }
        /// <summary>
        /// False when AccountID is 0 or IsFree is set, true otherwise. It is decided on each job
        /// reload.
        /// </summary>
        private bool _ShowSafetyDocs = false;

        public bool ShowSafetyDocs
        {
            get => _ShowSafetyDocs;
            set
            {
                SetProperty(ref _ShowSafetyDocs, value);
            }
        }
        
        #endregion Page Initialize

        #region Page Default Load Variables

        //Got from job Activation
        private string defaultTid = "";
        //Got from user default report settings for job
        private string defaultDocType = "";
        /// <summary>
        /// These hold the values from the last getJobReportDefaultsForUser row. LoadReportDefaults
        /// compares them with the literals "WORD"/"PDF", "True" and "Y". defaultTid is matched
        /// against each report type's t in LoadReportTypes, so LoadReportDefaults must run before
        /// LoadReportTypes.
        /// </summary>
        private string defaultCl = "";
        private string defaultP = "";
        private string defaultR = "";
        private string defaultIs = "";
        #endregion
        /// <summary>
        /// Fills the dependencies from the arguments or from Splat, then creates every collection
        /// and command before attaching the handlers. The collections are get-only and never
        /// replaced, so the CollectionChanged subscriptions made here last for the model's
        /// lifetime.
        /// </summary>
        public ReportViewModel(IRestService service, IRoutingService routing
            , ISafetyDocItemProvider safetyDocsProvider
            )
            : base(routing)
        {
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            _Navigation = Locator.Current.GetService<INavigation>();
            // The parameterless constructor passes null here, so a provider is built for the
            // current account id.
            SafetyDocsProvider = safetyDocsProvider ?? CreateSafetyDocsProvider();
            ShowHideReportSettingsCommand = new Command(async () => await ShowHideReportSettings());
            ReportTypeList = new ObservableCollection<DropDownListItem>();
            Formats = new ObservableCollection<RadioButtonListItem>();
            ShowHideCCsCommand = new Command(async () => await ShowHideCCs());
            CCList = new ObservableCollection<CheckboxListItem>();
            SelectedCCList = new ObservableCollection<object>();
            SelectedCCList.CollectionChanged += SelectedCCList_CollectionChanged;
            ShowHideContactsCommand = new Command(async () => await ShowHideContacts());
            SearchMyContactsCommand = new Command(async () => await SearchMyContacts());
            ContactList = new ObservableCollection<CheckboxListItem>();
            SelectedContactList = new ObservableCollection<object>();
            SelectedContactList.CollectionChanged += SelectedContactList_CollectionChanged;
            CloseCommand = new Command(async () => await ClosePreview());
            // The string names the server-side monthly limit to check. CheckAppModeSetting also
            // uses it to choose between preview and submit.
            PreviewCommand = new Command(async () => await CheckAppModeSetting("PreviewsPerMonth"));
            SubmitCommand = new Command(async () => await CheckAppModeSetting("SubmissionsPerMonth"));
            CheckboxColor = _Variables.IsValvoToEHS ? CheckboxColor.Error : CheckboxColor.Primary;
        }
        /// <summary>
        /// Recounts the checked CC items over the whole CCList and writes the count, LblOf, the
        /// total and LblSelected, joined by spaces. For example, 2 checked out of 5 gives "2",
        /// LblOf, "5", LblSelected.
        /// </summary>
        private void SelectedCCList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int selectedCount = 0;
            foreach (CheckboxListItem c in CCList)
            {
                if (c.IsChecked)
                {
                    selectedCount++;
                }
            }
            CCsSelected = selectedCount.ToString() + " " + AppResources.LblOf + " " + CCList.Count.ToString() + " " + AppResources.LblSelected;
        }
        /// <summary>
        /// Builds the same counter for contacts. It counts over AllContactCheckboxes rather than
        /// the filtered ContactList, so checked contacts hidden by the search still count.
        /// AllContactCheckboxes must already exist when the selection changes.
        /// </summary>
        private void SelectedContactList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int selectedCount = 0;
            foreach (CheckboxListItem c in AllContactCheckboxes)
            {
                if (c.IsChecked)
                {
                    selectedCount++;
                }
            }
            ContactsSelected = selectedCount.ToString() + " " + AppResources.LblOf + " " + AllContactCheckboxes.Count.ToString() + " " + AppResources.LblSelected;
        }
        /// <summary>
        /// Used when the model is created without arguments. Every dependency then comes from the
        /// Splat locator.
        /// </summary>
        public ReportViewModel()
            : this(null, null, null)
        {
        }
        /// <summary>
        /// Runs each time the page shows, with the guards checked in order. Without a login (Auth
        /// 0) it stops silently. During a download it sends the user to tab 5. On the Submit tab it
        /// rejects an offline job or a missing job id with an alert. For an online job with
        /// network, it then refreshes the header and score, fetches the usage stats in mode "B",
        /// and resets every option list if the job changed. Any exception, including a non-numeric
        /// CurrentJobId in int.Parse, lands in the catch, which clears IsBusy.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            try
            {
                // Reopening on the main form means a preview left open earlier is not shown again
                // on return.
                MainIsVisible = true;
                PreviewIsVisible = false;
                if (_Variables.Auth == 0)
                {
                    return;
                }
                if (_Variables.Downloading == 1)
                {
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.InspectionDownloadingAlertMsg, AppResources.BtnOkay);
                    ((BottomTabsPage)((AppShell)Xamarin.Forms.Application.Current.MainPage).CurrentPage).SwitchToTab5();
                    return;
                }
                AppShell aContent = (AppShell)Xamarin.Forms.Application.Current.MainPage;
                BottomTabsPage tabbedPage = (BottomTabsPage)aContent.CurrentPage;
                if (_Variables.JobStat == "offline")
                {
                    //Local validations
                    if (tabbedPage.CurrentPage.Title == AppResources.BottomMenuSubmit)
                    {
                        await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ReportGenOfflineValidateMsg, AppResources.BtnOkay);
                        tabbedPage.SwitchToTab5();
                        return;
                    }
                    //If you got here it means that they are offline and this page is just being used as a questions screen viewer
                }
                else
                {
                    //Server validations
                    if (tabbedPage.CurrentPage.Title == AppResources.BottomMenuSubmit)
                    {
                        // A job id of 0 means no job is chosen. A negative id is rejected only
                        // while JobStat is "online"; for example, "-3" with JobStat "online" sends
                        // the user to tab 1.
                        if (int.Parse(_Variables.CurrentJobId) == 0 || (int.Parse(_Variables.CurrentJobId) < 0 && _Variables.JobStat == "online"))
                        {
                            await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspSelectValidateMsg, AppResources.BtnOkay);
                            tabbedPage.SwitchToTab1();
                            return;
                        }
                    }
                    // HasNetwork(true) gates every server call below. Without a connection, the
                    // page keeps whatever it last showed.
                    if (await _Variables.HasNetwork(true))
                    {
                        #region Job Summary
                        Company = AppResources.LblCompany + ": " + _Variables.CurrentCompany;
                        Inspection = AppResources.LblInspectionName + ": " + _Variables.CurrentJobName;
                        InspectionDate = AppResources.LblInspDate + ": " + _Variables.DueDate;
                        Location = AppResources.LblLocationDescr + ".: " + _Variables.CurrentLocation;
                        await LoadJobSummary();
                        #endregion Job Summary
                        // In app mode "B" the usage counters are fetched; in other modes they are
                        // hidden.
                        if (_Variables.AppMode == "B")
                        {
                            await TryToCheckAppModeStats();
                        }
                        else
                        {
                            PreviewsIsVisible = false;
                            SubmissionsIsVisible = false;
                        }
                        #region Reload of Varaibles
                        // The reload runs only when the job changes, so returning to this page for
                        // the same job keeps the user's choices.
                        if (int.Parse(_Variables.CurrentJobId) != PreviousJobId)
                        {
                            PreviousJobId = int.Parse(_Variables.CurrentJobId);
                            // IsBusy brackets the reload. If any step throws, the catch below
                            // clears it.
                            IsBusy = true;
                            SafetyDocsProvider = CreateSafetyDocsProvider();
                            if (_Variables.AccountID == 0 || _Variables.IsFree)
                            {//They don't have a paid account and are using the demo account we don't show the scanned doc uploader, because they dont have storage on the server
                                ShowSafetyDocs = false;
                            }
                            else
                            {
                                ShowSafetyDocs = true;
                            }
                            ScrollToTop();

                            if (_Variables.IsTablet())
                            {
                                FontSizeToUse = 19;
                            }
                            else
                            {
                                FontSizeToUse = 12;
                            }
                            // Any user type other than "f" disables the full-user features.
                            if (_Variables.UserType != "f")
                            {
                                FullUserEnabled = false;
                            }
                            else
                            {
                                FullUserEnabled = true;
                            }
                            ReportSettingsIsVisible = false;
                            CCsIsVisible = false;
                            CCsSelected = "0 " + AppResources.LblOf + " 0 " + AppResources.LblSelected;
                            ContactsIsVisible = false;
                            ContactsSelected = "0 " + AppResources.LblOf + " 0 " + AppResources.LblSelected;
                            EmailInspectorCb = true;
                            EmailCompanyContactCb = true;
                            // The order matters. LoadReportDefaults picks from Formats, so
                            // LoadFormats runs first, and it sets defaultTid, which
                            // LoadReportTypes reads to preselect a type.
                            await LoadFormats();
                            await LoadReportDefaults();
                            await LoadReportTypes();
                            await LoadEmails();
                            // The contacts are dropped so that the next time the contact list
                            // opens they are read from the device again.
                            ContactList.Clear();
                            AllContactCheckboxes?.Clear();
                            SearchMyContactsText = "";
                            EmailOthersOne = "";
                            EmailOthersTwo = "";
                            EmailOthersThree = "";
                            EmailComments = "";
                            SafetyDoc1 = null;
                            SafetyDoc2 = null;
                            SafetyDoc3 = null;
                            HighPriorityCb = false;
                            #endregion Reload of Varaibles
                            IsBusy = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Hooks every property change so that edits to SearchMyContactsText refilter the contacts
        /// live. Because it is async void, it returns to SetProperty before the search finishes;
        /// SearchMyContacts catches its own exceptions.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "SearchMyContactsText")
            {
                await SearchMyContacts();
            }
        }
        /// <summary>
        /// In app mode "B" the settings panel stays locked: the user is offered the upgrade page
        /// instead, pushed modally if they accept. In other modes the panel simply toggles.
        /// </summary>
        private async Task ShowHideReportSettings()
        {
            if (_Variables.AppMode == "B")
            {
                if (await Application.Current.MainPage.DisplayAlert(AppResources.UpgradeFullVersionTitle, AppResources.ReportSettingAccessMsg, AppResources.BtnUpgrade, AppResources.BtnCancel))
                {
                    InAppUpgradePage lp = new InAppUpgradePage();
                    await Application.Current.MainPage.Navigation.PushModalAsync(lp);
                }
            }
            else
            {
                if (ReportSettingsIsVisible == true)
                {
                    ReportSettingsIsVisible = false;
                }
                else
                {
                    ReportSettingsIsVisible = true;
                }
            }
        }

        /// <summary>
        /// Uses the same lock as the settings panel, with the same message, but toggles the CC
        /// list.
        /// </summary>
        private async Task ShowHideCCs()
        {
            if (_Variables.AppMode == "B")
            {
                if (await Application.Current.MainPage.DisplayAlert(AppResources.UpgradeFullVersionTitle, AppResources.ReportSettingAccessMsg, AppResources.BtnUpgrade, AppResources.BtnCancel))
                {
                    InAppUpgradePage lp = new InAppUpgradePage();
                    await Application.Current.MainPage.Navigation.PushModalAsync(lp);
                }
            }
            else
            {
                if (CCsIsVisible == true)
                {
                    CCsIsVisible = false;
                }
                else
                {
                    CCsIsVisible = true;
                }
            }
        }
        /// <summary>
        /// Uses the same lock as the other panels, but with FullProductAccessMsg. Opening the panel
        /// also loads and filters the device contacts; closing it leaves them loaded.
        /// </summary>
        private async Task ShowHideContacts()
        {
            if (_Variables.AppMode == "B")
            {
                if (await Application.Current.MainPage.DisplayAlert(AppResources.UpgradeFullVersionTitle, AppResources.FullProductAccessMsg, AppResources.BtnUpgrade, AppResources.BtnCancel))
                {
                    InAppUpgradePage lp = new InAppUpgradePage();
                    await Application.Current.MainPage.Navigation.PushModalAsync(lp);
                }
            }
            else
            {
                if (ContactsIsVisible == true)
                {
                    ContactsIsVisible = false;
                }
                else
                {
                    ContactsIsVisible = true;
                    await SearchMyContacts();
                }
            }
        }
        /// <summary>
        /// Loads the device contacts on first use and filters ContactList by the search text. Each
        /// e-mail of a contact becomes its own row, labelled "Name (address)" with the address as
        /// Value, and the list is sorted by label. Matching is a case-insensitive substring test on
        /// the label, so "ann" matches a label starting "Joanne". A failure such as denied contacts
        /// permission shows an alert and closes the panel.
        /// </summary>
        private async Task SearchMyContacts()
        {
            try
            {
                // A list that loaded zero rows counts as not loaded, so the contacts are read
                // again on the next call.
                if (AllContactCheckboxes == null || AllContactCheckboxes.Count <= 0)
                {
                    AllContactCheckboxes = new List<CheckboxListItem>();
                    var contacts = await Contacts.GetAllAsync();
                    foreach (var contact in contacts)
                    {
                        foreach (var email in contact.Emails)
                        {
                            CheckboxListItem aCheckboxListItem = new CheckboxListItem();
                            aCheckboxListItem.Label = contact.DisplayName + " (" + email.EmailAddress + ")";
                            aCheckboxListItem.Value = email.EmailAddress;
                            AllContactCheckboxes.Add(aCheckboxListItem);
                        }
                    }
                    // Sorting replaces the list object with a new, ordered list of the same items.
                    AllContactCheckboxes = AllContactCheckboxes.OrderBy(x => x.Label).ToList();
                }
                ContactList.Clear();
                if (AllContactCheckboxes == null)
                {
                    return;
                }
                int selectedCount = 0;
                foreach (CheckboxListItem aContact in AllContactCheckboxes)
                {
                    if ((SearchMyContactsText == "") || (aContact.Label.ToLower().IndexOf(SearchMyContactsText.ToLower()) >= 0))
                    {//If no Search was typed in OR this row matches the search then show 
                        aContact.Color = _Variables.IsValvoToEHS ? CheckboxColor.Error : CheckboxColor.Primary;
                        ContactList.Add(aContact);
                    }
                    // The checked state is counted for every contact, shown or not, so the counter
                    // reflects the whole selection.
                    if (aContact.IsChecked)
                    {
                        selectedCount++;
                    }
                }
                ContactsSelected = selectedCount.ToString() + " " + AppResources.LblOf + " " + AllContactCheckboxes.Count.ToString() + " " + AppResources.LblSelected;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ContactsAccessPermisionsMsg, AppResources.BtnOkay);
                ContactsIsVisible = false;
            }
        }

        /// <summary>
        /// Computes the safety score text. Online jobs take the score from the server's job
        /// summary; other jobs compute it from locally stored subcategory rows. Either way, the
        /// bare number is stored in CurrentJobScore before the label and percent sign are added.
        /// </summary>
        private async Task LoadJobSummary()
        {
            if (_Variables.JobStat == "online")
            {
                var aList = await TryToGetJobSummary();
                if (aList == null || !aList.Any())
                {
                    return;
                }
                // With several rows, each one overwrites SafetyScore, so the last row wins.
                // Math.Round on a decimal rounds halves to even: 82.5 becomes 82 and 83.5 becomes
                // 84.
                foreach (jobsummary aJobsummary in aList)
                {
                    SafetyScore = Math.Round(decimal.Parse(aJobsummary.s)).ToString();
                }
                _Variables.CurrentJobScore = SafetyScore;
                SafetyScore = AppResources.LblSafetyScore + ": " + SafetyScore + "%";
            }
            else
            {
                // Offline path: reads every subcategory row of the current job from the local
                // database.
                var aList = await App.Database.QueryJobSubCatDisplayTable("SELECT i, p, f, ip FROM jobsubcat WHERE mj = ?", _Variables.CurrentJobId.ToString());
                double pSum = 0;
                double fSum = 0;
                double iDec = 0;
                double iInc = 0;
                double safetyScore = 0;
                foreach (subCatDisplay aSubCat in aList)
                {
                    // Job mode "0" counts one pass or fail per row from i, while mode "1" adds
                    // each row's p and f counts. Rows with any other i, or a mode other than these
                    // two, add nothing to the totals.
                    if (_Variables.CurrentJobMode == "0")
                    {//Detail
                        if (aSubCat.i != "")
                        {
                            if (aSubCat.i == "P")
                            {
                                pSum++;
                            }
                            else if (aSubCat.i == "F")
                            {
                                fSum++;
                            }
                        }
                    }
                    else if (_Variables.CurrentJobMode == "1")
                    {//Summary
                        pSum += int.Parse(aSubCat.p);
                        fSum += int.Parse(aSubCat.f);
                    }
                    if (int.Parse(aSubCat.ip) == 4)
                    {//ip: 1 (yellow) 2 (red) 4 (Impacts Safety Score) 5 (Increases Safety Score)
                        iDec++;
                    }
                    else if (int.Parse(aSubCat.ip) == 5)
                    {
                        iInc++;
                    }
                }
                // The score is the pass share as a percentage, minus 5 per row with ip 4 and plus
                // 10 per row with ip 5. For example, 8 passes, 2 fails and one ip-4 row give 80 -
                // 5 = 75. With no passes or fails, the adjustments are skipped and the score stays
                // 0.
                if ((pSum + fSum) > 0)
                {
                    safetyScore = pSum / (pSum + fSum);
                    safetyScore *= 100;
                    safetyScore = safetyScore - (iDec * 5) + (iInc * 10);
                }
                // Negative results are raised to 0. For example, 1 pass, 9 fails and three ip-4
                // rows give 10 - 15 = -5, which is shown as 0.
                if (safetyScore < 0)
                {
                    safetyScore = 0;
                }
                // Rounded to two decimals, so 66.666… becomes 66.67.
                safetyScore = Math.Round(safetyScore, 2);
                _Variables.CurrentJobScore = safetyScore.ToString();
                SafetyScore = AppResources.LblSafetyScore + ": " + safetyScore.ToString() + "%";
            }
        }
        /// <summary>
        /// Fills the two format choices once; later calls return immediately, so the same item
        /// objects stay in Formats for the model's lifetime. Index 0 is Word (value "1") and index
        /// 1 is PDF (value "0"); LoadReportDefaults relies on that order.
        /// </summary>
        private async Task LoadFormats()
        {
            if (Formats.Count > 0)
            {
                return;
            }
            if (_Variables.IsValvoToEHS)
            {
                Formats.Add(new RadioButtonListItem { Value = "1", Color = RadioButtonColor.Error, Label = "Word" });
                Formats.Add(new RadioButtonListItem { Value = "0", Color = RadioButtonColor.Error, Label = "PDF", IsChecked = true });
            }
            else
            {
                Formats.Add(new RadioButtonListItem { Value = "1", Color = RadioButtonColor.Primary, Label = "Word" });
                Formats.Add(new RadioButtonListItem { Value = "0", Color = RadioButtonColor.Primary, Label = "PDF", IsChecked = true });
            }
            // PDF is the fallback when nothing is selected yet.
            if (SelectedFormat == null)
            {
                SelectedFormat = Formats[1];
            }
        }

        /// <summary>
        /// Applies the user's saved report defaults to the format and option checkboxes. If the
        /// request fails, it returns before touching any option, leaving them as they were. When
        /// several rows come back, later rows overwrite earlier ones, so the last row decides.
        /// </summary>
        private async Task LoadReportDefaults()
        {
            //Get a list of Default Report values (For this user, for this account, for this job [if any])
            var rules = await TryToGetJobReportDefaultsForUser();
            if (rules == null)
            {
                return;
            }
            //Report Defaults for job and user
            foreach (reportDefaultSettings aRule in rules)
            {
                defaultTid = aRule.tId;
                defaultDocType = aRule.dt;
                defaultCl = aRule.cl;
                defaultP = aRule.p;
                defaultR = aRule.r;
                defaultIs = aRule.s;
            }

            //format (word / pdf)
            if (defaultDocType == "WORD")
            {
                // A defaultDocType other than "WORD" or "PDF" leaves SelectedFormat unchanged.
                SelectedFormat = Formats[0];//word
            }
            else if (defaultDocType == "PDF")
            {
                SelectedFormat = Formats[1];//pdf
            }
            if (defaultCl == "True")
            {
                IncludeCoverLetterCb = true;//Should we send the cover letter
            }
            else
            {
                IncludeCoverLetterCb = false;
            }
            if (defaultP == "True")
            {
                IncludePituresCb = true;//Are we including pictures
            }
            else
            {
                IncludePituresCb = false;
            }
            // Pictures can be included only when the photo gallery is enabled. If it is disabled,
            // the checkbox is cleared and disabled whatever the saved default was.
            bool temp99 = _Variables.PhotoGalleryEnabled;
            if (temp99 == true)
            {
                IncludePituresCbEnable = temp99;
            }
            else
            {
                IncludePituresCb = temp99;//Are we including pictures
                IncludePituresCbEnable = temp99;//Are we including pictures
            }
            if (defaultR == "True")
            {
                IncludeRecsCb = true;//Are we including recommendations
            }
            else
            {
                IncludeRecsCb = false;
            }
            if (defaultIs == "Y")
            {
                IncludeSfetyScoreCb = true;//Are we including safety score
            }
            else
            {
                IncludeSfetyScoreCb = false;
            }
        }

        /// <summary>
        /// Rebuilds the report type drop-down from the server's report forms and preselects one. In
        /// job mode "1", only types whose t is "4", "5" or "7" are listed; otherwise every type is
        /// listed except those whose a is "7". Preselection is checked row by row, so a later
        /// matching row replaces an earlier choice. A match on a row that was filtered out sets
        /// SelectedReportType to null through FirstOrDefault.
        /// </summary>
        private async Task LoadReportTypes()
        {
            var aReportTypes = await TryToGetReportForms();
            if (aReportTypes == null)
            {
                return;
            }
            ReportTypeList.Clear();
            foreach (reportTypeSettings reportType in aReportTypes)
            {//Fill the Drop down with all the possibilities				
                DropDownListItem anItem = new DropDownListItem();
                // The composite Value keeps both identifiers in one string, which CreateReport
                // splits on '~'. For example, i "12" and d "3" give "12~3".
                anItem.Value = reportType.i + "~" + reportType.d;
                anItem.Text = reportType.n;
                anItem.DescriptionText = "";
                if (_Variables.CurrentJobMode == "1")
                {
                    //if the job summary is "1" we limit the report types, but when the JS is "0" we dont limit the report types.
                    if (reportType.t == "4" || reportType.t == "5" || reportType.t == "7")
                    {
                        ReportTypeList.Add(anItem);
                    }
                }
                else
                {
                    if (reportType.a != "7")
                    {//For some reason if you add the JSRA and PTW it allows you to email it, when it is actually supposed to be blocking that feature.
                        //(That does Not block us from the PRINT Feature though)
                        ReportTypeList.Add(anItem);
                    }
                }
                //report type defualt
                if (_Variables.CurrentJobMode == "1" && reportType.a == "0")
                {//If the JOB summary mode = Summary and gbl=0 then it is a default summary report. Pre-select this list item.
                    SelectedReportType = ReportTypeList.FirstOrDefault(x => x.Value == reportType.i + "~" + reportType.d);
                }
                else if (defaultTid == reportType.t)
                {//Otherwise use the default report for this account
                    SelectedReportType = ReportTypeList.FirstOrDefault(x => x.Value == reportType.i + "~" + reportType.d);
                }
            }
        }

        /// <summary>
        /// Reads the job's report e-mail rows. Each row's inspector and company contact addresses
        /// are copied to the labels, so the last row wins. Rows with a non-empty cc add a CCList
        /// entry, checked when j parses above 0. A non-numeric j throws out to OnPageAppearing's
        /// catch. Afterwards, the counter is rebuilt and the list visibility is set from its size.
        /// </summary>
        private async Task LoadEmails()
        {
            //Get a list of emails for the report
            var aEmails = await TryToGetReportEmailsForJob();
            if (aEmails == null)
            {
                return;
            }
            CCList.Clear();
            foreach (reportEmails aReportEmail in aEmails)
            {
                // HTML entities in the server's text are decoded before display, so "&amp;"
                // becomes "&".
                EmailInspectorLbl = WebUtility.HtmlDecode(aReportEmail.e);
                EmailCompanyContactLbl = WebUtility.HtmlDecode(aReportEmail.c);
                if (aReportEmail.cc != "")
                {
                    if (int.Parse(aReportEmail.j) > 0) //j - is Job Specific? : (0 =NO) & (1 = YES)
                    {
                        CCList.Add(new CheckboxListItem { Color = CheckboxColor.Default, Value = aReportEmail.id + "~" + aReportEmail.cc, Label = WebUtility.HtmlDecode(aReportEmail.ccn), IsChecked = true });
                    }
                    else
                    {
                        CCList.Add(new CheckboxListItem { Color = CheckboxColor.Default, Value = aReportEmail.id + "~" + aReportEmail.cc, Label = WebUtility.HtmlDecode(aReportEmail.ccn), IsChecked = false });
                    }
                }
            }
            int selectedCount = 0;
            foreach (CheckboxListItem c in CCList)
            {
                if (c.IsChecked)
                {
                    selectedCount++;
                }
            }
            CCsSelected = selectedCount.ToString() + " " + AppResources.LblOf + " " + CCList.Count.ToString() + " " + AppResources.LblSelected;
            if (CCList.Count <= 10)
            {
                CCsIsVisible = true;
            }
            else
            {
                CCsIsVisible = false;
            }
        }
        /// <summary>
        /// Builds a provider for the SafetyDocs service at the current server domain, passing the
        /// account id, a fixed product id of "1" and the system key. It is called from the
        /// constructor when no provider is injected, and on each job change.
        /// </summary>
        private WebServiceSafetyDocItemProvider CreateSafetyDocsProvider()
        {
            var requestParams = new Dictionary<string, string>(){
                                { "accountId", _Variables.AccountID.ToString()},
                                { "productId", "1"},
                                { "syskey", "YOUR_SYSKEY"}
                            };
            return new WebServiceSafetyDocItemProvider(_Variables.GetServerDomain() + "/SafetyDocs.asmx/GetSafetyDocs", requestParams);
        }

        /// <summary>
        /// Returns from the in-app preview to the main form. It has no awaits, so it completes
        /// synchronously.
        /// </summary>
        private async Task ClosePreview()
        {
            MainIsVisible = true;
            PreviewIsVisible = false;
        }


        /// <summary>
        /// Asks the server whether the account may still use the named action and acts on the
        /// reply. "Valid" continues to CreateReport, "Limited" shows the limit alert, and any other
        /// reply opens the upgrade page. The user id is sent as "userid~jobid". IsBusy stays set
        /// while CreateReport runs, because CreateReport is awaited inside the try.
        /// </summary>
        private async Task CheckAppModeSetting(string setting)
        {
            IsBusy = true;
            try
            {
            Dictionary<string, string> requestParams = new Dictionary<string, string>();
            requestParams["syskey"] = "YOUR_SYSKEY";
            requestParams["uuid"] = _Variables.UUID;
            requestParams["userid"] = _Variables.Userid + "~" + _Variables.CurrentJobId;
            requestParams["setting"] = setting;
            string result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/CheckAppModeSetting", requestParams);
            // Line breaks are stripped so that the comparisons with "Valid" and "Limited" see the
            // bare word.
            result = result.Replace("\r\n", "");
            if (result == "Valid")
            {
                if (setting == "PreviewsPerMonth")
                {
                    await CreateReport(true);
                }
                else if (setting == "SubmissionsPerMonth")
                {
                    // Only full users ("f") are asked to confirm a due date that isn't today. The
                    // dates are compared as text, so DueDate must use the same MM-dd-yyyy pattern
                    // for today's inspections to pass without a prompt.
                    if (_Variables.UserType.ToLower() == "f")
                    {
                        if (DateTime.Now.ToString("MM-dd-yyyy") != _Variables.DueDate)
                        {
                            // Accepting sends the report anyway. Declining opens
                            // EditInspectionPage so the date can be changed, and no report is
                            // sent.
                            if (await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmInspectionDateTitle, AppResources.InspectionDateValidationMsg1 + " " + _Variables.DueDate + AppResources.InspectionDateValidationMsg2, AppResources.BtnSendReport, AppResources.BtnModifyDate))
                            {
                                await CreateReport(false);
                            }
                            else
                            {
                                await Application.Current.MainPage.Navigation.PushModalAsync(new EditInspectionPage());
                            }
                        }
                        else
                        {
                            await CreateReport(false);
                        }
                    }
                    else
                    {
                        await CreateReport(false);
                    }
                }
            }
            else if (result == "Limited")
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ReportLimitedMsg, AppResources.BtnOkay);
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new InAppUpgradePage());
            }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.AppModeSettingErrorMsg, AppResources.BtnOkay);
            }
            finally
            {
                // IsBusy is cleared whether or not anything above throws.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validates the extra e-mail fields and the report type, maps every option into a
        /// SubmitReport, posts it and handles the reply. A preview tags the comments with
        /// "~preview" and leaves out the safety documents; a real send attaches the document list.
        /// A null reply stops, since the error was already shown. "" or "OK" means the send
        /// completed. "OK~url" on a preview opens the preview. A reply containing "required" lists
        /// the missing fields. Anything else shows a generic error.
        /// </summary>
        private async Task CreateReport(bool preview)
        {
            var report = new SubmitReport();
            string result = GetClientSideValidationErrors();
            if (!string.IsNullOrWhiteSpace(result))
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, result, AppResources.BtnOkay);
                return;
            }
            if (SelectedReportType == null)
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ReportTypeValidateMsg, AppResources.BtnOkay);
                return;
            }
            // Value is "i~d": the second part goes to ts and the first part to ti.
            report.ts = SelectedReportType.Value.Split('~')[1];
            report.ti = SelectedReportType.Value.Split('~')[0];
            report.w = SelectedFormat.Value;
            // Each boolean option is sent as the string "1" or "0".
            if (IncludeCoverLetterCb)
            {
                report.l = "1";
            }
            else
            {
                report.l = "0";
            }
            if (IncludePituresCb)
            {
                report.p = "1";
            }
            else
            {
                report.p = "0";
            }
            if (IncludeRecsCb)
            {
                report.r = "1";
            }
            else
            {
                report.r = "0";
            }
            if (IncludeSfetyScoreCb)
            {
                report.includeScore = "1";
            }
            else
            {
                report.includeScore = "0";
            }
            if (EmailInspectorCb)
            {
                report.e = EmailInspectorLbl;
            }
            else
            {
                report.e = "";
            }
            if (EmailCompanyContactCb)
            {
                report.co = EmailCompanyContactLbl;
                report.ic = "1";
            }
            else
            {
                report.co = "";
                report.ic = "0";
            }

            // Additional Emails
            var AdditionalEmails = "";
            // All recipients are joined into one '~'-terminated string. Checked CCs add
            // "Label:address~" and put their ids in ccIdList. Checked contacts add
            // "Label:address~", and the free-text fields add "address~". For example, a CC with
            // Value "12~A" and Label "L", plus EmailOthersOne "B", gives "L:A~B~" and ccIdList
            // "12,".
            var ccIdList = "";
            foreach (CheckboxListItem c in CCList)
            {
                if (c.IsChecked)
                {
                    string[] temp3 = c.Value.Split('~');
                    AdditionalEmails += c.Label + ":" + temp3[1] + "~";
                    ccIdList += temp3[0] + ",";
                }
            }
            if (AllContactCheckboxes != null)
            {
                // Every checked device contact is included, even ones hidden by the current search
                // filter.
                foreach (CheckboxListItem c in AllContactCheckboxes)
                {
                    if (c.IsChecked)
                    {
                        AdditionalEmails += c.Label + ":" + c.Value + "~";
                    }
                }
            }
            if (EmailOthersOne != "")
            {
                AdditionalEmails += EmailOthersOne + "~";
            }
            if (EmailOthersTwo != "")
            {
                AdditionalEmails += EmailOthersTwo + "~";
            }
            if (EmailOthersThree != "")
            {
                AdditionalEmails += EmailOthersThree + "~";
            }
            report.icc = AdditionalEmails;
            report.ec = EmailComments;
            if (preview)
            {
                report.ec = report.ec + "~preview";
            }
            else
            {
                // Safety documents are attached only to real submissions.
                report.sd = CreateSafetyDocsUrlsList();
            }
            if (HighPriorityCb)
            {
                report.hp = "1";
            }
            else
            {
                report.hp = "0";
            }


            // Used below to choose between opening the preview externally and showing it in the
            // app.
            string platform = DeviceInfo.Platform.ToString();

            //Update web server
            string Results = await TryToEmailReport(report);
            // An empty or "OK" reply means the report was sent. A null reply, from a failed
            // request, has already shown its error alert, so nothing more is done.
            if (Results == null)
            {
                return;
            }
            if (Results == "" || Results == "OK")
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ReportSendCompleteMsg, AppResources.BtnOkay);
                // For user type "s", the current job is reset to "0" after a send and the CC
                // choice is not saved. Other users have their checked CC ids stored for the job
                // when any were checked.
                if (_Variables.UserType.ToLower() == "s")
                {
                    _Variables.CurrentJobId = "0";
                }
                else if (ccIdList != "")
                {
                    await TryToSaveEmailCCs(ccIdList);
                }
                // The uploaded documents belong to this submission, so they are cleared before
                // returning to tab 1.
                SafetyDoc1 = null;
                SafetyDoc2 = null;
                SafetyDoc3 = null;
                ((BottomTabsPage)((AppShell)Xamarin.Forms.Application.Current.MainPage).CurrentPage).SwitchToTab1();
            }
            else if (preview && Results.IndexOf("OK~") >= 0)
            {
                // The platform text is lower-cased, so "Android" matches. The URL is the segment
                // after the first '~' of the reply.
                if (platform.ToLower() == "android")
                {
                    await Launcher.OpenAsync(Results.Split('~')[1]);
                }
                else
                {
                    MainIsVisible = false;
                    PreviewIsVisible = true;
                    PreviewUrl = Results.Split('~')[1];
                }
                // In mode "B" a preview counts toward the usage figures, so the counters are
                // refreshed.
                if (_Variables.AppMode == "B")
                {
                    await TryToCheckAppModeStats();
                }
            }
            else if (Results.IndexOf("required") > 0)
            {
                #region Required Fields verification in case mobile front end validations haven't been updated; simply displays the Alert message received.
                // For users whose preferred language is "es", known phrases from the server are
                // replaced with localized text. The generic "is required" replacement runs last;
                // moving it earlier would stop the specific phrases from matching.
                if (Preferences.Get("UserPreferedLanguage", null) != null && Preferences.Get("UserPreferedLanguage", null) == "es")
                {
                    if (Results.IndexOf("Division is required") > 0)
                    {
                        Results = Results.Replace("Division is required", AppResources.DivisionRequiredMsg);
                    }
                    if (Results.IndexOf("Location is required") > 0)
                    {
                        Results = Results.Replace("Location is required", AppResources.LocationRequiredMsg);
                    }
                    if (Results.IndexOf("Site Contact is required") > 0)
                    {
                        Results = Results.Replace("Site Contact is required", AppResources.SiteContactRequiredMsg);
                    }
                    if (Results.IndexOf("Position/Title is required") > 0)
                    {
                        Results = Results.Replace("Position/Title is required", AppResources.PositionTitleRequiredMsg);
                    }
                    if (Results.IndexOf("Contractor is required") > 0)
                    {
                        Results = Results.Replace("Contractor is required", AppResources.ContractorRequiredMsg);
                    }
                    if (Results.IndexOf("Description is required") > 0)
                    {
                        Results = Results.Replace("Description is required", AppResources.DescriptionRequiredMsg);
                    }
                    if (Results.IndexOf("Number Of Employees is required") > 0)
                    {
                        Results = Results.Replace("Number Of Employees is required", AppResources.NumberEmployeesRequiredMsg);
                    }
                    if (Results.IndexOf("Number of Contractors is required") > 0)
                    {
                        Results = Results.Replace("Number of Contractors is required", AppResources.NumberContractorsRequiredMsg);
                    }
                    if (Results.IndexOf("Closing Comments is required") > 0)
                    {
                        Results = Results.Replace("Closing Comments is required", AppResources.ClosingCommentsRequiredMsg);
                    }
                    if (Results.IndexOf("is required") > 0)
                    {
                        Results = Results.Replace("is required", AppResources.IsRequired);
                    }
                }

                // The server returns a list of invalid fields separated by  ;
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ReportViewRequiedFieldMsg + "\n\n" + Results.Replace("Error~", "").Replace(";", "\n").PadLeft(100), AppResources.BtnOkay);
                // After the alert, the edit page opens modally so the missing fields can be filled
                // in.
                await Application.Current.MainPage.Navigation.PushModalAsync(new EditInspectionPage());
                #endregion Required Fields verification in case mobile front end validations haven't been updated; simply displays the Alert message received.
            }
            else
            {//If the the server responds with errors
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ReportViewErrorOccurredMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Joins the FullName of each chosen document with '~', skipping empty slots without
        /// leaving gaps. For example, Doc1 empty, Doc2 "a.pdf" and Doc3 "b.pdf" give "a.pdf~b.pdf".
        /// With no documents chosen, it returns an empty string.
        /// </summary>
        private string CreateSafetyDocsUrlsList()
        {
            string documents = string.Empty;

            if (!string.IsNullOrWhiteSpace(SafetyDoc1?.FullName))
            {
                documents += SafetyDoc1.FullName;
            }
            if (!string.IsNullOrWhiteSpace(SafetyDoc2?.FullName))
            {
                documents += (string.IsNullOrWhiteSpace(documents) ? "" : "~") + SafetyDoc2.FullName;
            }
            if (!string.IsNullOrWhiteSpace(SafetyDoc3?.FullName))
            {
                documents += (string.IsNullOrWhiteSpace(documents) ? "" : "~") + SafetyDoc3.FullName;
            }

            return documents;
        }

        /// <summary>
        /// Posts the comma-terminated CC id list for the current user and job. Any exception during
        /// the request shows the save-CCs error alert; success is silent.
        /// </summary>
        private async Task TryToSaveEmailCCs(string ccIdList)
        {
            try
            {
                Dictionary<string, string> requestParams = new Dictionary<string, string>();
                requestParams["userid"] = _Variables.Userid;
                requestParams["jobid"] = _Variables.CurrentJobId.ToString();
                requestParams["uuid"] = _Variables.UUID;
                requestParams["cclist"] = ccIdList;
                // The request goes through a local HttpClient that is disposed when the block
                // ends; the response body is read through _Service.GetJsonString.
                using (HttpClient httpClient = new HttpClient())
                {
                    HttpResponseMessage theResult = await httpClient.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/saveemailccsforjob", new FormUrlEncodedContent(requestParams));
                    string Results = await _Service.GetJsonString(theResult);
                    Results = Results.Replace("\r\n", "").Replace("\"", "").Replace("/g", "");
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.SaveEmailCCsErrorMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Fetches preview and submission usage for app mode "B". The reply is split on '~': the
        /// first part fills PreviewsUsed and the second SubmissionsUsed, each shown only when
        /// non-empty. For example, "3~1" shows both, while "~2" shows only submissions. Both are
        /// hidden first, so a failed request leaves them hidden. A reply without '~' throws on the
        /// second index and ends in the same alert.
        /// </summary>
        private async Task TryToCheckAppModeStats()
        {
            try
            {
                PreviewsIsVisible = false;
                SubmissionsIsVisible = false;
                Dictionary<string, string> requestParams = new Dictionary<string, string>();
                requestParams["syskey"] = "YOUR_SYSKEY";
                requestParams["uuid"] = _Variables.UUID;
                requestParams["userid"] = _Variables.Userid;
                requestParams["setting"] = "ReportStats";
                requestParams["jobid"] = "0";
                requestParams["catid"] = "0";
                string result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/CheckAppModeStats", requestParams);

                PreviewsUsed = result.Split('~')[0];
                if (PreviewsUsed != "")
                {
                    PreviewsIsVisible = true;
                }
                SubmissionsUsed = result.Split('~')[1];
                if (SubmissionsUsed != "")
                {
                    SubmissionsIsVisible = true;
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.AppModeSettingErrorMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Returns the server's job summary rows, or null after an alert if the call throws.
        /// </summary>
        private async Task<List<jobsummary>> TryToGetJobSummary()
        {
            try
            {
                return await _Service.GetJobSummaryAsync();
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobSummaryPhotoViewErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }
        /// <summary>
        /// Posts the user, device, account and job ids and deserializes the JSON reply into
        /// default-setting rows. Any failure, including malformed JSON, returns null after an
        /// alert.
        /// </summary>
        private async Task<List<reportDefaultSettings>> TryToGetJobReportDefaultsForUser()
        {
            try
            {
                Dictionary<string, string> requestParams = new Dictionary<string, string>();
                requestParams["userid"] = _Variables.Userid;
                requestParams["uuid"] = _Variables.UUID;
                requestParams["accountID"] = _Variables.AccountID.ToString();
                requestParams["jobid"] = _Variables.CurrentJobId;
                var responseString = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getJobReportDefaultsForUser", requestParams);
                var aReportButton = Newtonsoft.Json.JsonConvert.DeserializeObject<List<reportDefaultSettings>>(responseString);
                return aReportButton;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobReportErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }
        /// <summary>
        /// Requests the report forms with fixed type and service ids of "1". The JSON reply becomes
        /// the list used by LoadReportTypes, or null after an alert on failure.
        /// </summary>
        private async Task<List<reportTypeSettings>> TryToGetReportForms()
        {
            try
            {
                Dictionary<string, string> requestParams = new Dictionary<string, string>();
                requestParams["userid"] = _Variables.Userid;
                requestParams["typeid"] = "1";
                requestParams["serviceid"] = "1";
                requestParams["uuid"] = _Variables.UUID;
                var responseString = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getreportforms", requestParams);
                //Analize the Results will are incoming in JSON format
                List<reportTypeSettings> reports = null;
                reports = Newtonsoft.Json.JsonConvert.DeserializeObject<List<reportTypeSettings>>(responseString);
                responseString.Replace("/g", "");
                return reports;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ReportFormsErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }
        /// <summary>
        /// Requests the job's report e-mail rows for LoadEmails. Any failure returns null after an
        /// alert.
        /// </summary>
        private async Task<List<reportEmails>> TryToGetReportEmailsForJob()
        {
            try
            {
                Dictionary<string, string> requestParams = new Dictionary<string, string>();
                requestParams["userid"] = _Variables.Userid;
                requestParams["jobid"] = _Variables.CurrentJobId.ToString();
                requestParams["uuid"] = _Variables.UUID;
                var responseString = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getreportemailsForJob", requestParams);
                //Analize the Results will are incoming in JSON format
                List<reportEmails> acs = null;
                acs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<reportEmails>>(responseString);
                responseString.Replace("/g", "");
                return acs;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.AppModeSettingErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }
        /// <summary>
        /// Sends the report as a JSON array holding one SubmitReport, with the user, job and device
        /// ids and the system key. It returns the reply text with line breaks, double quotes and
        /// "/g" removed, so CreateReport can compare it with "OK" or split it on '~'. It returns
        /// null after an alert if the request throws.
        /// </summary>
        private async Task<string> TryToEmailReport(SubmitReport report)
        {
            try
            {
                //Write the List of <SubmitReport> to JSON
                Dictionary<string, string> requestParams = new Dictionary<string, string>();
                requestParams["userid"] = _Variables.Userid;
                requestParams["jobid"] = _Variables.CurrentJobId.ToString();
                requestParams["jsonObj"] = Newtonsoft.Json.JsonConvert.SerializeObject(new List<SubmitReport> { report });
                requestParams["syskey"] = "YOUR_SYSKEY";
                requestParams["uuid"] = _Variables.UUID;
                string Results = null;
                using (HttpClient httpClient = new HttpClient())
                {
                    HttpResponseMessage theResult = await httpClient.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/emailreport", new FormUrlEncodedContent(requestParams));
                    Results = await _Service.GetJsonString(theResult);
                    Results = Results.Replace("\r\n", "").Replace("\"", "");
                    Results = Results.Replace("/g", "");
                }
                return Results;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.EmailReportErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }

        /// <summary>
        /// Returns a message when any filled-in extra e-mail field fails IsEmailAddress, or null
        /// when all are blank or valid. A whitespace-only field counts as blank here.
        /// </summary>
        private string GetClientSideValidationErrors()
        {
            // Verify emails are valid
            if ((!string.IsNullOrWhiteSpace(EmailOthersOne) && !EmailOthersOne.IsEmailAddress()) ||
                (!string.IsNullOrWhiteSpace(EmailOthersTwo) && !EmailOthersTwo.IsEmailAddress()) ||
                (!string.IsNullOrWhiteSpace(EmailOthersThree) && !EmailOthersThree.IsEmailAddress()))
            {
                return AppResources.ClientSideValidationErrorMsg;
            }

            return null;
        }
    }
}
