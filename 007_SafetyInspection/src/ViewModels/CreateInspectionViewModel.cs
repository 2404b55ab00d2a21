/*
 * Backs the page that creates an inspection. It fills pickers for a job to repeat or a job bank
 * job to copy, the input mode, inspection type, checklist, company, two account-defined drop-downs
 * and the PlanGrid or Procore links, then checks the choices and saves the inspection. Lists come
 * from App.Database, but when _Variables.JobStat is "online" several lists and the save go through
 * the TryTo* web-service helpers, which show an alert and return null on any exception.
 * OnPageAppearing loads everything in a fixed order, and OnPropertyChanged starts further loads
 * when certain selections change. The chosen RPs live in one string, SelectedSubContractorList,
 * which the RP screens read and rewrite and the save writes out.
 */
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using SafetyInspection;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyInspection.Views;
using Splat;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyReports.Resources;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// Every picker list is an ObservableCollection created once in the constructor, so the loaders
    /// clear and refill these lists rather than replace them. Each Selected* property holds a
    /// DropDownListItem whose Value is the key used in queries and saves, and whose Text is what
    /// the picker displays.
    /// </summary>
    public class CreateInspectionViewModel : BaseViewModel
    {
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        /// <summary>
        /// _Variables supplies the JobStat online switch, the user and device identifiers, the
        /// account id, the server domain, the tablet and language checks, and the CurrentJobId that
        /// a save writes.
        /// </summary>
        private readonly IVariables _Variables;

        private readonly IDialogService _DialogService;

        /// <summary>
        /// Guards the Ad Hoc pairing in OnPropertyChanged. It is true only while one of the two
        /// pickers is being set from the other, so the nested change notification for that picker
        /// skips its own pairing step and does not set the first picker back.
        /// </summary>
        private bool listSet;

        public CreateInspectionViewModel(IRestService service, IRoutingService routing)
        : base(routing)
        {
            // A null argument falls back to the Splat locator. The parameterless constructor
            // passes null for both, so that form always takes every service from the locator.
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<IDialogService>();

            // Each command awaits its loader inside the lambda, so the filter text and selections
            // are read when the command runs, not when it is built.
            FilterJobCommand = new Xamarin.Forms.Command(async () => await LoadJobList());

            JobList = new ObservableCollection<DropDownListItem>();
            JobBankGroupList = new ObservableCollection<DropDownListItem>();
            JobBankJobList = new ObservableCollection<DropDownListItem>();

            // Date is today at midnight, and Time is the part of the day already elapsed, taken
            // from a second call to DateTime.Now. At 14:30, Time is about 14:30:00. SaveInspection
            // writes only Date.
            Date = DateTime.Now.Date;
            Time = (DateTime.Now - Date);

            InputModeList = new ObservableCollection<DropDownListItem>();
            InspectionTypeList = new ObservableCollection<DropDownListItem>();
            ChecklistList = new ObservableCollection<DropDownListItem>();

            CompanyList = new ObservableCollection<DropDownListItem>();

            UDDDOneList = new ObservableCollection<DropDownListItem>();
            UDDDTwoList = new ObservableCollection<DropDownListItem>();

            // The customer filter command reloads CompanyList with CustomerFilterText. The load
            // runs the same query as on page load, with the LIKE filter added.
            FilterCustomerCommand = new Xamarin.Forms.Command(async () => await LoadCustomerList());

            AdminList = new ObservableCollection<DropDownListItem>();
            ProcoreCompanyList = new ObservableCollection<DropDownListItem>();
            ProcoreProjectList = new ObservableCollection<DropDownListItem>();
            PlanGridProjectList = new ObservableCollection<DropDownListItem>();

            // Passing true means that when no RP is chosen yet, the Add button goes straight to
            // the screen of available RPs instead of an empty current list.
            AddRPCommand = new Xamarin.Forms.Command(async () => await ShowSelectedRPs(true));

            CreateInspectionCommand = new Xamarin.Forms.Command(async () => await CreateInspection());
            CancelInspectionCommand = new Xamarin.Forms.Command(async () => await CancelInspection());

            // CurrentRPList shows the RPs already chosen and AvailableRPList the ones that can
            // still be added. The RP methods rebuild both from SelectedSubContractorList and the
            // responsibleParties table.
            CurrentRPList = new ObservableCollection<CheckboxListItem>();
            CurrentSelectedRPList = new List<object>();
            AddMoreRPsCommand = new Xamarin.Forms.Command(async () => await AddMoreRPs());
            RemoveRPsCommand = new Xamarin.Forms.Command(async () => await RemoveRPs());
            AcceptCurrentRPsCommand = new Xamarin.Forms.Command(async () => await AcceptRPs());

            AvailableRPList = new ObservableCollection<CheckboxListItem>();
            AvailableSelectedRPList = new List<object>();
            RPSearchCommand = new Xamarin.Forms.Command(async () => await SearchRPs());
            RPSelectAllCommand = new Xamarin.Forms.Command(async () => await SelectAllRPs());
            AcceptNewRPsCommand = new Xamarin.Forms.Command(async () => await AcceptNewRPs());
        }

        public CreateInspectionViewModel()
        : this(null, null)
        {
        }

        private string _HeaderImg;
        public string HeaderImg
        {
            get { return _HeaderImg; }
            set { SetProperty(ref _HeaderImg, value); }
        }

        /// <summary>
        /// Kept as text. OnPageAppearing sets it to "100" when _Variables reports a tablet and
        /// leaves "50" otherwise.
        /// </summary>
        private string _RowHeight = "50";
        public string RowHeight
        {
            get { return _RowHeight; }
            set { SetProperty(ref _RowHeight, value); }
        }

        /// <summary>
        /// Changed only in OnPageAppearing, and only when SelectedApp is not 1. There it becomes
        /// false, together with the alternate header image, when JobStat is not "online".
        /// </summary>
        private bool _OnlineIsVisible = true;
        public bool OnlineIsVisible
        {
            get { return _OnlineIsVisible; }
            set { SetProperty(ref _OnlineIsVisible, value); }
        }

        /// <summary>
        /// MainStackIsVisible and the two RPStack flags switch between the main form and the two RP
        /// screens. ShowSelectedRPs, AddMoreRPs and AcceptRPs each set all three, so one view is
        /// shown at a time.
        /// </summary>
        private bool _MainStackIsVisible = true;
        public bool MainStackIsVisible
        {
            get { return _MainStackIsVisible; }
            set { SetProperty(ref _MainStackIsVisible, value); }
        }

        /// <summary>
        /// JobRepeatIsVisible and JobBankIsVisible both start true. Each accountSettings row makes
        /// exactly one of them true according to its ujb flag. With no rows, both stay true and no
        /// job list is loaded.
        /// </summary>
        private bool _JobRepeatIsVisible = true;
        public bool JobRepeatIsVisible
        {
            get { return _JobRepeatIsVisible; }
            set { SetProperty(ref _JobRepeatIsVisible, value); }
        }

        private bool _JobBankIsVisible = true;
        public bool JobBankIsVisible
        {
            get { return _JobBankIsVisible; }
            set { SetProperty(ref _JobBankIsVisible, value); }
        }

        /// <summary>
        /// Set false when the page appears or a repeat job is chosen, and true once a job bank job
        /// is chosen. These are the only writes to it in this class.
        /// </summary>
        private bool _DropDownsDisabled;
        public bool DropDownsDisabled
        {
            get { return _DropDownsDisabled; }
            set { SetProperty(ref _DropDownsDisabled, value); }
        }

        private bool _CanFilterJobs = true;
        public bool CanFilterJobs
        {
            get { return _CanFilterJobs; }
            set { SetProperty(ref _CanFilterJobs, value); }
        }

        /// <summary>
        /// An empty string means no filter. LoadJobList matches the text case-insensitively against
        /// job names online and through a SQL LIKE pattern offline.
        /// </summary>
        private string _JobFilterText = "";
        public string JobFilterText
        {
            get { return _JobFilterText; }
            set { SetProperty(ref _JobFilterText, value); }
        }

        public Command FilterJobCommand { get; }

        /// <summary>
        /// Setting it makes OnPropertyChanged run LoadJob. Its Value has the form "jobid=rplist",
        /// for example "123=5~Alpha^7~Beta". The part after "=" becomes the RP string.
        /// </summary>
        private DropDownListItem _SelectedJob;
        public DropDownListItem SelectedJob
        {
            get { return _SelectedJob; }
            set { SetProperty(ref _SelectedJob, value); }
        }

        public ObservableCollection<DropDownListItem> JobList { get; }

        /// <summary>
        /// A change reloads JobBankJobList for this group. Value "0" is the "All" entry that
        /// LoadJobBankGroupList puts first.
        /// </summary>
        private DropDownListItem _SelectedJobBankGroup;
        public DropDownListItem SelectedJobBankGroup
        {
            get { return _SelectedJobBankGroup; }
            set { SetProperty(ref _SelectedJobBankGroup, value); }
        }

        public ObservableCollection<DropDownListItem> JobBankGroupList { get; }

        /// <summary>
        /// Uses the same "id=rplist" Value form as SelectedJob. Setting it runs LoadJobBankJob and
        /// marks the drop-downs disabled.
        /// </summary>
        private DropDownListItem _SelectedJobBankJob;
        public DropDownListItem SelectedJobBankJob
        {
            get { return _SelectedJobBankJob; }
            set { SetProperty(ref _SelectedJobBankJob, value); }
        }

        public ObservableCollection<DropDownListItem> JobBankJobList { get; }

        private string _InspectionName;
        public string InspectionName
        {
            get { return _InspectionName; }
            set { SetProperty(ref _InspectionName, value); }
        }

        private DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set { SetProperty(ref _Date, value); }
        }

        private TimeSpan _Time;
        public TimeSpan Time
        {
            get { return _Time; }
            set { SetProperty(ref _Time, value); }
        }

        /// <summary>
        /// Value is "0" or "1", the two modes built in LoadInputModeList. Both saves write it
        /// unquoted into the SQL text, so it has to stay numeric.
        /// </summary>
        private DropDownListItem _SelectedInputMode;
        public DropDownListItem SelectedInputMode
        {
            get { return _SelectedInputMode; }
            set { SetProperty(ref _SelectedInputMode, value); }
        }

        public ObservableCollection<DropDownListItem> InputModeList { get; }

        /// <summary>
        /// Value is a jobTypes id as text. A type whose Text contains "Ad Hoc" has to go with an Ad
        /// Hoc checklist. OnPropertyChanged sets that pairing and CreateInspection enforces it.
        /// </summary>
        private DropDownListItem _SelectedInspectionType;
        public DropDownListItem SelectedInspectionType
        {
            get { return _SelectedInspectionType; }
            set { SetProperty(ref _SelectedInspectionType, value); }
        }

        public ObservableCollection<DropDownListItem> InspectionTypeList { get; }

        /// <summary>
        /// LoadInspectionTypeList hides this picker when the jobTypes table holds exactly one row,
        /// and shows it otherwise.
        /// </summary>
        private bool _InspectionTypeIsVisible = true;
        public bool InspectionTypeIsVisible
        {
            get { return _InspectionTypeIsVisible; }
            set { SetProperty(ref _InspectionTypeIsVisible, value); }
        }

        /// <summary>
        /// Value is the catType r key. SaveInspection uses it to pick the cat and subcat rows
        /// copied into a new inspection.
        /// </summary>
        private DropDownListItem _SelectedChecklist;
        public DropDownListItem SelectedChecklist
        {
            get { return _SelectedChecklist; }
            set { SetProperty(ref _SelectedChecklist, value); }
        }

        public ObservableCollection<DropDownListItem> ChecklistList { get; }

        /// <summary>
        /// Follows the account's cgf flag, true only for "Y", and is set on every settings row.
        /// </summary>
        private bool _CanFilterCustomers;
        public bool CanFilterCustomers
        {
            get { return _CanFilterCustomers; }
            set { SetProperty(ref _CanFilterCustomers, value); }
        }

        private string _CustomerFilterText = "";
        public string CustomerFilterText
        {
            get { return _CustomerFilterText; }
            set { SetProperty(ref _CustomerFilterText, value); }
        }

        public Command FilterCustomerCommand { get; }

        /// <summary>
        /// Value is the company's i as text, and Text is the HTML-decoded name. LoadRPs uses Value
        /// to apply the per-customer include or exclude list, and the save writes both.
        /// </summary>
        private DropDownListItem _SelectedCompany;
        public DropDownListItem SelectedCompany
        {
            get { return _SelectedCompany; }
            set { SetProperty(ref _SelectedCompany, value); }
        }

        public ObservableCollection<DropDownListItem> CompanyList { get; }

        private bool _UDDDOneIsVisible = false;
        public bool UDDDOneIsVisible
        {
            get { return _UDDDOneIsVisible; }
            set { SetProperty(ref _UDDDOneIsVisible, value); }
        }

        /// <summary>
        /// True when the accountSettings table has at least one row, false when it is empty.
        /// </summary>
        private bool _AccountSettings;

        public bool AccountSettings
        {
            get { return _AccountSettings; }
            set { SetProperty(ref _AccountSettings, value); }
        }

        /// <summary>
        /// Filled from the account's mon label, and shown only when that label is not empty, null
        /// or "Undefined".
        /// </summary>
        private string _UDDDOneHeader;

        public string UDDDOneHeader
        {
            get { return _UDDDOneHeader; }
            set { SetProperty(ref _UDDDOneHeader, value); }
        }

        private DropDownListItem _SelectedUDDDOne;
        public DropDownListItem SelectedUDDDOne
        {
            get { return _SelectedUDDDOne; }
            set { SetProperty(ref _SelectedUDDDOne, value); }
        }

        public ObservableCollection<DropDownListItem> UDDDOneList { get; }

        private bool _UDDDTwoIsVisible = false;
        public bool UDDDTwoIsVisible
        {
            get { return _UDDDTwoIsVisible; }
            set { SetProperty(ref _UDDDTwoIsVisible, value); }
        }

        /// <summary>
        /// Filled from the account's mtn label, with the same rule as UDDDOneHeader.
        /// </summary>
        private string _UDDDTwoHeader;

        public string UDDDTwoHeader
        {
            get { return _UDDDTwoHeader; }
            set { SetProperty(ref _UDDDTwoHeader, value); }
        }

        private DropDownListItem _SelectedUDDDTwo;
        public DropDownListItem SelectedUDDDTwo
        {
            get { return _SelectedUDDDTwo; }
            set { SetProperty(ref _SelectedUDDDTwo, value); }
        }

        public ObservableCollection<DropDownListItem> UDDDTwoList { get; }

        /// <summary>
        /// This header and the Location, Contact, PositionTitle, Contractor and DescOfWork headers
        /// get a leading "*" when the matching account flag equals the exact string "True".
        /// </summary>
        private string _DivisionHeader = "";
        public string DivisionHeader
        {
            get { return _DivisionHeader; }
            set { SetProperty(ref _DivisionHeader, value); }
        }

        private string _Division = "";
        public string Division
        {
            get { return _Division; }
            set { SetProperty(ref _Division, value); }
        }

        private string _LocationHeader = "";
        public string LocationHeader
        {
            get { return _LocationHeader; }
            set { SetProperty(ref _LocationHeader, value); }
        }

        private string _Location = "";
        public string Location
        {
            get { return _Location; }
            set { SetProperty(ref _Location, value); }
        }

        private string _ContactHeader = "";
        public string ContactHeader
        {
            get { return _ContactHeader; }
            set { SetProperty(ref _ContactHeader, value); }
        }

        private string _Contact = "";
        public string Contact
        {
            get { return _Contact; }
            set { SetProperty(ref _Contact, value); }
        }

        private string _PositionTitleHeader = "";
        public string PositionTitleHeader
        {
            get { return _PositionTitleHeader; }
            set { SetProperty(ref _PositionTitleHeader, value); }
        }

        private string _PositionTitle = "";
        public string PositionTitle
        {
            get { return _PositionTitle; }
            set { SetProperty(ref _PositionTitle, value); }
        }

        private string _ContractorHeader = "";
        public string ContractorHeader
        {
            get { return _ContractorHeader; }
            set { SetProperty(ref _ContractorHeader, value); }
        }

        private string _Contractor = "";
        public string Contractor
        {
            get { return _Contractor; }
            set { SetProperty(ref _Contractor, value); }
        }

        /// <summary>
        /// The three free-text fields are shown when their account label is neither empty, a single
        /// space nor null. Their values are saved in the comments data, not in the job row.
        /// </summary>
        private bool _UDFOneIsVisible = false;
        public bool UDFOneIsVisible
        {
            get { return _UDFOneIsVisible; }
            set { SetProperty(ref _UDFOneIsVisible, value); }
        }

        private string _UDFOne = "";
        public string UDFOne
        {
            get { return _UDFOne; }
            set { SetProperty(ref _UDFOne, value); }
        }

        private string _UDFOneHeader = "";
        public string UDFOneHeader
        {
            get { return _UDFOneHeader; }
            set { SetProperty(ref _UDFOneHeader, value); }
        }

        private bool _UDFTwoIsVisible = false;
        public bool UDFTwoIsVisible
        {
            get { return _UDFTwoIsVisible; }
            set { SetProperty(ref _UDFTwoIsVisible, value); }
        }

        private string _UDFTwo = "";
        public string UDFTwo
        {
            get { return _UDFTwo; }
            set { SetProperty(ref _UDFTwo, value); }
        }

        private string _UDFTwoHeader = "";
        public string UDFTwoHeader
        {
            get { return _UDFTwoHeader; }
            set { SetProperty(ref _UDFTwoHeader, value); }
        }

        private bool _UDFThreeIsVisible = false;
        public bool UDFThreeIsVisible
        {
            get { return _UDFThreeIsVisible; }
            set { SetProperty(ref _UDFThreeIsVisible, value); }
        }

        private string _UDFThree = "";
        public string UDFThree
        {
            get { return _UDFThree; }
            set { SetProperty(ref _UDFThree, value); }
        }

        private string _UDFThreeHeader = "";
        public string UDFThreeHeader
        {
            get { return _UDFThreeHeader; }
            set { SetProperty(ref _UDFThreeHeader, value); }
        }

        private string _DescOfWork = "";
        public string DescOfWork
        {
            get { return _DescOfWork; }
            set { SetProperty(ref _DescOfWork, value); }
        }

        private string _DescOfWorkHeader = "";
        public string DescOfWorkHeader
        {
            get { return _DescOfWorkHeader; }
            set { SetProperty(ref _DescOfWorkHeader, value); }
        }

        /// <summary>
        /// Set by ShouldShowRPs: true when the responsibleParties table holds at least one row.
        /// </summary>
        private bool _ShowRPs = false;
        public bool ShowRPs
        {
            get { return _ShowRPs; }
            set { SetProperty(ref _ShowRPs, value); }
        }

        public Command AddRPCommand { get; }

        /// <summary>
        /// Starts as the add label. After a job is loaded or RPs are accepted, it becomes a count
        /// followed by the BtnRPsSelected resource, such as "2 " plus that text.
        /// </summary>
        private string _AddRPText = AppResources.BtnAddResponsibleParties;
        public string AddRPText
        {
            get { return _AddRPText; }
            set { SetProperty(ref _AddRPText, value); }
        }

        /// <summary>
        /// Turned on by LoadAdmins when more than one PlanGrid admin is returned, or when any
        /// Procore flag is "Y".
        /// </summary>
        private bool _AdminIsVisible = false;
        public bool AdminIsVisible
        {
            get { return _AdminIsVisible; }
            set { SetProperty(ref _AdminIsVisible, value); }
        }

        /// <summary>
        /// LoadAdmins turns on ProcoreIsVisible and PlanGridIsVisible when at least one admin is
        /// returned and the matching flag is "Y". Both can be on at once.
        /// </summary>
        private bool _ProcoreIsVisible;
        public bool ProcoreIsVisible
        {
            get { return _ProcoreIsVisible; }
            set { SetProperty(ref _ProcoreIsVisible, value); }
        }

        private bool _PlanGridIsVisible;
        public bool PlanGridIsVisible
        {
            get { return _PlanGridIsVisible; }
            set { SetProperty(ref _PlanGridIsVisible, value); }
        }

        /// <summary>
        /// LoadAdmins sets this to the Procore label when useProcore is "Y". Otherwise it uses the
        /// PlanGrid label when usePlanGrid is "Y", and otherwise leaves it unchanged.
        /// </summary>
        private string _AdminHeader = "";
        public string AdminHeader
        {
            get { return _AdminHeader; }
            set { SetProperty(ref _AdminHeader, value); }
        }

        private DropDownListItem _SelectedAdmin;
        public DropDownListItem SelectedAdmin
        {
            get { return _SelectedAdmin; }
            set { SetProperty(ref _SelectedAdmin, value); }
        }
        public ObservableCollection<DropDownListItem> AdminList { get; }

        private string _ProcoreCompanyHeader = "";
        public string ProcoreCompanyHeader
        {
            get { return _ProcoreCompanyHeader; }
            set { SetProperty(ref _ProcoreCompanyHeader, value); }
        }

        private DropDownListItem _SelectedProcoreCompany;
        public DropDownListItem SelectedProcoreCompany
        {
            get { return _SelectedProcoreCompany; }
            set { SetProperty(ref _SelectedProcoreCompany, value); }
        }
        public ObservableCollection<DropDownListItem> ProcoreCompanyList { get; }

        private string _ProcoreProjectHeader = "";
        public string ProcoreProjectHeader
        {
            get { return _ProcoreProjectHeader; }
            set { SetProperty(ref _ProcoreProjectHeader, value); }
        }

        private DropDownListItem _SelectedProcoreProject;
        public DropDownListItem SelectedProcoreProject
        {
            get { return _SelectedProcoreProject; }
            set { SetProperty(ref _SelectedProcoreProject, value); }
        }
        public ObservableCollection<DropDownListItem> ProcoreProjectList { get; }

        private string _PlanGridProjectHeader = "";
        public string PlanGridProjectHeader
        {
            get { return _PlanGridProjectHeader; }
            set { SetProperty(ref _PlanGridProjectHeader, value); }
        }

        private DropDownListItem _SelectedPlanGridProject;
        public DropDownListItem SelectedPlanGridProject
        {
            get { return _SelectedPlanGridProject; }
            set { SetProperty(ref _SelectedPlanGridProject, value); }
        }
        public ObservableCollection<DropDownListItem> PlanGridProjectList { get; }

        public Command CreateInspectionCommand { get; }
        public Command CancelInspectionCommand { get; }

        #region Select RPs
        private bool _RPStackOneIsVisible = false;
        public bool RPStackOneIsVisible
        {
            get { return _RPStackOneIsVisible; }
            set { SetProperty(ref _RPStackOneIsVisible, value); }
        }

        public Command AddMoreRPsCommand { get; }
        public Command RemoveRPsCommand { get; }

        public ObservableCollection<CheckboxListItem> CurrentRPList { get; }
        public IList<object> CurrentSelectedRPList { get; }
        public Command AcceptCurrentRPsCommand { get; }

        private bool _RPStackTwoIsVisible = false;
        public bool RPStackTwoIsVisible
        {
            get { return _RPStackTwoIsVisible; }
            set { SetProperty(ref _RPStackTwoIsVisible, value); }
        }

        private string _RPSearch = "";
        public string RPSearch
        {
            get { return _RPSearch; }
            set { SetProperty(ref _RPSearch, value); }
        }

        /// <summary>
        /// The text also serves as the toggle state. SelectAllRPs compares it with BtnSelectAll to
        /// decide whether to check or uncheck every available RP.
        /// </summary>
        private string _RPSelectAllRemoveAllText = AppResources.BtnSelectAll;
        public string RPSelectAllRemoveAllText
        {
            get { return _RPSelectAllRemoveAllText; }
            set { SetProperty(ref _RPSelectAllRemoveAllText, value); }
        }

        public ObservableCollection<CheckboxListItem> AvailableRPList { get; }
        public IList<object> AvailableSelectedRPList { get; }
        public Command RPSearchCommand { get; }
        public Command RPSelectAllCommand { get; }
        public Command AcceptNewRPsCommand { get; }
        #endregion

        /// <summary>
        /// Copied from the account's sci setting. "N" makes LoadRPs leave out a company's excluded
        /// RPs. Any other value makes it show only the company's included ones.
        /// </summary>
        private string subContractorInclude = "N";
        /// <summary>
        /// The chosen RPs as "value~label" pairs joined by "^", for example "5~Alpha^7~Beta". An
        /// empty string means none are chosen.
        /// </summary>
        private string SelectedSubContractorList = "";
        /// <summary>
        /// The link string, with parts separated by "~": admin~project value~project text for
        /// PlanGrid, with ~company value~company text added for Procore. That is why LoadJob reads
        /// the Procore company from part 3.
        /// </summary>
        private string PlanGridProject = "";
        private string ClosingComments = "";
        /// <summary>
        /// EEs and cons are filled by LoadJob or LoadJobBankJob and sent by SaveInspectionComments,
        /// which blanks them when a repeat job is selected.
        /// </summary>
        private string EEs = "";
        private string cons = "";
        /// <summary>
        /// Defaults come from the user settings online, or are "0" and empty offline.
        /// LoadInputModeList and LoadChecklistList read them, so they have to be set before those
        /// run.
        /// </summary>
        private string defaultInputMode = "";
        private string defaultReportType = "";
        /// <summary>
        /// LoadAdmins sets both flags from the last admin returned. They decide which project lists
        /// load when an admin is chosen and how the link string is built on save.
        /// </summary>
        private string usePlanGrid = "N";
        private string useProcore = "N";
        /// <summary>
        /// The keys of the inspection type and the checklist whose text contains "Ad Hoc", recorded
        /// while those lists load. If several entries match, the last one wins. They stay empty
        /// when nothing matches.
        /// </summary>
        private string AdHocInspectionTypeValue = "";
        private string AdHocChecklistValue = "";

        #region Methods
        /// <summary>
        /// Runs the loads in order: account settings (headers, user-defined lists and the repeat or
        /// job bank list), user settings with the input mode, type and checklist lists, companies,
        /// admins when online, and finally the RP check. LoadJob depends on these lists being
        /// filled. Any exception stops the sequence, resets IsBusy and shows nothing.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            try
            {
                IsBusy = true;
                DropDownsDisabled = false;

                // Only the row height depends on the device kind.
                if (_Variables.IsTablet())
                {
                    RowHeight = "100";
                }

                await LoadAccountSettings();

                await LoadUserSettings();

                await LoadCustomerList();

                // The header image, OnlineIsVisible and the admin load are handled only when
                // SelectedApp is not 1. With SelectedApp 1, the admin pickers stay hidden because
                // AdminIsVisible starts false.
                if (_Variables.SelectedApp != 1)
                {
                    if (_Variables.JobStat == "online")
                    {
                        HeaderImg = "obdarix_logo.png";
                        OnlineIsVisible = true;
                        // Admins are loaded after the checklist and company lists, so the
                        // usePlanGrid and useProcore flags are set only from here on.
                        await LoadAdmins();
                    }
                    else
                    {
                        HeaderImg = "obdarix_logo_red.png";
                        OnlineIsVisible = false;
                    }
                }
                await ShouldShowRPs();

                IsBusy = false;
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Starts loads after the base class has raised the change. The method is async void, so a
        /// setter returns before the load it started has finished. Any load that sets another
        /// watched property runs this method again.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "SelectedJob")
            {
                // A repeat job re-enables the drop-downs that a job bank job disabled, then fills
                // the form through LoadJob.
                IsBusy = true;
                DropDownsDisabled = false;
                await LoadJob();
                IsBusy = false;
            }
            else if (propertyName == "SelectedJobBankGroup")
            {
                IsBusy = true;
                await LoadJobBankJobList();
                IsBusy = false;
            }
            else if (propertyName == "SelectedInspectionType")
            {
                IsBusy = true;
                // Choosing a type whose Text contains "Ad Hoc" selects the checklist keyed by
                // AdHocChecklistValue. The setter re-enters this method for SelectedChecklist, but
                // listSet is true there, so the type is not set back. If the key matches no item,
                // FirstOrDefault clears the checklist.
                if (SelectedInspectionType != null && !listSet && SelectedInspectionType.Text.Contains("Ad Hoc"))
                {
                    listSet = true;
                    SelectedChecklist = ChecklistList.FirstOrDefault(x => x.Value == AdHocChecklistValue);
                    listSet = false;
                }
                IsBusy = false;
            }
            else if (propertyName == "SelectedChecklist")
            {
                IsBusy = true;
                // The mirror case: an Ad Hoc checklist selects the Ad Hoc inspection type, or
                // clears the type when AdHocInspectionTypeValue matches no item.
                if (SelectedChecklist != null && !listSet && SelectedChecklist.Text.Contains("Ad Hoc"))
                {
                    listSet = true;
                    SelectedInspectionType = InspectionTypeList.FirstOrDefault(x => x.Value == AdHocInspectionTypeValue);
                    listSet = false;
                }
                IsBusy = false;
            }
            else if (propertyName == "SelectedJobBankJob")
            {
                IsBusy = true;
                // Choosing a job bank job disables the drop-downs before the form is filled from
                // that job.
                DropDownsDisabled = true;
                await LoadJobBankJob();
                IsBusy = false;
            }
            else if (propertyName == "SelectedAdmin")
            {
                IsBusy = true;
                // With an admin chosen, PlanGrid projects load when usePlanGrid is "Y". Otherwise
                // Procore companies load when useProcore is "Y". When both flags are "Y", only
                // PlanGrid projects load.
                if (SelectedAdmin != null)
                {
                    if (usePlanGrid == "Y")
                    {
                        await LoadPlanGridProjects();
                    }
                    else if (useProcore == "Y")
                    {
                        await LoadProcoreCompanies();
                    }
                }

                IsBusy = false;
            }
            else if (propertyName == "SelectedProcoreCompany")
            {
                IsBusy = true;
                // Clearing the company leaves the old project list in place. Only a non-null
                // company reloads it.
                if (SelectedProcoreCompany != null)
                {
                    await LoadProcoreProjects();
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Applies every accountSettings row in table order. With several rows, the last one
        /// decides the headers, flags and job source, while the option items from all rows are
        /// appended to the two user-defined lists.
        /// </summary>
        private async Task LoadAccountSettings()
        {
            List<accountSettings> settings;
            settings = await App.Database.QueryAccountSettingsTable("SELECT * FROM accountSettings");

            // A placeholder, replaced by a new item for each option before it is added, so no two
            // list entries share one object.
            var newDDLI = new DropDownListItem();

            if (settings.Count == 0)
            {
                AccountSettings = false;
            }
            else
                AccountSettings = true;

            foreach (var setting in settings)
            {
                // A missing or "Undefined" label hides the first user-defined drop-down. Any other
                // label becomes its header text.
                if (setting.mon != "" && setting.mon != null && setting.mon != "Undefined")
                {
                    UDDDOneHeader = setting.mon;
                    UDDDOneIsVisible = true;
                }
                else
                {
                    UDDDOneIsVisible = false;
                }

                // Same rule for the second user-defined drop-down, using the mtn label.
                if (setting.mtn != "" && setting.mtn != null && setting.mtn != "Undefined")
                {
                    UDDDTwoHeader = setting.mtn;
                    UDDDTwoIsVisible = true;
                }
                else
                {
                    UDDDTwoIsVisible = false;
                }

                // A label containing "Project Manager" is replaced by the localized resource. Any
                // other text is shown as stored.
                if (setting.fOne != "" && setting.fOne != " " && setting.fOne != null)
                {
                    UDFOneHeader = setting.fOne.Contains("Project Manager") ?
                        AppResources.DdlProjectManager : setting.fOne;
                    UDFOneIsVisible = true;
                }
                else
                {
                    UDFOneIsVisible = false;
                }

                // Same rule for the second free-text field, with "Dept. Manager" mapped to its
                // localized resource.
                if (setting.fTwo != "" && setting.fTwo != " " && setting.fTwo != null)
                {
                    UDFTwoHeader = setting.fTwo.Contains("Dept. Manager") ?
                        AppResources.DdlDeptManager : setting.fTwo;
                    UDFTwoIsVisible = true;
                }
                else
                {
                    UDFTwoIsVisible = false;
                }

                // Same rule for the third free-text field, with "Constr. Manager" mapped to its
                // localized resource.
                if (setting.fThree != "" && setting.fThree != " " && setting.fThree != null)
                {
                    UDFThreeHeader = setting.fThree.Contains("Constr. Manager") ?
                        AppResources.DdlConstrManager : setting.fThree;
                    UDFThreeIsVisible = true;
                }
                else
                {
                    UDFThreeIsVisible = false;
                }

                // mov holds options separated by "~", each optionally followed by "^" and a flag,
                // and "^N" hides that option. For "Red~Blue^N~Green^Y", the list gets Red and
                // Green, each with Text equal to Value.
                if (setting.mov != "")
                {
                    var movs = setting.mov.Split('~');

                    foreach (var mov in movs)
                    {
                        newDDLI = new DropDownListItem();

                        var show = 1;

                        // When "^" is present, only the part before it is the value. Any flag
                        // other than "N" keeps the option.
                        if (mov.IndexOf("^") > -1)
                        {
                            newDDLI.Value = mov.Split('^')[0];
                            if (mov.Split('^')[1] == "N")
                            {
                                show = 0;
                            }
                        }
                        else
                        {
                            newDDLI.Value = mov;
                        }

                        if (show == 1)
                        {
                            newDDLI.Text = newDDLI.Value;

                            // Only the displayed text is translated outside English. Value keeps
                            // "*None*", so the stored and saved data do not change with the
                            // language.
                            if (newDDLI.Text == "*None*" && !_Variables.IsEnglish())
                            {
                                newDDLI.Text = AppResources.DdlItemNone;
                            }

                            UDDDOneList.Add(newDDLI);
                        }
                    }
                }

                // The second list is parsed from mtv with the same "~" and "^N" rules.
                if (setting.mtv != "")
                {
                    var movs = setting.mtv.Split('~');

                    foreach (var mov in movs)
                    {
                        newDDLI = new DropDownListItem();
                        var show = 1;

                        if (mov.IndexOf("^") > -1)
                        {
                            newDDLI.Value = mov.Split('^')[0];
                            if (mov.Split('^')[1] == "N")
                            {
                                show = 0;
                            }
                        }
                        else
                        {
                            newDDLI.Value = mov;
                        }

                        if (show == 1)
                        {
                            newDDLI.Text = newDDLI.Value;

                            if (newDDLI.Text == "*None*" && !_Variables.IsEnglish())
                            {
                                newDDLI.Text = AppResources.DdlItemNone;
                            }

                            UDDDTwoList.Add(newDDLI);
                        }
                    }
                }

                // Each r* flag marks its field as required by prefixing its header with "*". Any
                // value other than the exact string "True" leaves the plain label.
                if (setting.rdiv == "True")
                {
                    DivisionHeader = "*" + AppResources.LblDivision;
                }
                else
                {
                    DivisionHeader = AppResources.LblDivision;
                }

                if (setting.rl == "True")
                {
                    LocationHeader = "*" + AppResources.LblLocationDescription;
                }
                else
                {
                    LocationHeader = AppResources.LblLocationDescription;
                }

                if (setting.rsc == "True")
                {
                    ContactHeader = "*" + AppResources.LblSiteContact;
                }
                else
                {
                    ContactHeader = AppResources.LblSiteContact;
                }
                if (setting.rpt == "True")
                {
                    PositionTitleHeader = "*" + AppResources.LblPositionTitle;
                }
                else
                {
                    PositionTitleHeader = AppResources.LblPositionTitle;
                }
                if (setting.rgc == "True")
                {
                    ContractorHeader = "*" + AppResources.LblContractor;
                }
                else
                {
                    ContractorHeader = AppResources.LblContractor;
                }

                if (setting.rdesc == "True")
                {
                    DescOfWorkHeader = "*" + AppResources.LblDescriptionScopeWork;
                }
                else
                {
                    DescOfWorkHeader = AppResources.LblDescriptionScopeWork;
                }

                // Both job sources are hidden first so that exactly one is shown, chosen by ujb
                // below.
                JobRepeatIsVisible = false;
                JobBankIsVisible = false;

                // "Y" uses the job bank: its groups are loaded once, and selecting the "All" group
                // fills the job bank jobs. Any other value shows the repeat-job list and loads it
                // now.
                if (setting.ujb == "Y")
                {
                    JobBankIsVisible = true;
                    await LoadJobBankGroupList();
                }
                else
                {
                    JobRepeatIsVisible = true;
                    await LoadJobList();
                }

                if (setting.cgf == "Y")
                {
                    CanFilterCustomers = true;
                }
                else
                {
                    CanFilterCustomers = false;
                }

                // Stores the sci flag that LoadRPs reads to choose between the company's include
                // and exclude lists.
                subContractorInclude = setting.sci;
            }

        }

        /// <summary>
        /// Sets the default input mode and checklist key, then builds the three lists in the order
        /// the Ad Hoc logic needs: input modes, then types, then checklists. When the online
        /// request fails, none of the three lists is built, so CreateInspection refuses to save
        /// until the page loads again.
        /// </summary>
        private async Task LoadUserSettings()
        {
            if (_Variables.JobStat == "online")
            {
                var settings = await TryToGetUserSettings();

                if (settings != null)
                {
                    // When several rows come back, the last row's dm and dr win.
                    foreach (var setting in settings)
                    {
                        defaultInputMode = setting.dm;
                        defaultReportType = setting.dr;
                    }

                    await LoadInputModeList();
                    await LoadInspectionTypeList();
                    await LoadChecklistList();
                }
            }
            else
            {
                // Offline there are no user settings, so input mode "0" is preselected and no
                // checklist is preselected by default.
                defaultInputMode = "0";
                defaultReportType = "";
                await LoadInputModeList();
                await LoadInspectionTypeList();
                await LoadChecklistList();
            }
        }

        /// <summary>
        /// Rebuilds JobList from scratch on each call. Each item's Value is "jobid=rplist", which
        /// LoadJob splits later, and DescriptionText holds the company text.
        /// </summary>
        private async Task LoadJobList()
        {
            JobList.Clear();

            if (_Variables.JobStat == "online")
            {
                var jobs = await TryToGetJobsForRepeat();

                if (jobs != null)
                {
                    foreach (var item in jobs)
                    {
                        // The online filter is a case-insensitive substring match on the job name.
                        if (JobFilterText == "" || (JobFilterText != "" && item.n.ToLower().Contains(JobFilterText.ToLower())))
                        {
                            // Only jobs whose pe is "N" are listed, in both the online and offline
                            // paths.
                            if (item.pe == "N")
                            {
                                // The Text is the job date as a three-letter month and a two-digit
                                // day, followed by " - " and the name.
                                var newDDLI = new DropDownListItem()
                                {
                                    Value = item.j + "=" + item.scl,
                                    Text = DateTime.Parse(item.d).ToString("MMM dd") + " - " + item.n,
                                    DescriptionText = item.c
                                };
                                JobList.Add(newDDLI);
                            }
                        }
                    }
                }
            }
            else
            {
                List<jobs> jobs;

                if (JobFilterText == "")
                {
                    jobs = await App.Database.QueryJobsTable("SELECT * FROM jobs");
                }
                else
                {
                    // The filter text is wrapped in "%" so that LIKE matches it anywhere in the
                    // name.
                    jobs = await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE n LIKE ?", "%" + JobFilterText + "%");
                }

                foreach (var item in jobs)
                {
                    if (item.pe == "N")
                    {
                        var name = "";
                        // An empty dd drops the date prefix and leaves only the name.
                        if (item.dd != "")
                            name = DateTime.Parse(item.dd).ToString("MMM dd") + " - " + item.n;
                        else
                            name = item.n;

                        // For negative ids, the absolute value is appended to the name. A job -5
                        // named Tower shows as "Tower - 5", with the date in front when dd is set.
                        if (item.j < 0)
                        {
                            if (item.dd != "")
                                name = DateTime.Parse(item.dd).ToString("MMM dd") + " - " + item.n + " - " + (item.j * -1).ToString();
                            else
                                name = item.n + " - " + (item.j * -1).ToString();
                        }

                        var newDDLI = new DropDownListItem()
                        {
                            Value = item.j.ToString() + "=" + item.scl,
                            Text = name,
                            DescriptionText = item.cn
                        };
                        JobList.Add(newDDLI);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the form from the selected repeat job. SelectedJob has to be non-null with an "="
        /// in its Value: values[0] is the job id and values[1] the RP string. Each picker is
        /// matched by Value with FirstOrDefault, so a key missing from the current list leaves that
        /// picker empty.
        /// </summary>
        private async Task LoadJob()
        {
            var values = SelectedJob.Value.Split('=');

            // The job's RP string becomes the current selection, and each entry is added to
            // CurrentRPList as a checked item.
            SelectedSubContractorList = values[1];
            if (SelectedSubContractorList != "")
            {
                string[] current_rps = SelectedSubContractorList.Split('^');

                foreach (string current_rp in current_rps)
                {
                    if (current_rp != "")
                    {
                        // Each entry is "value~label". Part 0 becomes the checkbox value and part
                        // 1 its label.
                        string[] current_rp_parts = current_rp.Split('~');

                        CurrentRPList.Add(new CheckboxListItem()
                        {
                            Color = CheckboxColor.Primary,
                            Value = current_rp_parts[0],
                            Label = current_rp_parts[1],
                            IsChecked = true
                        });
                    }
                }
            }

            var totalRPs = CurrentRPList.Count;
            // The button text shows how many entries CurrentRPList holds after the job's RPs are
            // added.
            AddRPText = totalRPs.ToString() + " " + AppResources.BtnRPsSelected;

            if (_Variables.JobStat == "online")
            {
                var jobs = await TryToGetJob(values);

                if (jobs != null)
                {
                    foreach (var job in jobs)
                    {
                        SelectedInputMode = InputModeList.FirstOrDefault(x => x.Value == job.mo.ToString());
                        // The type is always set to the entry with Value "1", whatever type the
                        // job had.
                        SelectedInspectionType = InspectionTypeList.FirstOrDefault(x => x.Value == "1");
                        // The checklist is set after the type. If it is an Ad Hoc checklist, the
                        // pairing in OnPropertyChanged then moves the type to the Ad Hoc entry.
                        SelectedChecklist = ChecklistList.FirstOrDefault(x => x.Value == job.rt);
                        SelectedCompany = CompanyList.FirstOrDefault(x => x.Value == job.cu);

                        InspectionName = job.n;
                        Location = job.l;
                        Division = job.dv;
                        Contact = job.c;
                        PositionTitle = job.p;
                        Contractor = job.g;
                        UDFOne = job.pm;
                        UDFTwo = job.dm;
                        UDFThree = job.cm;
                        DescOfWork = job.d;

                        SelectedUDDDOne = UDDDOneList.FirstOrDefault(x => x.Value == job.m1);
                        SelectedUDDDTwo = UDDDTwoList.FirstOrDefault(x => x.Value == job.m2);

                        ClosingComments = job.cc;
                        EEs = job.ne;
                        cons = job.nc;

                        PlanGridProject = job.pgp;
                        // Splitting an empty string gives one empty part, so the link selections
                        // below are attempted only when the string is not empty.
                        string[] planGridProjectParts = PlanGridProject.Split('~');
                        if (PlanGridProject != "")
                        {
                            if (usePlanGrid == "Y")
                            {
                                // Selections are attempted only when a list already holds items.
                                // Setting SelectedAdmin also starts a reload of the project lists
                                // through OnPropertyChanged.
                                if (AdminList.Count > 0)
                                {
                                    SelectedAdmin = AdminList.FirstOrDefault(x => x.Value == planGridProjectParts[0]);
                                }
                                if (PlanGridProjectList.Count > 0)
                                {
                                    SelectedPlanGridProject = PlanGridProjectList.FirstOrDefault(x => x.Value == planGridProjectParts[1]);
                                }
                            }
                            if (useProcore == "Y")
                            {
                                if (AdminList.Count > 0)
                                {
                                    SelectedAdmin = AdminList.FirstOrDefault(x => x.Value == planGridProjectParts[0]);
                                }
                                if (ProcoreCompanyList.Count > 0)
                                {
                                    // Part 3 of a Procore link is the company value written by
                                    // SaveInspection. Part 1 is the project value.
                                    SelectedProcoreCompany = ProcoreCompanyList.FirstOrDefault(x => x.Value == planGridProjectParts[3]);
                                }
                                if (ProcoreProjectList.Count > 0)
                                {
                                    SelectedProcoreProject = ProcoreProjectList.FirstOrDefault(x => x.Value == planGridProjectParts[1]);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Offline, the job row is read from jobs by id and the free-text fields and
                // user-defined drop-downs from jobcomments. The link string is copied, but no link
                // picker is set.
                var jobs = await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE j = ?", values[0]);
                foreach (var job in jobs)
                {
                    SelectedInputMode = InputModeList.FirstOrDefault(x => x.Value == job.i.ToString());
                    SelectedInspectionType = InspectionTypeList.FirstOrDefault(x => x.Value == "1");
                    SelectedChecklist = ChecklistList.FirstOrDefault(x => x.Value == job.r);
                    SelectedCompany = CompanyList.FirstOrDefault(x => x.Value == job.ci.ToString());

                    // Only the offline name is HTML-decoded here. The online path assigns job.n as
                    // returned.
                    InspectionName = WebUtility.HtmlDecode(job.n);
                    Location = job.l;
                    Division = job.dv;
                    Contact = job.c;
                    PositionTitle = job.p;
                    Contractor = job.g;
                    DescOfWork = job.d;

                    PlanGridProject = job.pgp;
                }

                var jobComments = await App.Database.QueryJobsCommentsTable("SELECT * FROM jobcomments WHERE j = ?", values[0]);
                foreach (var item in jobComments)
                {
                    UDFOne = item.pm;
                    UDFTwo = item.dm;
                    UDFThree = item.cm;
                    ClosingComments = item.cc;
                    // ne and nc are stored as strings whatever type the table holds, because EEs
                    // and cons are sent as strings later.
                    EEs = item.ne.ToString();
                    cons = item.nc.ToString();

                    SelectedUDDDOne = UDDDOneList.FirstOrDefault(x => x.Value == item.mo);
                    SelectedUDDDTwo = UDDDTwoList.FirstOrDefault(x => x.Value == item.mt);
                }
            }
        }

        /// <summary>
        /// Loads the job bank groups only when the list is still empty, so later calls keep the
        /// existing groups and selection.
        /// </summary>
        private async Task LoadJobBankGroupList()
        {
            if (JobBankGroupList.Count == 0)
            {
                if (_Variables.JobStat == "online")
                {
                    var jobBankGroups = await TryToGetJobBankGroups();
                    if (jobBankGroups != null)
                    {
                        var newDDLI = new DropDownListItem();

                        // The synthetic "All" entry, with Value "0", goes first in both paths,
                        // ahead of the real groups.
                        newDDLI.Value = "0";
                        newDDLI.Text = "All";
                        JobBankGroupList.Add(newDDLI);

                        foreach (var item in jobBankGroups)
                        {
                            newDDLI = new DropDownListItem();
                            newDDLI.Value = item.jbg.ToString();
                            newDDLI.Text = WebUtility.HtmlDecode(item.gn);
                            JobBankGroupList.Add(newDDLI);
                        }

                        if (JobBankGroupList.Count > 0)
                        {
                            // Selecting "All" triggers OnPropertyChanged, which fills
                            // JobBankJobList for every group.
                            SelectedJobBankGroup = JobBankGroupList.FirstOrDefault(x => x.Value == "0");
                        }
                    }
                }
                else
                {
                    List<jobBankGroups> jobBankGroups;
                    jobBankGroups = await App.Database.QueryJobBankGroupsTable("SELECT * FROM jobBankGroups");
                    var newDDLI = new DropDownListItem();

                    newDDLI.Value = "0";
                    newDDLI.Text = "All";
                    JobBankGroupList.Add(newDDLI);

                    foreach (var item in jobBankGroups)
                    {
                        newDDLI = new DropDownListItem();
                        newDDLI.Value = item.g.ToString();
                        newDDLI.Text = item.n;
                        JobBankGroupList.Add(newDDLI);
                    }

                    if (JobBankGroupList.Count > 0)
                    {
                        SelectedJobBankGroup = JobBankGroupList.FirstOrDefault(x => x.Value == "0");
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds JobBankJobList for the selected group. Each item's Value is "jobid=rplist", the
        /// same form LoadJobBankJob splits.
        /// </summary>
        private async Task LoadJobBankJobList()
        {
            JobBankJobList.Clear();

            if (_Variables.JobStat == "online")
            {
                // Online, the service is asked for job id "0" together with the group value, and
                // its raw JSON reply is deserialized here.
                var jobBankJobsString = await TryToGetJobBankJobs(new string[] { "0" }, SelectedJobBankGroup.Value);

                if (jobBankJobsString != null)
                {
                    var jobBankJobs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsJobBankJobs>>(jobBankJobsString);
                    var newDDLI = new DropDownListItem();
                    foreach (var item in jobBankJobs)
                    {
                        newDDLI = new DropDownListItem();
                        newDDLI.Value = item.j + "=" + item.scl;
                        newDDLI.Text = WebUtility.HtmlDecode(item.n);
                        newDDLI.DescriptionText = WebUtility.HtmlDecode(item.c);
                        JobBankJobList.Add(newDDLI);
                    }
                }
            }
            else
            {
                List<jobBankJobs> jobBankJobs;

                // Offline, a null group or "0" lists every job bank job. Any other group goes
                // through the jobBankJobsGroupsXref join.
                if (SelectedJobBankGroup == null || SelectedJobBankGroup.Value == "0")
                {
                    jobBankJobs = await App.Database.QueryJobBankJobsTable("SELECT * FROM jobBankJobs");
                }
                else
                {
                    jobBankJobs = await App.Database.QueryJobBankJobsTable("SELECT * FROM jobBankJobs INNER JOIN jobBankJobsGroupsXref ON jobBankJobs.j = jobBankJobsGroupsXref.j WHERE jobBankJobsGroupsXref.g = ?", SelectedJobBankGroup.Value);
                }

                var newDDLI = new DropDownListItem();
                
                newDDLI.Value = "0";
                newDDLI.Text = "All";

                foreach (var item in jobBankJobs)
                {
                    newDDLI = new DropDownListItem();
                    newDDLI.Value = item.j + "=" + item.scl;
                    newDDLI.Text = item.n;
                    newDDLI.DescriptionText = item.c;
                    JobBankJobList.Add(newDDLI);
                }
            }
        }

        /// <summary>
        /// Fills the form from a job bank job the way LoadJob does for repeat jobs. The
        /// differences: online it requests that one job with group "0", reads desc for the
        /// description and blanks EEs and cons. After filling, it alerts when no checklist or
        /// company matched.
        /// </summary>
        private async Task LoadJobBankJob()
        {
            if(SelectedJobBankJob != null)
            {

                // The Value splits on "=" into the job id and the RP string, as in LoadJob.
                var values = SelectedJobBankJob.Value.Split('=');

                SelectedSubContractorList = values[1];
                if (SelectedSubContractorList != "")
                {
                    string[] current_rps = SelectedSubContractorList.Split('^');

                    foreach (string current_rp in current_rps)
                    {
                        if (current_rp != "")
                        {
                            string[] current_rp_parts = current_rp.Split('~');

                            CurrentRPList.Add(new CheckboxListItem()
                            {
                                Color = CheckboxColor.Primary,
                                Value = current_rp_parts[0],
                                Label = current_rp_parts[1],
                                IsChecked = true
                            });
                        }
                    }
                }

                var totalRPs = CurrentRPList.Count;
                AddRPText = totalRPs.ToString() + " " + AppResources.BtnRPsSelected;

                if (_Variables.JobStat == "online")
                {
                    // A failed request returns at once, after the RP list and count have already
                    // been updated and before any alert.
                    var jobBankJobsString = await TryToGetJobBankJobs(values, "0");
                    if (jobBankJobsString == null)
                    {
                        return;
                    }

                    var jobBankJobs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsJobBankJobs>>(jobBankJobsString);

                    foreach (var item in jobBankJobs)
                    {

                        SelectedInputMode = InputModeList.FirstOrDefault(x => x.Value == item.m.ToString());
                        SelectedInspectionType = InspectionTypeList.FirstOrDefault(x => x.Value == "1");
                        SelectedChecklist = ChecklistList.FirstOrDefault(x => x.Value == item.rt);
                        SelectedCompany = CompanyList.FirstOrDefault(x => x.Value == item.cu);

                        InspectionName = WebUtility.HtmlDecode(item.n);
                        Location = item.l;
                        Division = item.dv;
                        Contact = item.c;
                        PositionTitle = item.p;
                        Contractor = item.g;
                        UDFOne = item.pm;
                        UDFTwo = item.dm;
                        UDFThree = item.cm;
                        DescOfWork = item.desc;

                        SelectedUDDDOne = UDDDOneList.FirstOrDefault(x => x.Value == item.m1);
                        SelectedUDDDTwo = UDDDTwoList.FirstOrDefault(x => x.Value == item.m2);

                        ClosingComments = item.cc;
                        // EEs and cons are cleared, so an online job bank copy sends empty counts
                        // in SaveInspectionComments.
                        EEs = "";
                        cons = "";

                        PlanGridProject = item.pgp;
                        if (PlanGridProject != "")
                        {
                            string[] planGridProjectParts = PlanGridProject.Split('~');
                            if (usePlanGrid == "Y")
                            {
                                if (AdminList.Count > 0)
                                {
                                    SelectedAdmin = AdminList.FirstOrDefault(x => x.Value == planGridProjectParts[0]);
                                }
                                if (PlanGridProjectList.Count > 0)
                                {
                                    SelectedPlanGridProject = PlanGridProjectList.FirstOrDefault(x => x.Value == planGridProjectParts[1]);
                                }
                            }
                            if (useProcore == "Y")
                            {
                                if (AdminList.Count > 0)
                                {
                                    SelectedAdmin = AdminList.FirstOrDefault(x => x.Value == planGridProjectParts[0]);
                                }
                                if (ProcoreCompanyList.Count > 0)
                                {
                                    SelectedProcoreCompany = ProcoreCompanyList.FirstOrDefault(x => x.Value == planGridProjectParts[3]);
                                }
                                if (ProcoreProjectList.Count > 0)
                                {
                                    SelectedProcoreProject = ProcoreProjectList.FirstOrDefault(x => x.Value == planGridProjectParts[1]);
                                }
                            }
                        }
                    }
                    // The checks run after every row is applied. A checklist or company key
                    // missing from the loaded lists leaves that picker null, and the user is told
                    // before trying to save.
                    if (SelectedChecklist == null)
                    {
                        await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ChecklistValidateMsg, AppResources.BtnOkay);
                    }
                    if (SelectedCompany == null)
                    {
                        await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.CompanyValidateMsg, AppResources.BtnOkay);
                    }
                }
                else
                {
                    // Offline, the row comes from jobBankJobs and the comments from
                    // jobBankJobsComments, both keyed by the job id in values[0].
                    var jobBankJobs = await App.Database.QueryJobBankJobsTable("SELECT * FROM jobBankJobs WHERE j = ?", values[0]);
                    foreach (var item in jobBankJobs)
                    {
                        SelectedInputMode = InputModeList.FirstOrDefault(x => x.Value == item.i.ToString());
                        SelectedInspectionType = InspectionTypeList.FirstOrDefault(x => x.Value == "1");
                        SelectedChecklist = ChecklistList.FirstOrDefault(x => x.Value == item.r);
                        SelectedCompany = CompanyList.FirstOrDefault(x => x.Value == item.ci.ToString());

                        InspectionName = WebUtility.HtmlDecode(item.n);
                        Location = item.l;
                        Division = item.dv;
                        Contact = item.c;
                        PositionTitle = item.p;
                        Contractor = item.g;
                        DescOfWork = item.d;

                        PlanGridProject = item.pgp;
                    }

                    var jobBankJobsComments = await App.Database.QueryJobBankJobsCommentsTable("SELECT * FROM jobBankJobsComments WHERE j = ?", values[0]);
                    foreach (var item in jobBankJobsComments)
                    {
                        UDFOne = item.pm;
                        UDFTwo = item.dm;
                        UDFThree = item.cm;
                        ClosingComments = item.cc;
                        EEs = item.ne.ToString();
                        cons = item.nc.ToString();

                        SelectedUDDDOne = UDDDOneList.FirstOrDefault(x => x.Value == item.mo);
                        SelectedUDDDTwo = UDDDTwoList.FirstOrDefault(x => x.Value == item.mt);
                    }
                    if (SelectedChecklist == null)
                    {
                        await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ChecklistValidateMsg, "OK");
                    }
                    if (SelectedCompany == null)
                    {
                        await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.CompanyValidateMsg, AppResources.BtnOkay);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the two fixed modes once. Their Values "0" and "1" are the keys that jobs store
        /// and that the save writes back.
        /// </summary>
        private async Task LoadInputModeList()
        {
            if (InputModeList.Count > 0)
            {
                return;
            }

            var newDDLI = new DropDownListItem();
            newDDLI.Text = "Checkmark";
            newDDLI.Value = "0";

            InputModeList.Add(newDDLI);

            newDDLI = new DropDownListItem();
            newDDLI.Text = "Numeric";
            newDDLI.Value = "1";

            InputModeList.Add(newDDLI);

            // A default input mode that is not numeric selects nothing. Only mode 0 is
            // preselected; any other default leaves the picker empty.
            if (int.TryParse(defaultInputMode, out int inputMode) && inputMode == 0)
            {
                SelectedInputMode = InputModeList.FirstOrDefault(x => x.Value == defaultInputMode);
            }
        }

        /// <summary>
        /// Loads the types once from jobTypes. Each Value is the id as text, and the Ad Hoc key is
        /// recorded while the list is built.
        /// </summary>
        private async Task LoadInspectionTypeList()
        {
            if (InspectionTypeList.Count > 0)
            {
                return;
            }

            var jobTypes = await App.Database.QueryJobTypesTable("SELECT * FROM jobTypes");
            var newDDLI = new DropDownListItem();

            // With exactly one type there is nothing to choose, so the picker is hidden. The
            // single type is still selected below.
            if (jobTypes.Count == 1)
            {
                InspectionTypeIsVisible = false;
            }
            else
            {
                InspectionTypeIsVisible = true;
            }

            foreach (var item in jobTypes)
            {
                newDDLI = new DropDownListItem();
                newDDLI.Text = item.jt;
                newDDLI.Value = item.id.ToString();
                InspectionTypeList.Add(newDDLI);

                if (item.jt.Contains("Ad Hoc"))
                {
                    AdHocInspectionTypeValue = item.id.ToString();
                }
            }
            // Selecting the first type runs the Ad Hoc pairing. On the first load ChecklistList is
            // still empty, so LoadChecklistList, which runs next, handles the Ad Hoc case itself.
            SelectedInspectionType = InspectionTypeList.FirstOrDefault();
        }

        /// <summary>
        /// Unlike the other list loaders, this one clears and rebuilds on every call. Its selection
        /// depends on the current type and on defaultReportType.
        /// </summary>
        private async Task LoadChecklistList()
        {
            ChecklistList.Clear();

            var cattypes = await App.Database.QueryCatTypeTable("SELECT * FROM catType");
            var newDDLI = new DropDownListItem();

            // Holds the Ad Hoc checklist key when the current type is Ad Hoc. Once it is set, the
            // default checklist is no longer applied.
            var adHocChecklistVal = "";

            foreach (var ctype in cattypes)
            {
                newDDLI = new DropDownListItem();
                newDDLI.Text = ctype.n;
                newDDLI.Value = ctype.r;
                ChecklistList.Add(newDDLI);

                // Example: an Ad Hoc type with checklists General (r 3) and Ad Hoc (r 9) and a
                // default of 3. General is selected first, then r 9 is recorded, and the step
                // after the loop selects 9, so Ad Hoc overrides the default.
                if (SelectedInspectionType != null)
                {
                    if (SelectedInspectionType.Text.Contains("Ad Hoc") && ctype.n.Contains("Ad Hoc"))
                    {
                        adHocChecklistVal = ctype.r;
                    }
                    else if (adHocChecklistVal == "" && defaultReportType == ctype.r)
                    {
                        SelectedChecklist = ChecklistList.FirstOrDefault(x => x.Value == ctype.r);
                    }
                }

                // Recorded for every type, so OnPropertyChanged can pair a later Ad Hoc type
                // choice with this checklist.
                if (ctype.n.Contains("Ad Hoc"))
                {
                    AdHocChecklistValue = ctype.r;
                }
            }

            if (adHocChecklistVal != "")
            {
                SelectedChecklist = ChecklistList.FirstOrDefault(x => x.Value == adHocChecklistVal);
            }
        }

        /// <summary>
        /// Rebuilds CompanyList from the local company table, ordered by name and capped at 1000
        /// rows. The filter is matched with a LIKE pattern on the name.
        /// </summary>
        private async Task LoadCustomerList()
        {
            IsBusy = true;

            CompanyList.Clear();

            List<company> customers;

            if (CustomerFilterText == "")
            {
                customers = await App.Database.QueryCompanyTable("SELECT * FROM company ORDER BY n LIMIT 1000");
            }
            else
            {
                customers = await App.Database.QueryCompanyTable("SELECT * FROM company WHERE n LIKE ? ORDER BY n LIMIT 1000", "%" + CustomerFilterText + "%");
            }

            var newDDLI = new DropDownListItem();

            foreach (var item in customers)
            {
                newDDLI = new DropDownListItem();
                newDDLI.Value = item.i.ToString();
                // Company names are HTML-decoded for display. Value is the numeric i as text.
                newDDLI.Text = WebUtility.HtmlDecode(item.n);
                CompanyList.Add(newDDLI);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Hides the admin, Procore and PlanGrid pickers and empties AdminList, then refills them
        /// only online. Offline, all three stay hidden.
        /// </summary>
        private async Task LoadAdmins()
        {
            AdminIsVisible = false;
            ProcoreIsVisible = false;
            PlanGridIsVisible = false;

            if (AdminList.Count > 0)
            {
                AdminList.Clear();
            }

            if (_Variables.JobStat == "online")
            {
                var planGridAdmins = await TryToGetPlangridAdmins();
                if (planGridAdmins != null)
                {
                    List<admin> adminDetail = null;
                    adminDetail = Newtonsoft.Json.JsonConvert.DeserializeObject<List<admin>>(planGridAdmins);
                    // Both flags are reset before reading the reply, so a reply without admins
                    // leaves both integrations off.
                    usePlanGrid = "N";
                    useProcore = "N";

                    if (adminDetail != null)
                    {
                        foreach (var item in adminDetail)
                        {
                            var newDDLI = new DropDownListItem();
                            newDDLI.Value = item.i;
                            newDDLI.Text = item.n;
                            AdminList.Add(newDDLI);

                            // Each admin overwrites the flags, so the last admin in the reply
                            // decides them for all admins.
                            usePlanGrid = item.usePlanGrid;
                            useProcore = item.useProcore;
                        }

                        // Example: one PlanGrid admin shows the project picker but hides the admin
                        // picker. Two PlanGrid admins show both. Any Procore setting shows the
                        // admin picker, and its header wins when both flags are "Y".
                        if ((adminDetail.Count > 1 && usePlanGrid == "Y") || useProcore == "Y")
                        {
                            AdminIsVisible = true;
                            if (usePlanGrid == "Y")
                            {
                                AdminHeader = AppResources.LblPlanGridAdmin;
                            }
                            if (useProcore == "Y")
                            {
                                AdminHeader = AppResources.LblProcoreAdmin;
                            }
                        }

                        if (adminDetail.Count >= 1)
                        {
                            if (usePlanGrid == "Y")
                            {
                                PlanGridIsVisible = true;
                            }
                        }

                        if (adminDetail.Count >= 1)
                        {
                            if (useProcore == "Y")
                            {
                                ProcoreIsVisible = true;
                            }
                        }

                        // Selecting the first admin triggers OnPropertyChanged, which loads
                        // PlanGrid projects or Procore companies for that admin.
                        SelectedAdmin = AdminList.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Empties the company list, then refills it for the selected admin. Choosing the first
        /// company starts the project load for it.
        /// </summary>
        private async Task LoadProcoreCompanies()
        {
            if (ProcoreCompanyList.Count > 0)
            {
                ProcoreCompanyList.Clear();
            }

            if (SelectedAdmin != null)
            {
                var procoreCompanies = await TryToGetProcoreCompanies();
                if (procoreCompanies != null)
                {
                    List<planGridProject> procoreCompaniesDetail = null;
                    procoreCompaniesDetail = Newtonsoft.Json.JsonConvert.DeserializeObject<List<planGridProject>>(procoreCompanies);

                    if (procoreCompaniesDetail != null)
                    {
                        foreach (var item in procoreCompaniesDetail)
                        {
                            var newDDLI = new DropDownListItem();
                            newDDLI.Value = item.i;
                            newDDLI.Text = WebUtility.HtmlDecode(item.n);
                            ProcoreCompanyList.Add(newDDLI);
                        }
                    }

                    // Runs even when the reply deserializes to null. The list is then empty, the
                    // selection becomes null and no project load follows.
                    SelectedProcoreCompany = ProcoreCompanyList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Reloads the projects for the selected admin and company. No project is preselected, and
        /// both selections have to be set for the request to go out.
        /// </summary>
        private async Task LoadProcoreProjects()
        {
            if (ProcoreProjectList.Count > 0)
            {
                ProcoreProjectList.Clear();
            }

            if (SelectedAdmin != null && SelectedProcoreCompany != null)
            {
                var procoreProjects = await TryToGetProcoreProjects();
                if (procoreProjects != null)
                {
                    List<planGridProject> procoreProjectDetail = null;
                    procoreProjectDetail = Newtonsoft.Json.JsonConvert.DeserializeObject<List<planGridProject>>(procoreProjects);

                    if (procoreProjectDetail != null)
                    {
                        foreach (var item in procoreProjectDetail)
                        {
                            var newDDLI = new DropDownListItem();
                            newDDLI.Value = item.i;
                            newDDLI.Text = item.n;
                            ProcoreProjectList.Add(newDDLI);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the PlanGrid projects for the selected admin. No project is preselected here.
        /// Item Value is the project key that later goes into the link string.
        /// </summary>
        private async Task LoadPlanGridProjects()
        {
            if (PlanGridProjectList.Count > 0)
            {
                PlanGridProjectList.Clear();
            }

            if (SelectedAdmin != null)
            {
                var planGridProjects = await TryToGetPlanGridProjects();
                if (planGridProjects != null)
                {
                    List<planGridProject> planGridProjectDetail = null;
                    planGridProjectDetail = Newtonsoft.Json.JsonConvert.DeserializeObject<List<planGridProject>>(planGridProjects);

                    if (planGridProjectDetail != null)
                    {
                        foreach (var item in planGridProjectDetail)
                        {
                            var newDDLI = new DropDownListItem();
                            newDDLI.Value = item.i;
                            newDDLI.Text = item.n;
                            PlanGridProjectList.Add(newDDLI);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks in a fixed order and shows only the first message that applies: name, input mode,
        /// type, checklist, company, then the Ad Hoc pairing. Only when every check passes does
        /// SaveInspection run, with IsBusy set around it.
        /// </summary>
        private async Task CreateInspection()
        {
            if (InspectionName == null || InspectionName == "")
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspectionNameRequiredMsg, AppResources.BtnOkay);
            }

            else if (SelectedInputMode == null)
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InputModeRequiredMsg, AppResources.BtnOkay);
            }

            else if (SelectedInspectionType == null)
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspectionTypeRequiredMsg, AppResources.BtnOkay);
            }

            else if (SelectedChecklist == null)
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ChecklistRequiredMsg, AppResources.BtnOkay);
            }

            else if (SelectedCompany == null)
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.CompanyRequiredMsg, AppResources.BtnOkay);
            }

            else if (SelectedInspectionType.Text.Contains("Ad Hoc") && !SelectedChecklist.Text.Contains("Ad Hoc"))
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspTypeHocRequiredMsg, AppResources.BtnOkay);
            }

            else if (!SelectedInspectionType.Text.Contains("Ad Hoc") && SelectedChecklist.Text.Contains("Ad Hoc"))
            {
                await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspTypeNotHocRequiredMsg, AppResources.BtnOkay);
            }

            else
            {
                IsBusy = true;
                await SaveInspection();
                IsBusy = false;
            }
        }

        /// <summary>
        /// After the user confirms, closes the modal page without saving. Cancelling the dialog
        /// keeps the form as it is.
        /// </summary>
        private async Task CancelInspection()
        {
            bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.CancelInspectionMsg,
                                                                                        AppResources.BtnOkay, AppResources.BtnCancel);

            if (result == true)
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Shows the first RP screen with the current list rebuilt from SelectedSubContractorList,
        /// so every entry starts checked. With nothing selected and showAvailable true, it goes
        /// straight to the screen of available RPs.
        /// </summary>
        private async Task ShowSelectedRPs(bool showAvailable)
        {
            // The back button is turned off while an RP screen is shown.
            NavigationPage.SetHasBackButton(Xamarin.Forms.Application.Current.MainPage, false);
            MainStackIsVisible = false;
            RPStackOneIsVisible = true;
            RPStackTwoIsVisible = false;

            CurrentRPList.Clear();

            if (SelectedSubContractorList != "")
            {
                string[] current_rps = SelectedSubContractorList.Split('^');

                foreach (string current_rp in current_rps)
                {
                    // Empty entries are skipped, because a removal can leave a leading "^", as in
                    // "^7~Beta", which splits into an empty first part.
                    if (current_rp != "")
                    {
                        string[] current_rp_parts = current_rp.Split('~');

                        CurrentRPList.Add(new CheckboxListItem()
                        {
                            Color = CheckboxColor.Primary,
                            Value = current_rp_parts[0],
                            Label = current_rp_parts[1],
                            IsChecked = true
                        });
                    }
                }
            }
            else if (showAvailable)
            {
                await AddMoreRPs();
            }
        }

        /// <summary>
        /// Opens the second RP screen, resets the toggle to Select All and lists up to 50 unchosen
        /// RPs with no search text.
        /// </summary>
        private async Task AddMoreRPs()
        {
            NavigationPage.SetHasBackButton(Xamarin.Forms.Application.Current.MainPage, false);
            MainStackIsVisible = false;
            RPStackOneIsVisible = false;
            RPStackTwoIsVisible = true;
            RPSelectAllRemoveAllText = AppResources.BtnSelectAll;

            await LoadRPs("", false);
        }

        /// <summary>
        /// After the user confirms, drops every chosen RP by clearing both the string and the
        /// displayed list.
        /// </summary>
        private async Task RemoveRPs()
        {

            bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.RemoveRPsMsg,
                                                                                        AppResources.BtnRemove, AppResources.BtnCancel);

            if (result == true)
            {
                SelectedSubContractorList = "";
                CurrentRPList.Clear();
            }
        }

        /// <summary>
        /// Returns to the main form and writes the checkbox states back into the string. A checked
        /// item is appended if it is missing, and an unchecked one is removed. Example: with
        /// "5~Alpha^7~Beta", unchecking 7/Beta removes "^7~Beta" and leaves "5~Alpha".
        /// </summary>
        private async Task AcceptRPs()
        {
            MainStackIsVisible = true;
            RPStackOneIsVisible = false;
            RPStackTwoIsVisible = false;

            foreach (CheckboxListItem item in CurrentRPList)
            {
                if (item.IsChecked)
                {
                    // The two IndexOf checks look for the entry both after a "^" and anywhere in
                    // the string, so an entry is never appended twice.
                    if (SelectedSubContractorList.IndexOf("^" + item.Value + "~" + item.Label) < 0
                        && SelectedSubContractorList.IndexOf(item.Value + "~" + item.Label) < 0)
                    {
                        if (SelectedSubContractorList == "")
                        {
                            SelectedSubContractorList = item.Value + "~" + item.Label;
                        }
                        else
                        {
                            SelectedSubContractorList = SelectedSubContractorList + "^" + item.Value + "~" + item.Label;
                        }
                    }
                }
                else
                {
                    // Both forms are removed. Unchecking 5/Alpha in "5~Alpha^7~Beta" finds no
                    // "^5~Alpha", then removes "5~Alpha", leaving "^7~Beta". The later splits skip
                    // that empty first part.
                    SelectedSubContractorList = SelectedSubContractorList.Replace("^" + item.Value + "~" + item.Label, "");
                    SelectedSubContractorList = SelectedSubContractorList.Replace(item.Value + "~" + item.Label, "");
                }
            }

            // The count covers the checked items on this screen, not the entries in the string.
            var totalRPs = 0;
            foreach (CheckboxListItem item in CurrentRPList)
            {
                if (item.IsChecked)
                {
                    totalRPs++;
                }
            }

            AddRPText = totalRPs.ToString() + " " + AppResources.BtnRPsSelected;
        }

        /// <summary>
        /// Searches reload the available list without selecting anything.
        /// </summary>
        private async Task SearchRPs()
        {
            await LoadRPs(RPSearch, false);
        }

        /// <summary>
        /// Toggles between checking and unchecking every listed RP. Both directions re-query with
        /// the current search text, so the list is rebuilt rather than edited in place.
        /// </summary>
        private async Task SelectAllRPs()
        {
            if (RPSelectAllRemoveAllText == AppResources.BtnSelectAll)
            {
                await LoadRPs(RPSearch, true);
                RPSelectAllRemoveAllText = AppResources.BtnRemoveAll;
            }
            else
            {
                await LoadRPs(RPSearch, false);
                RPSelectAllRemoveAllText = AppResources.BtnSelectAll;
            }
        }

        /// <summary>
        /// Tells the form whether any RP exists in the local table, so the RP button can be hidden
        /// when there is nothing to choose.
        /// </summary>
        private async Task ShouldShowRPs()
        {
            var rps = await App.Database.QueryRPTable("SELECT * FROM responsibleParties");

            if (rps.Count > 0) ShowRPs = true;
            else ShowRPs = false;
        }

        /// <summary>
        /// Rebuilds AvailableRPList from the local table, filtered by name with LIKE. The cap is 50
        /// rows without search text and 1000 rows with it. Already chosen RPs are left out, and
        /// selectAll sets every item's checked state.
        /// </summary>
        private async Task LoadRPs(string search, bool selectAll)
        {
            var resultsLimit = 1000;

            if (search == "")
            {
                resultsLimit = 50;
            }

            AvailableRPList.Clear();

            List<responsibleParties> rps;

            if (SelectedCompany != null)
            {
                // With a company chosen, "N" drops that company's entries in
                // responsiblePartiesCustomerExcludes. Any other sci value keeps only the company's
                // entries in responsiblePartiesCustomerIncludes.
                if (subContractorInclude == "N")
                {
                    string excludes_select = "SELECT i FROM responsiblePartiesCustomerExcludes WHERE c = ?";
                    rps = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i NOT IN (" + excludes_select + ") LIMIT ?", "%" + search + "%", SelectedCompany.Value, resultsLimit.ToString());
                }
                else
                {
                    string includes_select = "SELECT i FROM responsiblePartiesCustomerIncludes WHERE c = ?";
                    rps = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i IN (" + includes_select + ") LIMIT ?", "%" + search + "%", SelectedCompany.Value, resultsLimit.ToString());
                }
            }
            else
            {
                // Without a company, there is no per-customer filtering, only the name match and
                // the cap.
                rps = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? LIMIT ?", "%" + search + "%", resultsLimit.ToString());
            }

            foreach (var item in rps)
            {
                // An RP already in the string, in either position, is not offered again.
                if (SelectedSubContractorList.IndexOf("^" + item.i + "~" + item.n) < 0
                    && SelectedSubContractorList.IndexOf(item.i + "~" + item.n) < 0)
                {
                    AvailableRPList.Add(new CheckboxListItem()
                    {
                        Color = CheckboxColor.Primary,
                        Value = item.i,
                        Label = item.n,
                        IsChecked = selectAll
                    });
                }
            }
        }

        /// <summary>
        /// Merges the second screen's choices into the string with the same append and remove rules
        /// as AcceptRPs, then shows the first screen.
        /// </summary>
        private async Task AcceptNewRPs()
        {
            foreach (CheckboxListItem item in AvailableRPList)
            {
                if (item.IsChecked)
                {
                    if (SelectedSubContractorList.IndexOf("^" + item.Value + "~" + item.Label) < 0
                        && SelectedSubContractorList.IndexOf(item.Value + "~" + item.Label) < 0)
                    {
                        if (SelectedSubContractorList == "")
                        {
                            SelectedSubContractorList = item.Value + "~" + item.Label;
                        }
                        else
                        {
                            SelectedSubContractorList = SelectedSubContractorList + "^" + item.Value + "~" + item.Label;
                        }
                    }
                }
                else
                {
                    SelectedSubContractorList = SelectedSubContractorList.Replace("^" + item.Value + "~" + item.Label, "");
                    SelectedSubContractorList = SelectedSubContractorList.Replace(item.Value + "~" + item.Label, "");
                }
            }

            // Passing false keeps the first screen open even when nothing was chosen, instead of
            // reopening the available list.
            await ShowSelectedRPs(false);
        }

        /// <summary>
        /// Saves the validated form. Online, it posts the job, then the comments and RPs, then
        /// writes a local copy under the server's id. Offline, it writes the job and its category
        /// rows locally under a new negative id. Both paths set CurrentJobId and close the modal
        /// page. CreateInspection has already checked that every picker used here is non-null.
        /// </summary>
        private async Task SaveInspection()
        {
            // Every ";amp" in the location is removed before either path saves it.
            Location = Location.Replace(";amp", "");

            //Add inspection online
            if (_Variables.JobStat == "online")
            {
                // The link string is rebuilt from the current pickers only when the matching flag
                // is on and its selections are set. Otherwise the value loaded from the job is
                // kept.
                if (SelectedAdmin != null)
                {
                    if (usePlanGrid == "Y" && SelectedPlanGridProject != null)
                    {
                        PlanGridProject = SelectedAdmin.Value + "~" + SelectedPlanGridProject.Value + "~" + SelectedPlanGridProject.Text;
                    }
                    else if (useProcore == "Y" && SelectedProcoreProject != null && SelectedProcoreCompany != null)
                    {
                        PlanGridProject = SelectedAdmin.Value + "~" + SelectedProcoreProject.Value + "~" + SelectedProcoreProject.Text + "~" + SelectedProcoreCompany.Value + "~" + SelectedProcoreCompany.Text;
                    }
                }

                UpdateJob inspection = new UpdateJob();
                inspection.n = InspectionName;
                inspection.d = DescOfWork;
                inspection.l = Location;
                inspection.jt = SelectedInspectionType.Value;
                inspection.c = Contact;
                inspection.cu = SelectedCompany.Value;
                // Fixed values: s is "A", and m and j are "0". o and jbjid carry the source repeat
                // job or job bank job id, or "0" when there is none.
                inspection.s = "A";
                inspection.p = PositionTitle;
                inspection.g = Contractor;
                inspection.dv = Division;
                inspection.m = "0";
                inspection.j = "0";
                inspection.u = _Variables.Userid;
                inspection.r = SelectedChecklist.Value;
                inspection.i = SelectedInputMode.Value;
                inspection.o = SelectedJob != null ? SelectedJob.Value.Split('=')[0] : "0";
                inspection.jbjid = SelectedJobBankJob != null ? SelectedJobBankJob.Value.Split('=')[0] : "0";
                // The date goes out as MM-dd-yyyy, and Time is not sent.
                inspection.dd = Date.ToString("MM-dd-yyyy");
                inspection.ic = "1";
                inspection.pgp = PlanGridProject;

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["jobid"] = "0";
                parameters["userid"] = _Variables.Userid;
                parameters["syskey"] = "SYSKEY_PLACEHOLDER";
                // The single job is wrapped in a list before serializing, with jobid "0" in the
                // form fields.
                parameters["jsonObj"] = Newtonsoft.Json.JsonConvert.SerializeObject(new List<UpdateJob> { inspection });

                string url = "";
                // A selected repeat job posts to addjobPerpetual. Every other case, including a
                // job bank copy, posts to updatejob.
                if (SelectedJob != null)
                {
                    url = "/loginserv.asmx/addjobPerpetual";
                }
                else
                {
                    url = "/loginserv.asmx/updatejob";
                }

                var jsonString = await TryToUpdateJobOrAddJobPerpetual(parameters, url);
                if (jsonString != null)
                {
                    // After the helper strips line breaks and quotes, only an all-digit, non-empty
                    // reply counts as success. A reply of "\"4521\"" becomes "4521" and is taken
                    // as the new job id.
                    if (jsonString.All(char.IsNumber) && jsonString != "")
                    {
                        // The comments and RPs are sent before the success alert. Their failures
                        // show their own alerts and do not stop the rest.
                        await SaveInspectionComments(jsonString);
                        await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspectionCreatedMsg, AppResources.BtnOkay);

                        // CurrentJobId is the server id with the prefix "-999~", set before the
                        // page closes.
                        _Variables.CurrentJobId = "-999~" + jsonString;
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();

                        //Keep a local copy of the inspection created online
                        ArrayList queries = new ArrayList();

                        int repeatJobId = 0;
                        int jobBankJobId = 0;
                        int includeCCs = 0;
                        string onlineCreated = "N";

                        // The local row reuses the server id as j and o, gets 'N' in the u and pe
                        // columns and a repeat id of 0. Single quotes in text are doubled, because
                        // the values are built into the statement text.
                        queries.Add("INSERT INTO jobs(j, n, cn, ci, d, dv, l, t, c, s, p, g, m, r, i, u, o, pe, oj, dd, scl, sinp, siURL, sid, includeCCs, dueDate, sinpt, siURLt, sidt, pgp, jbjid) VALUES("
                                    + jsonString + ",'"
                                    + InspectionName.Replace("'", "''")
                                    + "', '"
                                    + SelectedCompany.Text.Replace("'", "''") + "', "
                                    + SelectedCompany.Value + ", '"
                                    + DescOfWork.Replace("'", "''")
                                    + "', '"
                                    + Division.Replace("'", "''") + "', '"
                                    + Location.Replace("'", "''") + "', '"
                                    + SelectedInspectionType.Value.Replace("'", "''")
                                    + "','"
                                    + Contact.Replace("'", "''")
                                    + "', 'A', '"
                                    + PositionTitle.Replace("'", "''")
                                    + "', '"
                                    + Contractor.Replace("'", "''")
                                    + "', 0, '"
                                    + SelectedChecklist.Value.Replace("'", "''") + "', "
                                    + SelectedInputMode.Value + ", '"
                                    + onlineCreated + "',"
                                    + jsonString + ",'N',"
                                    + repeatJobId.ToString()
                                    + ", '"
                                    + Date.ToString("MM-dd-yyyy")
                                    + "', '"
                                    + SelectedSubContractorList.Replace("'", "''")
                                    + "', '', '', '', "
                                    + includeCCs.ToString()
                                    + ", '"
                                    + Date.ToString("MM-dd-yyyy")
                                    + "', '', '', '', '"
                                    + PlanGridProject.Replace("'", "''")
                                    + "', "
                                    + jobBankJobId.ToString()
                                    + ")");

                        // Categories come from the cat rows of the chosen checklist, ordered by r
                        // and s, and are numbered from 1 in that order.
                        var cats = await App.Database.QueryCatTable("SELECT c, n, r, i, s FROM cat WHERE r = ? ORDER BY r,s", SelectedChecklist.Value);

                        int catSortCount = 1;
                        foreach (var c in cats)
                        {
                            queries.Add("INSERT INTO jobcat(mj, c, n, r, j, jc, m, i, t) VALUES("
                                + jsonString
                                + ", "
                                + c.c
                                + ", '"
                                + c.n.Replace("'", "''")
                                + "', '"
                                + c.r.Replace("'", "''")
                                + "', -1,-1, '', '"
                                + c.i
                                + "', "
                                + catSortCount.ToString()
                                + ")");

                            catSortCount = catSortCount + 1;

                            // Each category's subcat rows are copied in st order, numbered again
                            // from 1 within the category, with blank answers and the chosen input
                            // mode.
                            var subCats = await App.Database.QuerySubCatTable("SELECT s, c, n, i, i, j, jc, yb, nb, p, f, p, f FROM subcat WHERE c = ? ORDER BY c,st", c.c.ToString());
                            int subCatSortCount = 1;
                            foreach (subcat subCat in subCats)
                            {
                                queries.Add("INSERT INTO jobsubcat(mj, s, c, n, i, pi, j, jc, yb, nb, p, f, op, of, m, t, u, ic, iv, ip, scl, udfOne, udfTwo, ii, im) VALUES("
                                    + jsonString
                                    + ", "
                                    + subCat.s
                                    + ", "
                                    + c.c
                                    + ", '"
                                    + subCat.n.Replace("'", "''")
                                    + "', 'N', '', -1, -1, 'off', 'off', 0, 0, 0, 0, "
                                    + SelectedInputMode.Value
                                    + ", "
                                    + subCatSortCount.ToString()
                                    + ", 'N', '', '', 0, '', '', '', 0, 0)");

                                subCatSortCount = subCatSortCount + 1;
                            }
                        }

                        // The digit check lets "0" through, and in that case no local comments row
                        // is written.
                        if (int.Parse(jsonString) != 0)
                        {
                            string uddD1String = SelectedUDDDOne != null ? SelectedUDDDOne.Value : "";
                            string uddD2String = SelectedUDDDTwo != null ? SelectedUDDDTwo.Value : "";

                            queries.Add("INSERT INTO jobcomments(j, cc, pm, dm, cm, mo, mt) VALUES("
                                        + jsonString + ",'','"
                                        + UDFOne.Replace("'", "''") + "','"
                                        + UDFTwo.Replace("'", "''") + "','"
                                        + UDFThree.Replace("'", "''") + "','"
                                        + uddD1String.Replace("'", "''") + "','"
                                        + uddD2String.Replace("'", "''") + "')");
                        }

                        // All inserts go to ExecuteTrans together, so the job, its categories and
                        // its comments are written as one batch.
                        if (queries.Count > 0)
                        {
                            await App.Database.ExecuteTrans(queries);
                            queries = new ArrayList();
                        }
                    }
                    else
                    {
                        // A non-numeric or empty reply shows an error. Nothing is written locally
                        // and the page stays open. A null reply has already alerted in the helper.
                        await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ErrorOccurredMsg, AppResources.BtnOkay);
                    }
                }
            }
            else //Add inspection offline
            {
                ArrayList queries = new ArrayList();

                int sortcnt = (0);
                int repeatJobId = 0;
                int jobBankJobId = 0;
                int includeCCs = 0;
                string onlineCreated = "N";
                // A repeat job records its id, marks the row with onlineCreated "R" and sets
                // includeCCs to 1. A job bank job records only its id. In every other case the row
                // is marked "N".
                if (SelectedJob != null)
                {
                    repeatJobId = int.Parse(SelectedJob.Value.Split('=')[0]);
                    onlineCreated = "R";
                    includeCCs = 1;
                }
                else if (SelectedJobBankJob != null)
                {
                    jobBankJobId = int.Parse(SelectedJobBankJob.Value.Split('=')[0]);
                    onlineCreated = "N";
                }
                else
                {
                    onlineCreated = "N";
                }

                // The new id is two below the lowest existing id. If the lowest is -3, the new job
                // gets -5.
                var jobs = await App.Database.QueryJobsTable("SELECT MIN(j) - 2 as j from jobs");
                if (jobs.Count > 0)
                {
                    foreach (var job in jobs)
                    {
                        sortcnt = job.j;
                    }
                }

                // A result of zero or more becomes -1, so sortcnt is always negative from here on.
                // If the lowest id is 1, -1 becomes the new id.
                if (sortcnt >= 0)
                {
                    sortcnt = -1;
                }

                // Offline, the u column gets 'Y', o gets the new id and pe gets onlineCreated. A
                // repeat copy marked "R" is therefore left out of LoadJobList, which lists only pe
                // "N".
                queries.Add("INSERT INTO jobs(j, n, cn, ci, d, dv, l, t, c, s, p, g, m, r, i, u, o, pe, oj, dd, scl, sinp, siURL, sid, includeCCs, dueDate, sinpt, siURLt, sidt, pgp, jbjid) VALUES("
                            + sortcnt.ToString() + ",'"
                            + InspectionName.Replace("'", "''")
                            + "', '"
                            + SelectedCompany.Text.Replace("'", "''") + "', "
                            + SelectedCompany.Value + ", '"
                            + DescOfWork.Replace("'", "''")
                            + "', '"
                            + Division.Replace("'", "''") + "', '"
                            + Location.Replace("'", "''") + "', '"
                            + SelectedInspectionType.Value.Replace("'", "''")
                            + "','"
                            + Contact.Replace("'", "''")
                            + "', 'A', '"
                            + PositionTitle.Replace("'", "''")
                            + "', '"
                            + Contractor.Replace("'", "''")
                            + "', 0, '"
                            + SelectedChecklist.Value.Replace("'", "''") + "', "
                            + SelectedInputMode.Value + ", 'Y',"
                            + sortcnt.ToString() + ",'"
                            + onlineCreated + "',"
                            + repeatJobId.ToString()
                            + ", '"
                            + Date.ToString("MM-dd-yyyy")
                            + "', '"
                            + SelectedSubContractorList.Replace("'", "''")
                            + "', '', '', '', "
                            + includeCCs.ToString()
                            + ", '"
                            + Date.ToString("MM-dd-yyyy")
                            + "', '', '', '', '"
                            + PlanGridProject.Replace("'", "''")
                            + "', "
                            + jobBankJobId.ToString()
                            + ")");

                // Only a positive repeat id copies the source job's own jobcat rows, keeping their
                // jc and t. Repeating a job with a negative id, such as -5, falls through to the
                // checklist's cat rows.
                if (repeatJobId > 0)
                {
                    var jobCats = await App.Database.QueryJobCatTable("SELECT  mj, c, n, r, j, jc, m, i, t FROM jobcat WHERE mj = ?", repeatJobId.ToString());

                    foreach (var jobCat in jobCats)
                    {
                        // Copied categories get j -1, the source jc and i 'NA', instead of the
                        // checklist's i value.
                        queries.Add("INSERT INTO jobcat (mj, c, n, r, j, jc, m, i, t) VALUES("
                            + sortcnt.ToString()
                            + ", "
                            + jobCat.c
                            + ", '"
                            + jobCat.n.Replace("'", "''")
                            + "', '"
                            + jobCat.r.Replace("'", "''")
                            + "', -1,"
                            + jobCat.jc
                            + ", '', 'NA', "
                            + jobCat.t
                            + ")");

                        var subCats = await App.Database.QuerySubCatTable("SELECT  s, c, n, i, i, j, jc, yb, nb, p, f, p, f FROM subcat WHERE c = ? ORDER BY c,st", jobCat.c.ToString());
                        int subCatSortCount = 1;
                        foreach (var subCat in subCats)
                        {
                            queries.Add("INSERT INTO jobsubcat(mj, s, c, n, i, pi, j, jc, yb, nb, p, f, op, of, m, t, u, ic, iv, ip, scl, udfOne, udfTwo, ii, im) VALUES("
                                + sortcnt.ToString()
                                + ", "
                                + subCat.s
                                + ", "
                                + jobCat.c
                                + ", '"
                                + subCat.n.Replace("'", "''")
                                + "', 'N', '', -1, -1, 'off', 'off', 0, 0, 0, 0, "
                                + SelectedInputMode.Value
                                + ", "
                                + subCatSortCount.ToString()
                                + ", 'N', '', '', 0, '', '', '', 0, 0)");

                            subCatSortCount = subCatSortCount + 1;
                        }
                    }
                }
                else
                {
                    // Without a positive repeat id, the categories and questions are built from
                    // the chosen checklist exactly as in the online local copy.
                    var cats = await App.Database.QueryCatTable("SELECT c, n, r, i, s FROM cat WHERE r = ? ORDER BY r,s", SelectedChecklist.Value);

                    int catSortCount = 1;
                    foreach (var c in cats)
                    {
                        queries.Add("INSERT INTO jobcat(mj, c, n, r, j, jc, m, i, t) VALUES("
                            + sortcnt.ToString()
                            + ", "
                            + c.c
                            + ", '"
                            + c.n.Replace("'", "''")
                            + "', '"
                            + c.r.Replace("'", "''")
                            + "', -1,-1, '', '"
                            + c.i
                            + "', "
                            + catSortCount.ToString()
                            + ")");

                        catSortCount = catSortCount + 1;

                        var subCats = await App.Database.QuerySubCatTable("SELECT s, c, n, i, i, j, jc, yb, nb, p, f, p, f FROM subcat WHERE c = ? ORDER BY c, st", c.c.ToString());
                        int subCatSortCount = 1;
                        foreach (subcat subCat in subCats)
                        {
                            queries.Add("INSERT INTO jobsubcat(mj, s, c, n, i, pi, j, jc, yb, nb, p, f, op, of, m, t, u, ic, iv, ip, scl, udfOne, udfTwo, ii, im) VALUES("
                                + sortcnt.ToString()
                                + ", "
                                + subCat.s
                                + ", "
                                + c.c
                                + ", '"
                                + subCat.n.Replace("'", "''")
                                + "', 'N', '', -1, -1, 'off', 'off', 0, 0, 0, 0, "
                                + SelectedInputMode.Value
                                + ", "
                                + subCatSortCount.ToString()
                                + ", 'N', '', '', 0, '', '', '', 0, 0)");

                            subCatSortCount = subCatSortCount + 1;
                        }
                    }
                }

                string uddD1String = SelectedUDDDOne != null ? SelectedUDDDOne.Value : "";
                string uddD2String = SelectedUDDDTwo != null ? SelectedUDDDTwo.Value : "";

                // sortcnt is negative here, so a comments row is always added, carrying the three
                // free-text fields and the two drop-down values.
                if (sortcnt != 0)
                {
                    queries.Add("INSERT INTO jobcomments(j, cc, pm, dm, cm, mo, mt) VALUES("
                                + sortcnt.ToString() + ",'','"
                                + UDFOne.Replace("'", "''") + "','"
                                + UDFTwo.Replace("'", "''") + "','"
                                + UDFThree.Replace("'", "''") + "','"
                                + uddD1String.Replace("'", "''") + "','"
                                + uddD2String.Replace("'", "''") + "')");
                }

                if (queries.Count > 0)
                {
                    await App.Database.ExecuteTrans(queries);
                    queries = new ArrayList();
                }

                // CurrentJobId carries the local id, such as "-999~-5", before the modal page
                // closes.
                _Variables.CurrentJobId = "-999~" + sortcnt.ToString();
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Called only after a successful online save. It sends the free-text fields, counts and
        /// drop-down values, then the RP list when one is chosen. A repeat job sends empty counts.
        /// </summary>
        private async Task SaveInspectionComments(string jobId)
        {
            if (SelectedJob != null)
            {
                EEs = "";
                cons = "";
            }

            // The drop-down values have single quotes doubled before they are sent, while the
            // free-text fields are sent as typed.
            UpdateJobComments updateJobComments = new UpdateJobComments()
            {
                c = "",
                pm = UDFOne,
                dm = UDFTwo,
                cm = UDFThree,
                ne = EEs,
                nc = cons,
                m = SelectedUDDDOne != null ? SelectedUDDDOne.Value.Replace("'", "''") : "",
                mm = SelectedUDDDTwo != null ? SelectedUDDDTwo.Value.Replace("'", "''") : ""
            };

            await TryToUpdateJobComments(jobId, updateJobComments);

            if (SelectedSubContractorList != "")
            {
                await SaveInspectionRPs(jobId);
            }
        }

        /// <summary>
        /// Turns the RP string into a comma list of RP values. "5~Alpha^7~Beta" gives "5,7", and
        /// "^7~Beta" gives "7", because an empty first part leaves the list empty until the next
        /// value.
        /// </summary>
        private async Task SaveInspectionRPs(string jobId)
        {
            string[] rParts = SelectedSubContractorList.Split('^');
            string inClause = "";

            foreach (string r in rParts)
            {
                if (inClause == "")
                {
                    inClause += r.Split('~')[0];
                }
                else
                {
                    inClause = inClause + "," + r.Split('~')[0];
                }
            }

            await TryToUpdateRespParty(jobId, inClause);
        }

        /// <summary>
        /// Posts uuid and userid and deserializes the reply into settings rows. Any failure,
        /// including bad JSON, alerts and returns null, and the caller then skips building its
        /// lists.
        /// </summary>
        private async Task<List<userSettings>> TryToGetUserSettings()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;

                string sajax_result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getusersettings", parameters);

                return JsonConvert.DeserializeObject<List<userSettings>>(sajax_result);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UserSettingsErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Posts the comma list of RP values for the job. Any exception only shows an alert, so the
        /// save goes on.
        /// </summary>
        private async Task TryToUpdateRespParty(string jobId, string rps)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["jobid"] = jobId;
                parameters["userid"] = _Variables.Userid;
                parameters["rpList"] = rps;


                await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updaterespparty", new FormUrlEncodedContent(parameters));
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UpdateRespPartyErrorMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Posts the comments as a one-item JSON list together with the identifiers. A failure only
        /// shows an alert.
        /// </summary>
        private async Task TryToUpdateJobComments(string jobId, UpdateJobComments updateJobComments)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["jobid"] = jobId;
                parameters["userid"] = _Variables.Userid;
                parameters["syskey"] = "SYSKEY_PLACEHOLDER";
                parameters["jsonObj"] = Newtonsoft.Json.JsonConvert.SerializeObject(new List<UpdateJobComments> { updateJobComments });

                await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updatejobcomments", new FormUrlEncodedContent(parameters));
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UpdateJobCommentsErrorMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Posts the job to the given path and returns the reply with line breaks, double quotes
        /// and "/g" removed, ready for the digit check. Any failure alerts and returns null.
        /// </summary>
        private async Task<string> TryToUpdateJobOrAddJobPerpetual(Dictionary<string, string> parameters, string url)
        {
            try
            {
                var result = await _Service.PostAsync(_Variables.GetServerDomain() + url, new FormUrlEncodedContent(parameters));

                return (await _Service.GetJsonString(result)).Replace("\r\n", "").Replace("\"", "").Replace("/g", "");
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.AddJobPerpetualErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Returns the raw JSON of the selected admin's PlanGrid projects, or null after an alert.
        /// SelectedAdmin has to be non-null.
        /// </summary>
        private async Task<string> TryToGetPlanGridProjects()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;
                parameters["accountid"] = _Variables.AccountID.ToString();
                parameters["adminId"] = SelectedAdmin.Value;

                string sajax_result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getPlanGridProjects", parameters);
                return sajax_result;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PlanGridProjectsErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Returns the raw JSON of Procore projects for the selected admin and company, or null
        /// after an alert. Both selections have to be set.
        /// </summary>
        private async Task<string> TryToGetProcoreProjects()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;
                parameters["accountid"] = _Variables.AccountID.ToString();
                parameters["adminId"] = SelectedAdmin.Value;
                parameters["companyId"] = SelectedProcoreCompany.Value;

                string sajax_result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getProcoreProjects", parameters);
                return sajax_result;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ProcoreProjectsErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Returns the raw JSON of Procore companies for the selected admin, or null after an
        /// alert.
        /// </summary>
        private async Task<string> TryToGetProcoreCompanies()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;
                parameters["accountid"] = _Variables.AccountID.ToString();
                parameters["adminId"] = SelectedAdmin.Value;

                string sajax_result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getProcoreCompanies", parameters);
                return sajax_result;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ProcoreCompaniesErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Returns the raw JSON admin list for the account, or null after an alert. LoadAdmins
        /// deserializes it.
        /// </summary>
        private async Task<string> TryToGetPlangridAdmins()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;
                parameters["accountid"] = _Variables.AccountID.ToString();

                var result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getPlanGridAdmins", parameters);
                return result;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PlanGridAdminsErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// values[0] is sent as the job id and the group id as given. Id "0" with a group lists
        /// that group's jobs, and a job id with group "0" fetches that job. The raw JSON is
        /// returned, or null after an alert.
        /// </summary>
        private async Task<string> TryToGetJobBankJobs(string[] values, string jobBankGroupId)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;
                parameters["accountid"] = _Variables.AccountID.ToString();
                parameters["jobid"] = values[0];
                parameters["jobbankgroupid"] = jobBankGroupId;

                string sajax_result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getjobbankjobs", parameters);
                return sajax_result;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobBankJobsErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Requests the jobs available for repeating, always with jobtype "1", and deserializes
        /// them. A failure alerts and returns null, and LoadJobList then adds nothing.
        /// </summary>
        private async Task<List<wsJobs>> TryToGetJobsForRepeat()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;
                parameters["jobtype"] = "1";

                string sajax_result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getjobsforrepeat", parameters);
                return JsonConvert.DeserializeObject<List<wsJobs>>(sajax_result);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobsForRepeatErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Fetches one job by the id in values[0]. A failure alerts and returns null, and LoadJob
        /// then leaves the form fields as they were.
        /// </summary>
        private async Task<List<wsJobs>> TryToGetJob(string[] values)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;
                parameters["jobid"] = values[0];

                string sajax_result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getjob", parameters);
                return JsonConvert.DeserializeObject<List<wsJobs>>(sajax_result);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Fetches the account's job bank groups. A failure alerts and returns null, so no "All"
        /// entry is added and the group list stays empty.
        /// </summary>
        private async Task<List<wsJobBankGroups>> TryToGetJobBankGroups()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["uuid"] = _Variables.UUID;
                parameters["userid"] = _Variables.Userid;
                parameters["accountid"] = _Variables.AccountID.ToString();

                string sajax_result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getjobbankgroups", parameters);
                
                List<wsJobBankGroups> jobBankGroups = null;
                jobBankGroups = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsJobBankGroups>>(sajax_result);

                return jobBankGroups;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobBankGroupsErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }
        #endregion
    }
}
