/*
 * Edits an existing inspection job, either through the server when the job is online or in the
 * local database when it is not. On appearing it loads account settings, customers, integration
 * admins and then the job, in that order, so the job's saved values can be matched against lists
 * that are already filled. Responsible parties are kept in one delimited string,
 * SelectedSubContractorList. Two picker panels edit that string, and saving writes it to the
 * server and to the local jobs row. Saving posts the job, then its comments and parties, then
 * rewrites the local jobs and jobcomments rows and closes the modal. Shared job context in
 * IVariables is read during load and updated after a save or a delete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Splat;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyInspection.Views;
using Xamarin.Forms;
using SafetyReports.Resources;
using System.Net;
using SafetyReports.Models;

namespace SafetyInspection.ViewModels
{
	/// <summary>
	/// Holds an editable copy of the job's fields. Nothing is written back until
	/// CreateInspectionCommand runs, and CancelInspectionCommand only closes the modal after a
	/// confirmation.
	/// </summary>
	public class EditInspectionViewModel : BaseViewModel
	{
		#region DATA MEMBERS

		/// <summary>
		/// Sends form posts to the loginserv.asmx endpoints. Each API method below builds its URL
		/// from GetServerDomain followed by a fixed path.
		/// </summary>
		private readonly IRestService _Service;
		private readonly IRoutingService _Routing;
		/// <summary>
		/// Shared session and job context. It supplies the UUID and user id sent with every
		/// request, the current job id, the job's online status and the party list passed between
		/// pages.
		/// </summary>
		private readonly IVariables _Variables;
		private readonly IDialogService _DialogService;

		private bool listSet;

		/// <summary>
		/// Set only when SelectedApp is not 1, to the normal logo for online jobs and the red logo
		/// otherwise.
		/// </summary>
		private string _HeaderImg;
		public string HeaderImg
		{
			get => _HeaderImg;
			set => SetProperty(ref _HeaderImg, value);
		}

		/// <summary>
		/// Becomes false only in the SelectedApp-not-1 branch when JobStat is anything other than
		/// "online".
		/// </summary>
		private bool _OnlineIsVisible = true;
		public bool OnlineIsVisible
		{
			get => _OnlineIsVisible;
			set => SetProperty(ref _OnlineIsVisible, value);
		}
		/// <summary>
		/// One of three panels, with RPStackOneIsVisible and RPStackTwoIsVisible. Each RP command
		/// sets all three so that exactly one panel shows.
		/// </summary>
		private bool _MainStackIsVisible = true;
		public bool MainStackIsVisible
		{
			get => _MainStackIsVisible;
			set => SetProperty(ref _MainStackIsVisible, value);
		}
		/// <summary>
		/// True only when UserType is exactly "f". Together with online status it also decides
		/// DeleteIsVisible.
		/// </summary>
		private bool _IsFullUser = true;
		public bool IsFullUser
		{
			get => _IsFullUser;
			set => SetProperty(ref _IsFullUser, value);
		}

		/// <summary>
		/// True only when a plan name is present and SelectedApp is 1.
		/// </summary>
		private bool _IsSitePlan = true;
		public bool IsSitePlan
		{
			get => _IsSitePlan;
			set => SetProperty(ref _IsSitePlan, value);
		}

		/// <summary>
		/// Company, Inspection, PlanName and InspectionDate are read-only captions of the form
		/// "label: value", built once in OnPageAppearing from IVariables.
		/// </summary>
		private string _Company;
		public string Company
		{
			get => _Company;
			set => SetProperty(ref _Company, value);
		}
		private string _Inspection;
		public string Inspection
		{
			get => _Inspection;
			set => SetProperty(ref _Inspection, value);
		}
		private string _PlanName;
		public string PlanName
		{
			get => _PlanName;
			set => SetProperty(ref _PlanName, value);
		}
		private string _InspectionDate;
		public string InspectionDate
		{
			get => _InspectionDate;
			set => SetProperty(ref _InspectionDate, value);
		}

		/// <summary>
		/// Starts as the current job name from IVariables and is then overwritten by the loaded job
		/// record. It is the value sent as n when saving.
		/// </summary>
		private string _InspectionName;
		public string InspectionName
		{
			get => _InspectionName;
			set => SetProperty(ref _InspectionName, value);
		}

		/// <summary>
		/// Holds only a date. LoadJob strips the time from the parsed due date, and the save path
		/// formats it as MM-dd-yyyy, so 3 April 2024 becomes "04-03-2024".
		/// </summary>
		private DateTime _Date;
		public DateTime Date
		{
			get => _Date;
			set => SetProperty(ref _Date, value);
		}

		/// <summary>
		/// Set in the constructor to the time elapsed since midnight, so 14:30 local time gives
		/// 14:30:00. The save path sends only Date, so this value never reaches the job.
		/// </summary>
		private TimeSpan _Time;
		public TimeSpan Time
		{
			get => _Time;
			set => SetProperty(ref _Time, value);
		}

		/// <summary>
		/// Mirrors the account setting cgf, which turns this on only when it is "Y".
		/// </summary>
		private bool _CanFilterCustomers;
		public bool CanFilterCustomers
		{
			get => _CanFilterCustomers;
			set => SetProperty(ref _CanFilterCustomers, value);
		}
		/// <summary>
		/// An empty value makes LoadCustomerList read every company. Otherwise the text is matched
		/// anywhere in the company name through a LIKE pattern such as "%bay%".
		/// </summary>
		private string _CustomerFilterText = "";
		public string CustomerFilterText
		{
			get => _CustomerFilterText;
			set => SetProperty(ref _CustomerFilterText, value);
		}

		/// <summary>
		/// Rebuilds CompanyList from the current filter text. It does not reassign SelectedCompany.
		/// </summary>
		public Command FilterCustomerCommand { get; }

		/// <summary>
		/// "0" means no customer is known. UpdateInspection falls back to this id only when
		/// SelectedCompany is null and the id is not "0".
		/// </summary>
		private string CustomerId = "0";
		/// <summary>
		/// Filled only from SelectedCompany.Text with single quotes doubled for the SQL literal, so
		/// it stays "" when no company is selected.
		/// </summary>
		private string CustomerName = "";
		/// <summary>
		/// Copied from the account setting sci. "N" makes LoadRPs leave out the parties listed for
		/// the customer in the excludes table; any other value limits the picker to the parties
		/// listed in the includes table.
		/// </summary>
		private string subContractorInclude = "N";

		/// <summary>
		/// Besides the customer id, this selection scopes the responsible-party query in LoadRPs.
		/// When it is null, no customer filter is applied at all.
		/// </summary>
		private DropDownListItem _SelectedCompany;
		public DropDownListItem SelectedCompany
		{
			get => _SelectedCompany;
			set => SetProperty(ref _SelectedCompany, value);
		}
		public ObservableCollection<DropDownListItem> CompanyList { get; }

		/// <summary>
		/// Shown only when the account setting mon has a usable header, meaning it is not empty,
		/// not null and not "Undefined".
		/// </summary>
		private bool _UDDDOneIsVisible;
		public bool UDDDOneIsVisible
		{
			get => _UDDDOneIsVisible;
			set => SetProperty(ref _UDDDOneIsVisible, value);
		}

		/// <summary>
		/// True when the local accountSettings table returned at least one row.
		/// </summary>
		private bool _AccountSettings = false;
		public bool AccountSettings
		{
			get => _AccountSettings;
			set => SetProperty(ref _AccountSettings, value);
		}

		private string _UDDDOneHeader;
		public string UDDDOneHeader
		{
			get => _UDDDOneHeader;
			set => SetProperty(ref _UDDDOneHeader, value);
		}

		/// <summary>
		/// Matched by Value against the saved job value. It stays null when that value is not in
		/// UDDDOneList, for example when the option is hidden by a "^N" suffix.
		/// </summary>
		private DropDownListItem _SelectedUDDDOne;
		public DropDownListItem SelectedUDDDOne
		{
			get => _SelectedUDDDOne;
			set => SetProperty(ref _SelectedUDDDOne, value);
		}
		public ObservableCollection<DropDownListItem> UDDDOneList { get; }

		private bool _UDDDTwoIsVisible;
		public bool UDDDTwoIsVisible
		{
			get => _UDDDTwoIsVisible;
			set => SetProperty(ref _UDDDTwoIsVisible, value);
		}

		private string _UDDDTwoHeader;
		public string UDDDTwoHeader
		{
			get => _UDDDTwoHeader;
			set => SetProperty(ref _UDDDTwoHeader, value);
		}

		private DropDownListItem _SelectedUDDDTwo;
		public DropDownListItem SelectedUDDDTwo
		{
			get => _SelectedUDDDTwo;
			set => SetProperty(ref _SelectedUDDDTwo, value);
		}
		public ObservableCollection<DropDownListItem> UDDDTwoList { get; }

		/// <summary>
		/// Each of the following headers is a resource label, prefixed with an asterisk when the
		/// matching account flag is the text "True".
		/// </summary>
		private string _DivisionHeader = "";
		public string DivisionHeader
		{
			get => _DivisionHeader;
			set => SetProperty(ref _DivisionHeader, value);
		}
		private string _Division = "";
		public string Division
		{
			get => _Division;
			set => SetProperty(ref _Division, value);
		}

		private string _LocationHeader = "";
		public string LocationHeader
		{
			get => _LocationHeader;
			set => SetProperty(ref _LocationHeader, value);
		}
		private string _Location = "";
		public string Location
		{
			get => _Location;
			set => SetProperty(ref _Location, value);
		}

		private string _ContactHeader = "";
		public string ContactHeader
		{
			get => _ContactHeader;
			set => SetProperty(ref _ContactHeader, value);
		}
		private string _Contact = "";
		public string Contact
		{
			get => _Contact;
			set => SetProperty(ref _Contact, value);
		}

		private string _PositionTitleHeader = "";
		public string PositionTitleHeader
		{
			get => _PositionTitleHeader;
			set => SetProperty(ref _PositionTitleHeader, value);
		}
		private string _PositionTitle = "";
		public string PositionTitle
		{
			get => _PositionTitle;
			set => SetProperty(ref _PositionTitle, value);
		}

		private string _ContractorHeader = "";
		public string ContractorHeader
		{
			get => _ContractorHeader;
			set => SetProperty(ref _ContractorHeader, value);
		}
		private string _Contractor = "";
		public string Contractor
		{
			get => _Contractor;
			set => SetProperty(ref _Contractor, value);
		}

		/// <summary>
		/// The three UDF fields are shown only when the account setting gives them a non-empty
		/// header.
		/// </summary>
		private bool _UDFOneIsVisible;
		public bool UDFOneIsVisible
		{
			get => _UDFOneIsVisible;
			set => SetProperty(ref _UDFOneIsVisible, value);
		}
		private string _UDFOne = "";
		public string UDFOne
		{
			get => _UDFOne;
			set => SetProperty(ref _UDFOne, value);
		}
		private string _UDFOneHeader;
		public string UDFOneHeader
		{
			get => _UDFOneHeader;
			set => SetProperty(ref _UDFOneHeader, value);
		}

		private bool _UDFTwoIsVisible;
		public bool UDFTwoIsVisible
		{
			get => _UDFTwoIsVisible;
			set => SetProperty(ref _UDFTwoIsVisible, value);
		}
		private string _UDFTwo = "";
		public string UDFTwo
		{
			get => _UDFTwo;
			set => SetProperty(ref _UDFTwo, value);
		}
		private string _UDFTwoHeader;
		public string UDFTwoHeader
		{
			get => _UDFTwoHeader;
			set => SetProperty(ref _UDFTwoHeader, value);
		}

		private bool _UDFThreeIsVisible;
		public bool UDFThreeIsVisible
		{
			get => _UDFThreeIsVisible;
			set => SetProperty(ref _UDFThreeIsVisible, value);
		}
		private string _UDFThree = "";
		public string UDFThree
		{
			get => _UDFThree;
			set => SetProperty(ref _UDFThree, value);
		}
		private string _UDFThreeHeader;
		public string UDFThreeHeader
		{
			get => _UDFThreeHeader;
			set => SetProperty(ref _UDFThreeHeader, value);
		}

		private string _DescOfWork = "";
		public string DescOfWork
		{
			get => _DescOfWork;
			set => SetProperty(ref _DescOfWork, value);
		}
		private string _DescOfWorkHeader = "";
		public string DescOfWorkHeader
		{
			get => _DescOfWorkHeader;
			set => SetProperty(ref _DescOfWorkHeader, value);
		}

		/// <summary>
		/// Free text that must be empty or made only of numeric characters. UpdateInspection
		/// rejects anything else before saving.
		/// </summary>
		private string _EmployeesOnSite = "";
		public string EmployeesOnSite
		{
			get => _EmployeesOnSite;
			set => SetProperty(ref _EmployeesOnSite, value);
		}

		private string _ContractorsOnSite = "";
		public string ContractorsOnSite
		{
			get => _ContractorsOnSite;
			set => SetProperty(ref _ContractorsOnSite, value);
		}

		private string _ClosingComments = "";
		public string ClosingComments
		{
			get => _ClosingComments;
			set => SetProperty(ref _ClosingComments, value);
		}
		/// <summary>
		/// True when the local responsibleParties table has any rows, as checked by ShouldShowRPs.
		/// </summary>
		private bool _ShowRPs;
		public bool ShowRPs
		{
			get => _ShowRPs;
			set => SetProperty(ref _ShowRPs, value);
		}

		public Command AddRPCommand { get; }

		/// <summary>
		/// After load and after each accept this becomes "&lt;count&gt; &lt;selected label&gt;",
		/// for example "3 " followed by BtnRPsSelected.
		/// </summary>
		private string _AddRPText = AppResources.BtnAddResponsibleParties;
		public string AddRPText
		{
			get => _AddRPText;
			set => SetProperty(ref _AddRPText, value);
		}

		/// <summary>
		/// Selected parties in the form "id~label" joined by "^", for example "12~North
		/// Crew^34~East Crew", with "" meaning none. Membership is tested by substring search, both
		/// with and without a leading "^".
		/// </summary>
		private string SelectedSubContractorList = "";

		/// <summary>
		/// AdminIsVisible, ProcoreIsVisible and PlanGridIsVisible are reset to false at the start
		/// of LoadAdmins. They are raised only from the admins the server returns.
		/// </summary>
		private bool _AdminIsVisible = false;
		public bool AdminIsVisible
		{
			get => _AdminIsVisible;
			set => SetProperty(ref _AdminIsVisible, value);
		}

		private bool _ProcoreIsVisible = false;
		public bool ProcoreIsVisible
		{
			get => _ProcoreIsVisible;
			set => SetProperty(ref _ProcoreIsVisible, value);
		}

		private bool _PlanGridIsVisible = false;
		public bool PlanGridIsVisible
		{
			get => _PlanGridIsVisible;
			set => SetProperty(ref _PlanGridIsVisible, value);
		}

		private string _AdminHeader = "";
		public string AdminHeader
		{
			get => _AdminHeader;
			set => SetProperty(ref _AdminHeader, value);
		}

		private DropDownListItem _SelectedAdmin;
		public DropDownListItem SelectedAdmin
		{
			get => _SelectedAdmin;
			set => SetProperty(ref _SelectedAdmin, value);
		}

		public ObservableCollection<DropDownListItem> AdminList { get; }

		private string _ProcoreCompanyHeader = "";
		public string ProcoreCompanyHeader
		{
			get => _ProcoreCompanyHeader;
			set => SetProperty(ref _ProcoreCompanyHeader, value);
		}

		/// <summary>
		/// Company id taken from the fourth part of a saved Procore project string.
		/// LoadProcoreCompanies preselects it.
		/// </summary>
		private string _SelProcoreCompany = "";
		public string SelProcoreCompany
		{
			get => _SelProcoreCompany;
			set => SetProperty(ref _SelProcoreCompany, value);
		}

		private DropDownListItem _SelectedProcoreCompany;
		public DropDownListItem SelectedProcoreCompany
		{
			get => _SelectedProcoreCompany;
			set => SetProperty(ref _SelectedProcoreCompany, value);
		}

		public ObservableCollection<DropDownListItem> ProcoreCompanyList { get; }

		private string _ProcoreProjectHeader = "";
		public string ProcoreProjectHeader
		{
			get => _ProcoreProjectHeader;
			set => SetProperty(ref _ProcoreProjectHeader, value);
		}

		/// <summary>
		/// Project id taken from the second part of the saved project string. The PlanGrid and
		/// Procore project loaders both preselect it.
		/// </summary>
		private string _SelectedProject = "";
		public string SelectedProject
		{
			get => _SelectedProject;
			set => SetProperty(ref _SelectedProject, value);
		}

		private DropDownListItem _SelectedProcoreProject;
		public DropDownListItem SelectedProcoreProject
		{
			get => _SelectedProcoreProject;
			set => SetProperty(ref _SelectedProcoreProject, value);
		}

		public ObservableCollection<DropDownListItem> ProcoreProjectList { get; }

		private string _PlanGridProjectHeader;
		public string PlanGridProjectHeader
		{
			get => _PlanGridProjectHeader;
			set => SetProperty(ref _PlanGridProjectHeader, value);
		}

		private DropDownListItem _SelectedPlanGridProject;
		public DropDownListItem SelectedPlanGridProject
		{
			get => _SelectedPlanGridProject;
			set => SetProperty(ref _SelectedPlanGridProject, value);
		}

		public ObservableCollection<DropDownListItem> PlanGridProjectList { get; }

		/// <summary>
		/// Combined integration string saved on the job. PlanGrid uses "admin~project id~project
		/// name". Procore adds "~company id~company name".
		/// </summary>
		private string PlanGridProject = "";

		/// <summary>
		/// The text "null" is inserted unquoted into the jobcomments UPDATE, so an empty count is
		/// stored as SQL NULL rather than as an empty string.
		/// </summary>
		private string EEs = "null";
		private string cons = "null";
		private string defaultInputMode = "";
		/// <summary>
		/// Read from the loaded job and written back unchanged in both the server payload and the
		/// local row.
		/// </summary>
		private string defaultReportType = "";
		private string reportType = "";
		private bool _DeleteIsVisible = true;
		/// <summary>
		/// "Y" or "N" flags taken from the admin records in LoadAdmins. They select which project
		/// path is loaded and which string format UpdateInspection builds.
		/// </summary>
		private string usePlanGrid = "N";
		private string useProcore = "N";

		private string AdHocInspectionTypeValue = "";
		private string AdHocChecklistValue = "";

		public Command CreateInspectionCommand { get; }
		public Command DeleteInspectionCommand { get; }
		public Command CancelInspectionCommand { get; }


		public bool DeleteIsVisible
		{
			get => _DeleteIsVisible;
			set => SetProperty(ref _DeleteIsVisible, value);
		}

		#region RP STACK ONE VARIABLES

		/// <summary>
		/// First RP panel: the current selection, each item checked. Unchecking an item and
		/// accepting removes it from SelectedSubContractorList.
		/// </summary>
		private bool _RPStackOneIsVisible;
		public bool RPStackOneIsVisible
		{
			get => _RPStackOneIsVisible;
			set => SetProperty(ref _RPStackOneIsVisible, value);
		}

		public Command AddMoreRPsCommand { get; }
		public Command RemoveRPsCommand { get; }

		public ObservableCollection<CheckboxListItem> CurrentRPList { get; }
		public IList<object> CurrentSelectedRPList { get; }

		public Command AcceptCurrentRPsCommand { get; }

		#endregion

		#region RP STACK TWO VARIABLES

		/// <summary>
		/// Second RP panel: parties found by search that are not already selected. Checking items
		/// and accepting adds them.
		/// </summary>
		private bool _RPStackTwoIsVisible;
		public bool RPStackTwoIsVisible
		{
			get => _RPStackTwoIsVisible;
			set => SetProperty(ref _RPStackTwoIsVisible, value);
		}

		private string _RPSearch;
		public string RPSearch
		{
			get => _RPSearch;
			set => SetProperty(ref _RPSearch, value);
		}

		/// <summary>
		/// Toggles between the select-all and remove-all labels. SelectAllRPs uses the current text
		/// to decide which action to take.
		/// </summary>
		private string _RPSelectAllRemoveAllText = AppResources.BtnSelectAll;
		public string RPSelectAllRemoveAllText
		{
			get => _RPSelectAllRemoveAllText;
			set => SetProperty(ref _RPSelectAllRemoveAllText, value);
		}

		/// <summary>
		/// Rebuilt by every LoadRPs call, so checks made before a new search are lost.
		/// </summary>
		public ObservableCollection<CheckboxListItem> AvailableRPList { get; }
		public IList<object> AvailableSelectedRPList { get; }

		public Command RPSearchCommand { get; }

		public Command RPSelectAllCommand { get; }

		public Command AcceptNewRPsCommand { get; }

		#endregion

		#endregion



		#region CONSTRUCTOR

		/// <summary>
		/// The services passed in are optional. A null argument is resolved from the Splat locator,
		/// and the variables and dialog services always come from the locator.
		/// </summary>
		public EditInspectionViewModel(
			IRestService service,
			IRoutingService routing)
			: base(routing)
		{

			_Service = service ?? Locator.Current.GetService<IRestService>();
			_Routing = routing ?? Locator.Current.GetService<IRoutingService>();
			_Variables = Locator.Current.GetService<IVariables>();
			_DialogService = Locator.Current.GetService<IDialogService>();

			

			// Date becomes today at midnight, and subtracting it from now leaves the time of day
			// for Time.
			Date = DateTime.Now.Date;
			Time = DateTime.Now - Date;

			CompanyList = new ObservableCollection<DropDownListItem>();
			UDDDOneList = new ObservableCollection<DropDownListItem>();
			UDDDTwoList = new ObservableCollection<DropDownListItem>();

			FilterCustomerCommand = new Command(async () => await LoadCustomerList());

			AdminList = new ObservableCollection<DropDownListItem>();
			ProcoreCompanyList = new ObservableCollection<DropDownListItem>();
			ProcoreProjectList = new ObservableCollection<DropDownListItem>();
			PlanGridProjectList = new ObservableCollection<DropDownListItem>();

			// Passing true makes an empty selection open the add panel straight away instead of an
			// empty current-party panel.
			AddRPCommand = new Command(async () => await ShowSelectedRPs(true));

			// BUTTONS
			CreateInspectionCommand = new Command(async () => await CreateInspection());
			DeleteInspectionCommand = new Command(async () => await DeleteInspection());
			CancelInspectionCommand = new Command(async () => await CancelInspection());

			// RP STACK ONE COMMANDS
			CurrentRPList = new ObservableCollection<CheckboxListItem>();
			CurrentSelectedRPList = new List<object>();

			AddMoreRPsCommand = new Command(async () => await AddMoreRPs());
			RemoveRPsCommand = new Command(async () => await RemoveRPs());

			AcceptCurrentRPsCommand = new Command(async () => await AcceptRPs());

			// RP STACK TWO COMMANDS
			AvailableRPList = new ObservableCollection<CheckboxListItem>();
			AvailableSelectedRPList = new List<object>();

			RPSearchCommand = new Command(async () => await SearchRPs());

			RPSelectAllCommand = new Command(async () => await SelectAllRPs());

			AcceptNewRPsCommand = new Command(async () => await AcceptNewRPs());
		}
		/// <summary>
		/// Used when the page creates the view model without arguments. Both services then come
		/// from the locator.
		/// </summary>
		public EditInspectionViewModel() : this(null, null)
		{
		}
		#endregion

		#region METHODS

		#region API CALLS

		/// <summary>
		/// Posts uuid, userid and jobid to getjob and returns the deserialized records. On any
		/// failure it shows the jobs error alert and returns null, which LoadJob treats as "stop
		/// loading".
		/// </summary>
		private async Task<List<wsJobs>> TryToGetJob()
		{
			try
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["userid"] = _Variables.Userid;
				dict["jobid"] = _Variables.CurrentJobId;
				var response = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getjob", dict);
				// Removes "/g" and "amp;" from the raw reply before parsing, so an encoded "A
				// &amp; B" arrives as "A & B".
				response = response.Replace("/g", "").Replace("amp;", "");
				List<wsJobs> jobsRecords = JsonConvert.DeserializeObject<List<wsJobs>>(response);

				return jobsRecords;
			}
			catch
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle,AppResources.JobsErrorMsg, AppResources.BtnOkay);
			}

			return null;
		}

		/// <summary>
		/// Returns the account's integration admins, or null after an alert. LoadAdmins reads
		/// usePlanGrid and useProcore from these records.
		/// </summary>
		private async Task<List<admin>> TryToGetPlangridAdmins()
		{
			try
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["userid"] = _Variables.Userid;
				dict["accountid"] = _Variables.AccountID.ToString();

				string response = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getPlanGridAdmins", dict);
				List<admin> planGridAdmins = null;
				planGridAdmins = JsonConvert.DeserializeObject<List<admin>>(response);

				response.Replace("/g", "");

				return planGridAdmins;
			}
			catch
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PlangridInfoErrorMsg, AppResources.BtnOkay);
			}
			return null;
		}

		/// <summary>
		/// Reads SelectedAdmin.Value inside the try, so a null admin surfaces as the error alert
		/// and a null result. LoadProcoreCompanies checks for null before calling.
		/// </summary>
		private async Task<List<planGridProject>> TryToGetProcoreCompanies()
		{
			try
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["userid"] = _Variables.Userid;
				dict["accountid"] = _Variables.AccountID.ToString();
				dict["adminId"] = SelectedAdmin.Value;

				string response = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getProcoreCompanies", dict);
				List<planGridProject> planGridProcoreCompanies = null;
				planGridProcoreCompanies = JsonConvert.DeserializeObject<List<planGridProject>>(response);

				response.Replace("/g", "");

				return planGridProcoreCompanies;
			}
			catch
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ProcoreInfoErrorMsg, AppResources.BtnOkay);
			}
			return null;
		}

		/// <summary>
		/// Needs both SelectedAdmin and SelectedProcoreCompany. LoadProcoreProjects calls it only
		/// when both are set.
		/// </summary>
		private async Task<List<planGridProject>> TryToGetProcoreProjects()
		{
			try
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["userid"] = _Variables.Userid;
				dict["accountid"] = _Variables.AccountID.ToString();
				dict["adminId"] = SelectedAdmin.Value;
				dict["companyId"] = SelectedProcoreCompany.Value;

				string response = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getProcoreProjects", dict);
				List<planGridProject> planGridProjectList = null;
				planGridProjectList = JsonConvert.DeserializeObject<List<planGridProject>>(response);

				response.Replace("/g", "");

				return planGridProjectList;
			}
			catch
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ProcoreProjectsErrorMsg, AppResources.BtnOkay);
			}
			return null;
		}

		/// <summary>
		/// Same request as the Procore company call but to getPlanGridProjects, keyed only by the
		/// selected admin.
		/// </summary>
		private async Task<List<planGridProject>> TryToGetPlanGridProjects()
		{
			try
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["userid"] = _Variables.Userid;
				dict["accountid"] = _Variables.AccountID.ToString();
				dict["adminId"] = SelectedAdmin.Value;

				string response = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getPlanGridProjects", dict);
				List<planGridProject> planGridProjectList = null;
				planGridProjectList = JsonConvert.DeserializeObject<List<planGridProject>>(response);

				response.Replace("/g", "");

				return planGridProjectList;
			}
			catch
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PlanGridProjectsErrorMsg, AppResources.BtnOkay);
			}
			return null;
		}

		/// <summary>
		/// Returns the raw delete reply with line breaks and "/g" removed, or null after an alert.
		/// DeleteInspection looks for "ok" in it.
		/// </summary>
		private async Task<string> TryToDeleteJob()
		{
			try
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["userid"] = _Variables.Userid;
				dict["syskey"] = "SYSKEY_PLACEHOLDER";
				dict["jobid"] = _Variables.CurrentJobId;

				var response = (await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/deletejob", dict)).Replace("\r\n", "").Replace("/g", "");

				return response;
			}
			catch
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.DeleteJobErrorMsg, AppResources.BtnOkay);
			}
			return null;
		}

		/// <summary>
		/// Sends the job as a one-element JSON array in jsonObj. The reply is stripped of line
		/// breaks, quotes and "/g", so "\"4821\"" becomes 4821, which UpdateInspection then tests
		/// for being all digits.
		/// </summary>
		private async Task<string> TryToUpdateJob(UpdateJob updateJob)
		{
			try
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["jobid"] = _Variables.CurrentJobId.ToString();
				dict["userid"] = _Variables.Userid;
				dict["syskey"] = "SYSKEY_PLACEHOLDER";
				dict["jsonObj"] = JsonConvert.SerializeObject(new List<UpdateJob>() { updateJob });

				string requestUri = "/loginserv.asmx/updatejob";

				HttpResponseMessage response = await _Service.PostAsync(_Variables.GetServerDomain() + requestUri, new FormUrlEncodedContent(dict));

				var content = (await _Service.GetJsonString(response)).Replace("\r\n", "").Replace("\"", "").Replace("/g", "");

				return content;
			}
			catch
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UpdateJobErrorMsg, AppResources.BtnOkay);
			}
			return null;
		}

		/// <summary>
		/// Posts the comment fields in the same one-element array form. The reply is not read, so
		/// only an exception triggers the alert.
		/// </summary>
		private async Task UpdateJobComments(UpdateJobComments updateJobComments)
		{
			try
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["jobid"] = _Variables.CurrentJobId.ToString();
				dict["userid"] = _Variables.Userid;
				dict["syskey"] = "SYSKEY_PLACEHOLDER";
				dict["jsonObj"] = JsonConvert.SerializeObject(new List<UpdateJobComments>() { updateJobComments });

				string requestUri = "/loginserv.asmx/updatejobcomments";

				await _Service.PostAsync(_Variables.GetServerDomain() + requestUri, new FormUrlEncodedContent(dict));
			}
			catch
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UpdateJobErrorMsg, AppResources.BtnOkay);
			}
		}

		/// <summary>
		/// Sends only the party ids, comma-joined, to updaterespparty. The shared context adopts
		/// the new list only after the post completes without throwing.
		/// </summary>
		private async Task TryToSaveInspectionRPs(string jobId)
		{
			bool _Error = false;
			try
			{
				// For example, "12~North Crew^34~East Crew" gives "12,34". An empty selection
				// splits into one empty entry and sends an empty rpList.
				string[] rpArray = SelectedSubContractorList.Split('^');

				string rpList = "";

				foreach (string rp in rpArray)
				{
					if (rpList == "")
					{
						rpList += rp.Split('~')[0];
					}
					else
					{
						rpList += "," + rp.Split('~')[0];
					}
				}

				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict["uuid"] = _Variables.UUID;
				dict["jobid"] = jobId;
				dict["userid"] = _Variables.Userid;
				dict["rpList"] = rpList;

				await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updaterespparty", new FormUrlEncodedContent(dict));

				_Variables.CurrentSubContractors = SelectedSubContractorList;
			}
			catch
			{
				_Error = true;
			}

			// The alert is shown after the catch block, so it appears once for any failure in
			// building or posting the list.
			if (_Error == true)
			{
				await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.SaveInspectionRPsErrorMsg, AppResources.BtnOkay);
			}
		}

		#endregion

		#region METHODS

		/// <summary>
		/// Runs each time the page appears. It sets IsBusy and initialLoad so that admin changes
		/// made while loading do not start their own project reloads.
		/// </summary>
		protected override async Task OnPageAppearing()
		{
			try
			{
				IsBusy = true;
				initialLoad = true;

				Company = AppResources.LblCompany + ": " + _Variables.CurrentCompany;
				Inspection = AppResources.LblInspectionName + ": " + _Variables.CurrentJobName;
				InspectionDate = AppResources.LblInspDate + ": " + _Variables.DueDate;
				PlanName = AppResources.LblSitePlan + ": " + _Variables.CurrentPlanName;
				InspectionName = _Variables.CurrentJobName;

				

				// Account settings and customers must load before LoadJob, because the job's
				// dropdown values and customer id are matched against UDDDOneList, UDDDTwoList and
				// CompanyList.
				await LoadAccountSettings();
				await LoadCustomerList();

				if (_Variables.CurrentPlanName != "" && _Variables.SelectedApp == 1)
				{
					IsSitePlan = true;
				}
				else
				{
					IsSitePlan = false;
				}

				if (_Variables.UserType == "f")
				{
					IsFullUser = true;
				}
				else
				{
					IsFullUser = false;

				}

				// Admins, and with them the integration lists and flags, are loaded only when
				// SelectedApp is not 1 and the job is online. Otherwise usePlanGrid and useProcore
				// keep their "N" defaults.
				if (_Variables.SelectedApp != 1)
				{
					if (_Variables.JobStat == "online")
					{
						HeaderImg = "safety_reports_logo.png";
						OnlineIsVisible = true;
						await LoadAdmins();
					}
					else
					{
						HeaderImg = "safety_reports_logo_red.png";
						OnlineIsVisible = false;
					}
				}

				// Delete is offered only to a full user on an online job. DeleteInspection itself
				// does not recheck either condition.
				if (_Variables.UserType == "f" && _Variables.JobStat == "online")
				{
					DeleteIsVisible = true;
				}
				else
				{
					DeleteIsVisible = false;
				}

				
				// LoadJob comes after LoadAdmins so that AdminList and the usePlanGrid and
				// useProcore flags are ready when it parses the saved project string.
				await LoadJob();

				await ShouldShowRPs();

				initialLoad = false;

				IsBusy = false;
			}
			catch (Exception)
			{
				IsBusy = false;
			}

		}

		/// <summary>
		/// Reads every accountSettings row. Each row overwrites the headers and visibility flags,
		/// so the last row wins, while the dropdown lists accumulate entries from all rows.
		/// </summary>
		private async Task LoadAccountSettings()
		{
			string selectQuery = "SELECT * FROM accountSettings";

			DropDownListItem monValues = new DropDownListItem();
			DropDownListItem mtnValues = new DropDownListItem();


			List<accountSettings> accountSettingsObj = await App.Database.QueryAccountSettingsTable(selectQuery);

			monValues = new DropDownListItem();

			if (accountSettingsObj.Count == 0)
			{
				AccountSettings = false;
			}
			else
			{
				AccountSettings = true;
			}

			// Each setting is applied in turn, and a later row replaces the headers and flags set
			// by an earlier one.
			foreach (accountSettings itemResult in accountSettingsObj)
			{

				if (itemResult.mon != "" && itemResult.mon != null && itemResult.mon != "Undefined")
				{
					UDDDOneHeader = itemResult.mon;
					UDDDOneIsVisible = true;
				}
				else
				{
					UDDDOneIsVisible = false;
				}

				if (itemResult.mtn != "" && itemResult.mtn != null && itemResult.mtn != "Undefined")
				{
					UDDDTwoHeader = itemResult.mtn;
					UDDDTwoIsVisible = true;
				}
				else
				{
					UDDDTwoIsVisible = false;
				}

				if (itemResult.fOne != "" && itemResult.fOne != null)
				{
					// A header containing "Project Manager" is replaced by the localized resource.
					// Any other text is shown as it is, and fTwo and fThree follow the same
					// pattern.
					UDFOneHeader = (itemResult.fOne.Contains("Project Manager") ? SafetyReports.Resources.AppResources.DdlProjectManager : itemResult.fOne);
					UDFOneIsVisible = true;
				}
				else
				{
					UDFOneIsVisible = false;
				}

				if (itemResult.fTwo != "" && itemResult.fTwo != null)
				{
					UDFTwoHeader = (itemResult.fTwo.Contains("Dept. Manager") ? SafetyReports.Resources.AppResources.DdlDeptManager : itemResult.fTwo);
					UDFTwoIsVisible = true;
				}
				else
				{
					UDFTwoIsVisible = false;
				}

				if (itemResult.fThree != "" && itemResult.fThree != null)
				{
					UDFThreeHeader = (itemResult.fThree.Contains("Constr. Manager") ? SafetyReports.Resources.AppResources.DdlConstrManager : itemResult.fThree); ;
					UDFThreeIsVisible = true;
				}
				else
				{
					UDFThreeIsVisible = false;
				}

				// Options are split on "~", and an option ending in "^N" is dropped. For example,
				// "Daily~Weekly^N~Monthly^Y" yields Daily and Monthly.
				if (itemResult.mov != "")
				{
					string[] movArr = itemResult.mov.Split('~');

					foreach (string item in movArr)
					{
						monValues = new DropDownListItem();

						int valid = 1;

						// Only the part before "^" becomes the Value, so a "^Y" suffix never
						// appears in the list.
						if (item.IndexOf("^") > -1)
						{
							monValues.Value = item.Split('^')[0];
							if (item.Split('^')[1] == "N")
							{
								valid = 0;
							}
						}
						else
						{
							monValues.Value = item;
						}

						if (valid == 1)
						{
							monValues.Text = monValues.Value;

							// The stored value stays "*None*" so saved selections still match.
							// Only the displayed text is localized for non-English users.
							if(monValues.Text == "*None*" && !(_Variables.IsEnglish()))
                            {
								monValues.Text = AppResources.DdlItemNone;
                            }

							UDDDOneList.Add(monValues);
						}
					}
				}

				if (itemResult.mtv != "")
				{
					string[] mtvArr = itemResult.mtv.Split('~');

					foreach (string item in mtvArr)
					{
						mtnValues = new DropDownListItem();

						int valid = 1;

						if (item.IndexOf("^") > -1)
						{
							mtnValues.Value = item.Split('^')[0];
							if (item.Split('^')[1] == "N")
							{
								valid = 0;
							}
						}
						else
						{
							mtnValues.Value = item;
						}

						if (valid == 1)
						{
							mtnValues.Text = mtnValues.Value;

							if (mtnValues.Text == "*None*" && !(_Variables.IsEnglish()))
							{
								mtnValues.Text = AppResources.DdlItemNone;
							}

							UDDDTwoList.Add(mtnValues);
						}
					}
				}

				// An asterisk is added only for the exact text "True"; any other value gives the
				// plain label.
				if (itemResult.rdiv == "True")
				{
					DivisionHeader = "*" + SafetyReports.Resources.AppResources.LblDivision;
				}
				else
				{
					DivisionHeader = SafetyReports.Resources.AppResources.LblDivision;
				}

				if (itemResult.rl == "True")
				{
					LocationHeader = "*" + SafetyReports.Resources.AppResources.LblLocationDescription;
				}
				else
				{
					LocationHeader = SafetyReports.Resources.AppResources.LblLocationDescription;
				}

				if (itemResult.rsc == "True")
				{
					ContactHeader = "*" + SafetyReports.Resources.AppResources.LblSiteContact;
				}
				else
				{
					ContactHeader = SafetyReports.Resources.AppResources.LblSiteContact;
				}

				if (itemResult.rpt == "True")
				{
					PositionTitleHeader = "*" + SafetyReports.Resources.AppResources.LblPositionTitle;
				}
				else
				{
					PositionTitleHeader = SafetyReports.Resources.AppResources.LblPositionTitle;
				}

				if (itemResult.rgc == "True")
				{
					ContractorHeader = "*" + SafetyReports.Resources.AppResources.LblContractor;
				}
				else
				{
					ContractorHeader = SafetyReports.Resources.AppResources.LblContractor;
				}

				if (itemResult.rdesc == "True")
				{
					DescOfWorkHeader = "*" + SafetyReports.Resources.AppResources.LblDescriptionScopeWork;
				}
				else
				{
					DescOfWorkHeader = SafetyReports.Resources.AppResources.LblDescriptionScopeWork;
				}

				if (itemResult.cgf == "Y")
				{
					CanFilterCustomers = true;
				}
				else
				{
					CanFilterCustomers = false;
				}

				// Copied from the last row. LoadRPs reads it to choose between the excludes and
				// includes queries.
				subContractorInclude = itemResult.sci;
			}
		}

		/// <summary>
		/// Fills the current party list from shared context, then loads the job fields from the
		/// server when online or from the local jobs and jobcomments tables when offline.
		/// </summary>
		private async Task LoadJob()
        {
			SelectedSubContractorList = _Variables.CurrentSubContractors;

			if (SelectedSubContractorList != "")
			{
				string[] subContractorArr = SelectedSubContractorList.Split('^');

				foreach (string entry in subContractorArr)
				{
					// Empty entries are skipped because removals can leave a leading or doubled
					// "^". For example, removing "5~A" from "5~A^7~B" leaves "^7~B".
					if (entry != "")
					{
						string[] entryArr = entry.Split('~');
						CurrentRPList.Add(
							new CheckboxListItem
							{
								Color = CheckboxColor.Default,
								Value = entryArr[0],
								Label = entryArr[1],
								IsChecked = true
							}
						);
					}
				}
			}

            int rPCount = CurrentRPList.Count;

			// The count shown comes from the entries parsed above, before any job data is fetched.
			AddRPText = rPCount.ToString() + " " + AppResources.BtnRPsSelected;

			if (_Variables.JobStat == "online")
			{
				List<wsJobs> jobsRecords = await TryToGetJob();

				// A null result means an alert was already shown. The fields keep whatever values
				// they had.
				if (jobsRecords == null)
				{
					return;
				}

				foreach (var job in jobsRecords)
				{

					reportType = job.rt;

					CustomerId = job.cu;
					// This is null when the saved customer is not in CompanyList, for example when
					// a filter hid it. CustomerId still keeps the id for saving.
					SelectedCompany = CompanyList.FirstOrDefault(x => x.Value == job.cu);

					InspectionName = job.n;
					// The due date is parsed with the current culture and only the date part is
					// kept.
					Date = DateTime.Parse(job.dd).Date;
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
					// An empty count sets EEs to the text "null", so a later save writes SQL NULL.
					// The visible field is left empty.
					if (job.ne == "")
					{
						EEs = "null";
						EmployeesOnSite = "";
					}
					else
					{
						EEs = job.ne;
						EmployeesOnSite = job.ne;
					}
					if (job.nc == "")
					{
						cons = "null";
						ContractorsOnSite = "";
					}
					else
					{
						cons = job.nc;
						ContractorsOnSite = job.nc;
					}

					PlanGridProject = job.pgp;

					// The saved string is split on "~". Part 0 is the admin id, part 1 the project
					// id, and part 3 the Procore company id.
					if (PlanGridProject != "")
					{
						string[] planGridProjectParts = PlanGridProject.Split('~');

						if (usePlanGrid == "Y")
						{
							SelectedProject = planGridProjectParts[1];
							SelectedAdmin = AdminList.FirstOrDefault(x => x.Value == planGridProjectParts[0]);
							// SelectedAdmin is set while initialLoad is true, so the change
							// handler skips its reload. That is why the projects are loaded
							// explicitly here.
							await LoadPlanGridProjects();
						}

						if (useProcore == "Y")
						{
							SelProcoreCompany = planGridProjectParts[3];
							SelectedProject = planGridProjectParts[1];
							// This matches only if the project list is already filled. Otherwise
							// LoadProcoreProjects preselects SelectedProject once the company is
							// chosen.
							if (SelectedProject != "" && ProcoreProjectList.Count > 0)
							{
								SelectedProcoreProject = ProcoreProjectList.FirstOrDefault(x => x.Value == SelectedProject);
							}
							SelectedAdmin = AdminList.FirstOrDefault(x => x.Value == planGridProjectParts[0]);
							// LoadProcoreCompanies preselects SelProcoreCompany. The
							// SelectedProcoreCompany branch of OnPropertyChanged is not held back
							// by initialLoad, so it then loads the projects.
							await LoadProcoreCompanies();
						}
					}

				}
			}
			else
			{
				// Offline jobs are read from the local jobs row with the job id bound as a
				// parameter. The comment fields come from jobcomments below.
				List<jobs> jobsRecords = await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE j = ?", _Variables.CurrentJobId.ToString());
				foreach (var job in jobsRecords)
				{
					reportType = job.r;

					CustomerId = job.ci.ToString();
					SelectedCompany = CompanyList.FirstOrDefault(x => x.Value == job.ci.ToString());

					InspectionName = job.n;
					Date = DateTime.Parse(job.dd).Date;
					Location = job.l;
					Division = job.dv;
					Contact = job.c;
					PositionTitle = job.p;
					Contractor = job.g;

					DescOfWork = job.d;

					PlanGridProject = job.pgp;
				}

				List<jobcomments> jobCommentsRecords = await App.Database.QueryJobsCommentsTable("SELECT * FROM jobcomments WHERE j = ?", _Variables.CurrentJobId.ToString());

				foreach (var jobComments in jobCommentsRecords)
				{
					UDFOne = jobComments.pm;
					UDFTwo = jobComments.dm;
					UDFThree = jobComments.cm;

					ClosingComments = jobComments.cc;

					// The local counts are stored as numbers and turned into text here. Unlike the
					// online branch, empty values are not mapped to "null".
					EEs = jobComments.ne.ToString();
					cons = jobComments.nc.ToString();

					EmployeesOnSite = jobComments.ne.ToString();
					ContractorsOnSite = jobComments.nc.ToString();

					SelectedUDDDOne = UDDDOneList.FirstOrDefault(x => x.Value == jobComments.mo);
					SelectedUDDDTwo = UDDDTwoList.FirstOrDefault(x => x.Value == jobComments.mt);
				}
			}

		}

		/// <summary>
		/// Clears and refills CompanyList from the local company table. Names are HTML-decoded for
		/// display, and the numeric id becomes the item Value.
		/// </summary>
		private async Task LoadCustomerList()
		{
			CompanyList.Clear();

			List<company> companyRecords;

			if (CustomerFilterText == "")
			{
				companyRecords = await App.Database.QueryCompanyTable("SELECT * FROM company");
			}
			else
			{
				// The filter text is bound as a parameter inside a "%...%" pattern, so it matches
				// anywhere in the name.
				companyRecords = await App.Database.QueryCompanyTable("SELECT * FROM company WHERE n LIKE ?", "%" + CustomerFilterText + "%");
			}

			DropDownListItem customerItem = new DropDownListItem();

			foreach (company item in companyRecords)
			{
				customerItem = new DropDownListItem();
				customerItem.Value = item.i.ToString();
				customerItem.Text = WebUtility.HtmlDecode(item.n);

				CompanyList.Add(customerItem);
			}
		}


		/// <summary>
		/// Rebuilds AdminList from the server and derives which integration panels to show. It then
		/// loads the first admin's projects or companies.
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
				List<admin> planGridAdmins = await TryToGetPlangridAdmins();

				// On a failed call the alert has already been shown, and all three panels stay
				// hidden from the reset above.
				if (planGridAdmins == null)
				{
					return;
				}

				usePlanGrid = "N";
				useProcore = "N";

				if (planGridAdmins != null)
				{
					foreach (admin item in planGridAdmins)
					{
						DropDownListItem planGridAdmin = new DropDownListItem();
						planGridAdmin.Value = item.i;
						planGridAdmin.Text = item.n;

						AdminList.Add(planGridAdmin);

						// Each admin overwrites both flags, so the values from the last admin
						// record decide the mode for the whole page.
						usePlanGrid = item.usePlanGrid;
						useProcore = item.useProcore;
					}

					// Because && binds tighter than ||, the admin picker shows when there is more
					// than one admin and usePlanGrid is "Y", or whenever useProcore is "Y".
					if (planGridAdmins.Count > 1 && usePlanGrid == "Y" || useProcore == "Y")
					{
						AdminIsVisible = true;

						if (usePlanGrid == "Y")
						{
							AdminHeader = AppResources.LblPlanGridAdmin;
						}

						// When both flags are "Y", this assignment runs last, so the Procore
						// header wins.
						if (useProcore == "Y")
						{
							AdminHeader = AppResources.LblProcoreAdmin;
						}
					}

					if (planGridAdmins.Count >= 1 && usePlanGrid == "Y")
					{
						PlanGridIsVisible = true;
					}

					if (planGridAdmins.Count >= 1 && useProcore == "Y")
					{
						ProcoreIsVisible = true;
					}

					// The first admin is selected by default. During page load the change handler
					// skips this because initialLoad is set, so the loaders are called directly
					// below.
					SelectedAdmin = AdminList.FirstOrDefault();

					if (usePlanGrid == "Y")
					{
						await LoadPlanGridProjects();
					}

					if (useProcore == "Y")
					{
						await LoadProcoreCompanies();
					}
				}
			}
		}

		/// <summary>
		/// True only between the start and end of OnPageAppearing. It stops the SelectedAdmin
		/// change handler from reloading projects while the page fills itself.
		/// </summary>
		private bool initialLoad = false;

		/// <summary>
		/// Reacts to change notifications for SelectedAdmin and SelectedProcoreCompany by reloading
		/// the dependent lists. Being async void, the awaited loads finish after the notifying
		/// setter has returned.
		/// </summary>
		protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == "SelectedAdmin" && !initialLoad)
			{
				IsBusy = true;

				// PlanGrid takes priority. The Procore companies reload only when usePlanGrid is
				// not "Y".
				if (usePlanGrid == "Y" )
				{
					await LoadPlanGridProjects();
				}
				else if (useProcore == "Y")
				{
					await LoadProcoreCompanies();
				}

				IsBusy = false;
			}
			else if (propertyName == "SelectedProcoreCompany")
			{
				IsBusy = true;

				// The selection can be null, for example when FirstOrDefault found no match. In
				// that case no project request is made.
				if (SelectedProcoreCompany != null)
				{
					await LoadProcoreProjects();
				}

				IsBusy = false;
			}
		}

		/// <summary>
		/// Refills ProcoreCompanyList for the selected admin. It then selects the saved company
		/// when one is known, or the first company otherwise.
		/// </summary>
		private async Task LoadProcoreCompanies()
		{
			if (ProcoreCompanyList.Count > 0)
			{
				ProcoreCompanyList.Clear();
			}

			if (SelectedAdmin != null)
			{
				List<planGridProject> procoreCompanyList = await TryToGetProcoreCompanies();

				if (procoreCompanyList != null)
				{
					foreach (planGridProject item in procoreCompanyList)
					{
						DropDownListItem procoreCompanyItem = new DropDownListItem();
						procoreCompanyItem.Value = item.i;
						procoreCompanyItem.Text = item.n;

						ProcoreCompanyList.Add(procoreCompanyItem);
					}

					if (SelProcoreCompany != "")
					{
						// This is null when the saved company id is no longer returned, which
						// leaves the project list unloaded.
						SelectedProcoreCompany = ProcoreCompanyList.FirstOrDefault(x => x.Value == SelProcoreCompany);
					}
					else
					{
						SelectedProcoreCompany = ProcoreCompanyList.FirstOrDefault();
					}

				}
			}
		}

		/// <summary>
		/// Refills ProcoreProjectList. It preselects only when a saved project id exists, so a new
		/// choice starts with no project selected.
		/// </summary>
		private async Task LoadProcoreProjects()
		{
			if (ProcoreProjectList.Count > 0)
			{
				ProcoreProjectList.Clear();
			}

			if (SelectedAdmin != null && SelectedProcoreCompany != null)
			{
				List<planGridProject> procoreProjectList = await TryToGetProcoreProjects();

				if (procoreProjectList != null)
				{
					foreach (planGridProject item in procoreProjectList)
					{
						DropDownListItem planGridProjectItem = new DropDownListItem();
						planGridProjectItem.Value = item.i;
						planGridProjectItem.Text = item.n;

						ProcoreProjectList.Add(planGridProjectItem);
					}

					if (SelectedProject != "")
					{
						SelectedProcoreProject = ProcoreProjectList.FirstOrDefault(x => x.Value == SelectedProject);
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as the Procore project loader, but keyed only by the selected admin.
		/// </summary>
		private async Task LoadPlanGridProjects()
		{
			if (PlanGridProjectList.Count > 0)
			{
				PlanGridProjectList.Clear();
			}

			if (SelectedAdmin != null)
			{
				List<planGridProject> planGridProjectList = await TryToGetPlanGridProjects();

				if (planGridProjectList != null)
				{
					foreach (planGridProject item in planGridProjectList)
					{
						DropDownListItem planGridProjectItem = new DropDownListItem();
						planGridProjectItem.Value = item.i;
						planGridProjectItem.Text = item.n;

						PlanGridProjectList.Add(planGridProjectItem);
					}

					if (SelectedProject != "")
					{
						SelectedPlanGridProject = PlanGridProjectList.FirstOrDefault(x => x.Value == SelectedProject);
					}
				}
			}
		}

		/// <summary>
		/// Wraps UpdateInspection with the busy indicator. Validation failures return early, yet
		/// still clear IsBusy here.
		/// </summary>
		private async Task CreateInspection()
		{
			IsBusy = true;

			await UpdateInspection();

			IsBusy = false;
		}

		/// <summary>
		/// Asks for confirmation first. A null reply means the delete call failed and its alert was
		/// already shown.
		/// </summary>
		private async Task DeleteInspection()
		{
			if (await Application.Current.MainPage.DisplayAlert(AppResources.DeleteInpsConfirmationTitle, AppResources.DeleteInpsConfirmationMsg, AppResources.BtnDelete, AppResources.BtnCancel))
			{
				string response = await TryToDeleteJob();

				if (response == null)
				{
					return;
				}

				// Success is any reply containing "ok" in any letter case, for example "OK" or
				// "Ok:deleted".
				if (response.ToLower().IndexOf("ok") >= 0)
				{
					// Resets the shared job context, using "-999" as the job id, so other pages no
					// longer point at the deleted job before the modal closes and the first tab
					// shows.
					_Variables.CurrentJobId = "-999";
					_Variables.CurrentJobName = "";
					_Variables.CurrentCompany = "";
					_Variables.CurrentLocation = "";
					_Variables.CurrentJobMode = "";
					_Variables.CurrentJobType = 0;
					_Variables.PerpetualJob = "";
					_Variables.DueDate = "";

					await Application.Current.MainPage.Navigation.PopModalAsync();
					((Application.Current.MainPage as AppShell).CurrentPage as BottomTabsPage).SwitchToTab1();
				}
			}
		}

		private async Task CancelInspection()
		{
			if (await Application.Current.MainPage.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.CancelInspectionMsg, AppResources.BtnOkay, AppResources.BtnCancel))
			{
				await Application.Current.MainPage.Navigation.PopModalAsync();
			}
		}

		/// <summary>
		/// Switches to the first RP panel and rebuilds CurrentRPList from the selection string,
		/// with every item checked.
		/// </summary>
		private async Task ShowSelectedRPs(bool showAvailable)
		{
			// Hides the navigation back button while an RP panel is shown. The panels are left
			// only through their accept commands.
			NavigationPage.SetHasBackButton(Application.Current.MainPage, false);
			MainStackIsVisible = false;
			RPStackOneIsVisible = true;
			RPStackTwoIsVisible = false;

			CurrentRPList.Clear();

			if (SelectedSubContractorList != "")
			{
				string[] subContractorArr = SelectedSubContractorList.Split('^');

				foreach (string entry in subContractorArr)
				{
					if (entry != "")
					{
						string[] entryArr = entry.Split('~');
						CurrentRPList.Add(
							new CheckboxListItem
							{
								Color = CheckboxColor.Default,
								Value = entryArr[0],
								Label = entryArr[1],
								IsChecked = true
							}
						);
					}
				}
			}
			else
			{
				// An empty selection goes straight to the add panel only when asked. AcceptNewRPs
				// passes false so it stays on this panel.
				if (showAvailable)
				{
					await AddMoreRPs();
				}
			}
		}

		private async Task AddMoreRPs()
		{
			NavigationPage.SetHasBackButton(Application.Current.MainPage, false);
			MainStackIsVisible = false;
			RPStackOneIsVisible = false;
			RPStackTwoIsVisible = true;

			// An empty search uses the 50-row limit in LoadRPs, and nothing is preselected.
			await LoadRPs("", false);
		}

		/// <summary>
		/// Clears the selection string and the visible list after confirmation. AddRPText and the
		/// server stay unchanged until a later accept or save.
		/// </summary>
		private async Task RemoveRPs()
		{
			if (await Application.Current.MainPage.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.RemoveRPsMsg, AppResources.BtnRemove, AppResources.BtnCancel))
			{
				SelectedSubContractorList = "";
				CurrentRPList.Clear();
			}
		}

		/// <summary>
		/// Applies the checkboxes of the first panel to SelectedSubContractorList, then returns to
		/// the main panel and updates the count label.
		/// </summary>
		private async Task AcceptRPs()
		{
			MainStackIsVisible = true;
			RPStackOneIsVisible = false;
			RPStackTwoIsVisible = false;

			foreach (CheckboxListItem item in CurrentRPList)
			{
				if (item.IsChecked == true)
				{
					// An entry is appended only when "id~label" is not already present, either at
					// the start or after a "^". The first entry is written without a separator.
					if (SelectedSubContractorList.IndexOf("^" + item.Value + "~" + item.Label) < 0 && SelectedSubContractorList.IndexOf(item.Value + "~" + item.Label) < 0)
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
					// Unchecked items are removed in both forms. For example, unchecking 7 in
					// "5~A^7~B" leaves "5~A".
					if (SelectedSubContractorList.IndexOf("^" + item.Value + "~" + item.Label) >= 0 || SelectedSubContractorList.IndexOf(item.Value + "~" + item.Label) >= 0)
					{
						SelectedSubContractorList = SelectedSubContractorList.Replace("^" + item.Value + "~" + item.Label, "");
						SelectedSubContractorList = SelectedSubContractorList.Replace(item.Value + "~" + item.Label, "");
					}
				}
			}

			// The count comes from the checked items in the panel, not from the resulting string.
			int rPCount = 0;
			foreach (CheckboxListItem item in CurrentRPList)
			{
				if (item.IsChecked == true)
				{
					rPCount++;
				}
			}

			AddRPText = rPCount.ToString() + " " + AppResources.BtnRPsSelected;
		}

		private async Task SearchRPs()
		{
			await LoadRPs(RPSearch, false);
		}

		/// <summary>
		/// The button text decides the action. The list is reloaded with every row checked or
		/// unchecked, and then the label flips.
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

		private async Task ShouldShowRPs()
		{
			List<responsibleParties> RPList = await App.Database.QueryRPTable("SELECT * FROM responsibleParties");

			if (RPList.Count > 0)
			{
				ShowRPs = true;
			}
			else
			{
				ShowRPs = false;
			}
		}

		/// <summary>
		/// Loads candidate parties from the local table into AvailableRPList, leaving out those
		/// already selected.
		/// </summary>
		private async Task LoadRPs(string search, bool selectAll)
		{
			// A search returns up to 1000 rows, and an empty search only the first 50.
			int top = 1000;

			if (search == "")
			{
				top = 50;
			}

			AvailableRPList.Clear();

			List<responsibleParties> RPList = new List<responsibleParties>();

			string query = "";

			if (SelectedCompany != null)
			{
				if (subContractorInclude == "N")
				{
					query = "SELECT i FROM responsiblePartiesCustomerExcludes WHERE c = ?";

					// With a customer and subContractorInclude "N", parties listed for that
					// customer in the excludes table are left out. The other branch keeps only
					// parties in the includes table.
					RPList = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i NOT IN (" + query + ") LIMIT ?", "%" + search + "%", SelectedCompany.Value, top.ToString());
				}
				else
				{
					query = "SELECT i FROM responsiblePartiesCustomerIncludes WHERE c = ?";

					RPList = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i IN (" + query + ") LIMIT ?", "%" + search + "%", SelectedCompany.Value, top.ToString());
				}

			}
			else
			{
				RPList = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? LIMIT ?", "%" + search + "%", top.ToString());
			}

			foreach (responsibleParties item in RPList)
			{
				// The same two-form substring test as AcceptRPs stops selected parties from being
				// offered again.
				if (SelectedSubContractorList.IndexOf("^" + item.i + "~" + item.n) < 0 && SelectedSubContractorList.IndexOf(item.i + "~" + item.n) < 0)
				{
					AvailableRPList.Add(
						new CheckboxListItem
						{
							Color = CheckboxColor.Default,
							Value = item.i,
							Label = item.n,
							IsChecked = selectAll
						}
					);
				}
			}
		}

		/// <summary>
		/// Merges the checked search results into the selection string and removes any unchecked
		/// ones. It then shows the updated current list.
		/// </summary>
		private async Task AcceptNewRPs()
		{
			foreach (CheckboxListItem item in AvailableRPList)
			{
				if (item.IsChecked == true)
				{
					if (SelectedSubContractorList.IndexOf("^" + item.Value + "~" + item.Label) < 0 && SelectedSubContractorList.IndexOf(item.Value + "~" + item.Label) < 0)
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
					// Unchecked rows are removed as well, so running Select all and then
					// unchecking a party leaves it out.
					SelectedSubContractorList = SelectedSubContractorList.Replace("^" + item.Value + "~" + item.Label, "");
					SelectedSubContractorList = SelectedSubContractorList.Replace(item.Value + "~" + item.Label, "");
				}
			}

			await ShowSelectedRPs(false);
		}

		/// <summary>
		/// Validates the counts, builds the customer and integration values, and then saves online
		/// or offline. Each path updates the local rows and the shared context before closing the
		/// modal.
		/// </summary>
		private async Task UpdateInspection()
		{
			// Removes the text ";amp" from the location before it is saved anywhere.
			Location = Location.Replace(";amp", "");

			// Empty is allowed. Otherwise every character must be numeric, so "12" passes while
			// "12a" and "-3" stop the save with an alert.
			if (EmployeesOnSite != "" && !(EmployeesOnSite.All(char.IsNumber) ))
			{
				await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.EmployeesOnSiteErrorMsg, AppResources.BtnOkay);
				return;
			}

			if (ContractorsOnSite != "" && !(ContractorsOnSite.All(char.IsNumber)))
			{
				await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ContractorsOnSiteErrorMsg, AppResources.BtnOkay);
				return;
			}

			// Stays "" when there is no selection and CustomerId is "0". The local UPDATE then
			// writes ci = 0.
			string cId = "";

			if (SelectedCompany != null)
			{
				cId = SelectedCompany.Value;
				CustomerName = SelectedCompany.Text.Replace("'", "''");
			}
			else
			{
				if (CustomerId != "0")
				{
					cId = CustomerId;
				}
			}

			if (_Variables.JobStat == "online")
			{
				// The project string is rebuilt only when an admin is selected and the matching
				// project is chosen. Otherwise the value loaded with the job is sent again.
				if (SelectedAdmin != null)
				{
					if (usePlanGrid == "Y" && SelectedPlanGridProject != null)
					{
						// For example, admin 3 and project 88 named "Tower" give "3~88~Tower".
						PlanGridProject = SelectedAdmin.Value + "~" + SelectedPlanGridProject.Value + "~" + SelectedPlanGridProject.Text;
					}
					else if (useProcore == "Y" && SelectedProcoreProject != null && SelectedProcoreCompany != null)
					{
						PlanGridProject = SelectedAdmin.Value + "~" + SelectedProcoreProject.Value + "~" + SelectedProcoreProject.Text + "~" + SelectedProcoreCompany.Value + "~" + SelectedProcoreCompany.Text; ;
					}
				}

				// The server copy is always sent with s "A" and m "0", and the due date formatted
				// as MM-dd-yyyy.
				UpdateJob updateJson = new UpdateJob()
				{
					n = InspectionName,
					d = DescOfWork,
					l = Location,
					jt = _Variables.CurrentJobType.ToString(),
					c = Contact,
					cu = cId,
					s = "A",
					p = PositionTitle,
					g = Contractor,
					dv = Division,
					m = "0",
					j = _Variables.CurrentJobId.ToString(),
					u = _Variables.Userid,
					r = reportType,
					i = _Variables.CurrentJobMode.ToString(),
					dd = Date.ToString("MM-dd-yyyy"),
					pgp = PlanGridProject
				};

				var result = await TryToUpdateJob(updateJson);

				// A null result means the alert was already shown. The page stays open with the
				// user's edits.
				if (result == null){
					return;
				}
				// A reply made only of digits counts as success. Comments and parties are posted
				// before the local rows are rewritten.
				if (result.All(char.IsNumber))
				{
					await SaveInspectionComments();

					ArrayList queryString = new ArrayList();

					// The local jobs row is rewritten with u set to 'N'. Text values have their
					// single quotes doubled, and the party string is stored in scl.
					queryString.Add("UPDATE jobs SET n = '" + InspectionName.Replace("'", "''") + "', cn = '" + CustomerName + "', ci = " + (cId == "" ? "0" : cId) + ", d = '" + DescOfWork.Replace("'", "''") + "', dv = '" + Division.Replace("'", "''") + "', l = '" + Location.Replace("'", "''") + "', t = '" + _Variables.CurrentJobType.ToString() + "', c = '" + Contact.Replace("'", "''") + "', s = 'A', p = '" + PositionTitle.Replace("'", "''") + "', g = '" + Contractor.Replace("'", "''") + "', m = " + _Variables.CurrentJobId.ToString() + ", r = '" + (reportType ?? "").Replace("'", "''") + "', i = " + _Variables.CurrentJobMode.ToString() + ", u = 'N',dd = '" + Date.ToString("MM-dd-yyyy") + "', scl = '" + SelectedSubContractorList.Replace("'", "''") + "' WHERE j = " + _Variables.CurrentJobId.ToString());

					// Empty counts become the text "null", so the unquoted ne and nc values below
					// are written as SQL NULL.
					if (EmployeesOnSite == "")
					{
						EEs = "null";
					}
					else
					{
						EEs = EmployeesOnSite;
					}

					if (ContractorsOnSite == "")
					{
						cons = "null";
					}
					else
					{
						cons = ContractorsOnSite;
					}

					string adHocInspectionTypeValue = SelectedUDDDOne != null ? SelectedUDDDOne.Value.Replace("'", "''") : "";

					string adHocChecklistValue = SelectedUDDDTwo != null ? SelectedUDDDTwo.Value.Replace("'", "''") : "";

					queryString.Add("UPDATE jobcomments SET cc = '" + ClosingComments.Replace("'", "''")
					+ "', pm = '" + UDFOne.Replace("'", "''") + "',dm = '" + UDFTwo.Replace("'", "''")
					+ "',cm = '" + UDFThree.Replace("'", "''") + "',ne = " + EEs + ",nc = "
					+ cons + ",mo = '" + adHocInspectionTypeValue + "',mt = '"
					+ adHocChecklistValue + "' WHERE j = " + _Variables.CurrentJobId.ToString());

					// Both statements are passed together to ExecuteTrans.
					if (queryString.Count > 0)
					{
						await App.Database.ExecuteTrans(queryString);
						queryString = new ArrayList();
					}

					// The shared context is refreshed so the pages under this modal show the new
					// company, name, due date and location.
					_Variables.CurrentCompany = CustomerName;
					_Variables.CurrentJobName = InspectionName;
					_Variables.DueDate = Date.ToString("MM-dd-yyyy");
					_Variables.CurrentLocation = Location.Replace("'", "''");

					await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspectionUpdatedSuccessMsg, AppResources.BtnOkay);

					await Application.Current.MainPage.Navigation.PopModalAsync();
				}
				else
				{
					await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.ErrorOccurredMsg, AppResources.BtnOkay);
				}
			}
			else
			{
				// Offline saves only touch the local database. The jobs row is marked with u set
				// to 'Y' instead of 'N'.
				ArrayList queryString = new ArrayList();

				queryString.Add("UPDATE jobs SET n = '" + InspectionName.Replace("'", "''") + "', cn = '" + CustomerName + "', ci = " + (cId == "" ? "0" : cId) + ", d = '" + DescOfWork.Replace("'", "''") + "', dv = '" + Division.Replace("'", "''") + "', l = '" + Location.Replace("'", "''") + "', t = " + _Variables.CurrentJobType.ToString() + ", c = '" + Contact.Replace("'", "''") + "', s = 'A', p = '" + PositionTitle.Replace("'", "''") + "', g = '" + Contractor.Replace("'", "''") + "', m = " + _Variables.CurrentJobId.ToString() + ", r = '" + (reportType ?? "").Replace("'", "''") + "', i = " + _Variables.CurrentJobMode.ToString() + ", u = 'Y',dd = '" + Date.ToString("MM-dd-yyyy") + "', scl = '" + SelectedSubContractorList.Replace("'", "''") + "' WHERE j = " + _Variables.CurrentJobId.ToString());

				if (EmployeesOnSite == "")
				{
					EEs = "null";
				}
				else
				{
					EEs = EmployeesOnSite;
				}

				if (ContractorsOnSite == "")
				{
					cons = "null";
				}
				else
				{
					cons = ContractorsOnSite;
				}

				string adHocInspectionTypeValue = SelectedUDDDOne != null ? SelectedUDDDOne.Value.Replace("'", "''") : "";

				string adHocChecklistValue = SelectedUDDDTwo != null ? SelectedUDDDTwo.Value.Replace("'", "''") : "";

				queryString.Add("UPDATE jobcomments SET cc = '" + ClosingComments.Replace("'", "''")
					+ "', pm = '" + UDFOne.Replace("'", "''") + "',dm = '" + UDFTwo.Replace("'", "''")
					+ "',cm = '" + UDFThree.Replace("'", "''") + "',ne = " + EEs + ",nc = " 
					+ cons + ",mo = '" + adHocInspectionTypeValue + "',mt = '" 
					+ adHocChecklistValue + "' WHERE j = " + _Variables.CurrentJobId.ToString());

				if (queryString.Count > 0)
				{
					await App.Database.ExecuteTrans(queryString);
					queryString = new ArrayList();
				}

				_Variables.CurrentCompany = CustomerName;
				_Variables.CurrentJobName = InspectionName;
				_Variables.DueDate = Date.ToString("MM-dd-yyyy");
				_Variables.CurrentLocation = Location.Replace("'", "''");

				// Offline, there is no server post to confirm the parties, so the shared context
				// adopts the new list directly.
				_Variables.CurrentSubContractors = SelectedSubContractorList;

				await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspectionUpdatedSuccessMsg, AppResources.BtnOkay);

				await Application.Current.MainPage.Navigation.PopModalAsync();

			}

		}

		/// <summary>
		/// Posts the comment fields and then the responsible parties for the online save path.
		/// </summary>
		private async Task SaveInspectionComments()
		{
			UpdateJobComments updateJson = new UpdateJobComments()
			{
				c = ClosingComments.Replace("'", "''"),
				pm = UDFOne,
				dm = UDFTwo,
				cm = UDFThree,
				ne = EmployeesOnSite,
				nc = ContractorsOnSite,
				m = (SelectedUDDDOne != null ? SelectedUDDDOne.Value : ""),
				mm = (SelectedUDDDTwo != null ? SelectedUDDDTwo.Value : "")
			};

			await UpdateJobComments(updateJson);

			// The parties are posted when either the new or the previous list is non-empty, so
			// clearing every party still reaches the server as an empty rpList.
			if (SelectedSubContractorList != "" || _Variables.CurrentSubContractors != "")
			{
				await TryToSaveInspectionRPs(_Variables.CurrentJobId.ToString());
			}
		}

		#endregion

		#endregion
	}
}
