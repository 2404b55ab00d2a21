/*
 * Signs a user in, either by posting a username and password to the login web service or through
 * an OAuth authorization-code flow in the system browser, and writes the result into the shared
 * IVariables session state. A successful login can start DownloadDefaultDatabases. That method
 * clears local tables and starts a chain of Load methods. Each one posts to the sync service,
 * stores the rows, updates the two progress labels and awaits the next step, down to
 * LoadSyncTable. A full download reloads every reference table. An incremental download compares
 * server sync ids with the local syncTable and walks the differing entries by index through
 * LoadIncrementalDBDownload. _Variables.Downloading is 1 while a chain runs and 0 when it ends,
 * and OnAppearing reads it to choose which layout to show.
 */
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Splat;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Action = System.Action;
using SafetyReports.Models;
using System.Net.Http;
using Newtonsoft.Json;
using SafetyReports.ViewModels;

namespace SafetyInspection.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewLoginPage
	{
		/// <summary>
		/// Read at the end of an authenticated OnAppearing. When true, both the login and download
		/// layouts are hidden and the flag is reset to false, so each set affects a single
		/// appearance.
		/// </summary>
		public static bool ShowSync { get; set; } = false;

		#region Fields

		/// <summary>
		/// These services are resolved from the Splat locator in the constructor. _Variables is
		/// session state shared with the rest of the app, and this page both reads and writes it.
		/// </summary>
		private readonly IVariables _Variables;
		private readonly IRestService _RestService;
		private readonly IDialogService _DialogService;
		private readonly IRoutingService _Routing;
		private readonly ISentryLogger _CrashReporting;

		/// <summary>
		/// 1 while a download chain is running and 0 otherwise. Every change is copied into
		/// _Variables.Downloading, which is what OnAppearing checks.
		/// </summary>
		private int _DownloadDefaultStarted = 0;
		/// <summary>
		/// Filled by LoadChecklists with the category types it saved, then walked by LoadCustomers
		/// to fetch categories per type. It is replaced only after the category-types request
		/// returns, so a failed request leaves the earlier contents in place.
		/// </summary>
		ArrayList checklistArrayList = new ArrayList();

		/// <summary>
		/// Built by LoadSyncTable(true) with one syncTable entry per server row whose local sync id
		/// is absent or differs. LoadIncrementalDBDownload reads it by index.
		/// </summary>
		ArrayList incrementalDBDownload = new ArrayList();
		private ArrayList jobsArrayList = new ArrayList();
		/// <summary>
		/// Category list from the latest getinspectionlistsInc call with catid 0.
		/// LoadChecklistsCatIncremental and getInspectionSubCatsInc both index into it while the
		/// subcategory walk recurses, so it must not be replaced until that walk finishes.
		/// </summary>
		private List<SafetyInspection.Models.wsCat> catsObj;

		#endregion Fields

		#region Methods

		/// <summary>
		/// Compares with the default equality comparer for T. When the values are equal it returns
		/// false and raises nothing. Otherwise it stores the value, runs onChanged, then raises
		/// PropertyChanged under the calling property's name. Setting IsErrorVisible to true twice
		/// in a row therefore notifies only once.
		/// </summary>
		protected bool SetProperty<T>(ref T backingStore, T value, Action onChanged = null, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return false;

			backingStore = value;
			onChanged?.Invoke();
			OnPropertyChanged(propertyName);

			return true;
		}

		#endregion
		#region Bindable Properties

		/// <summary>
		/// One-way bindable property. The constructor sets it from _Variables.IsValvoToEHS so the
		/// XAML can theme checkboxes.
		/// </summary>
		public static readonly BindableProperty CheckboxColorProperty = BindableProperty.Create(
			nameof(CheckboxColor),
			typeof(CheckboxColor),
			typeof(NewLoginPage),
			default(CheckboxColor),
			BindingMode.OneWay);

		public CheckboxColor CheckboxColor
		{
			get => (CheckboxColor)GetValue(CheckboxColorProperty);
			set => SetValue(CheckboxColorProperty, value);
		}
		#endregion

		private string _MasterAccountsTitle;
		public string MasterAccountsTitle
		{
			get => _MasterAccountsTitle;
			set => SetProperty(ref _MasterAccountsTitle, value);
		}

		private DropDownListItem _SelectedMasterAccount;
		public DropDownListItem SelectedMasterAccount
		{
			get => _SelectedMasterAccount;
			set => SetProperty(ref _SelectedMasterAccount, value);
		}

		/// <summary>
		/// Exposed read-only. LoadMasterAccounts fills it and returns early once it has items, so
		/// it is loaded at most once per page instance.
		/// </summary>
		private ObservableCollection<DropDownListItem> _MasterAccounts;
		public ObservableCollection<DropDownListItem> MasterAccounts => _MasterAccounts;

		private RadioButtonListItem _SelectedDownloadType;
		public RadioButtonListItem SelectedDownloadType
		{
			get => _SelectedDownloadType;
			set => SetProperty(ref _SelectedDownloadType, value);
		}

		/// <summary>
		/// Holds two radio items, Value "1" (Full) and "2" (Incremental).
		/// SelectedDownloadType.Value is what DownloadDefaultDatabases, LoadChecklists and the rest
		/// of the chain branch on.
		/// </summary>
		ObservableCollection<RadioButtonListItem> _DownloadType;
		public ObservableCollection<RadioButtonListItem> DownloadType => _DownloadType;

		/// <summary>
		/// The first label shows the overall step and percentage, and the second shows the table
		/// currently loading. Each download step rewrites both at its start and at its end.
		/// </summary>
		private string _DefaultDownloadStatusOneLbl = "";
		public string DefaultDownloadStatusOneLbl
		{
			get => _DefaultDownloadStatusOneLbl;
			set => SetProperty(ref _DefaultDownloadStatusOneLbl, value);
		}

		private string _DefaultDownloadStatusTwoLbl = "";
		public string DefaultDownloadStatusTwoLbl
		{
			get => _DefaultDownloadStatusTwoLbl;
			set => SetProperty(ref _DefaultDownloadStatusTwoLbl, value);
		}

		/// <summary>
		/// The three ExistingInspections labels are set only by OnAppearing here, from
		/// _Variables.DBSyncDate.
		/// </summary>
		private string _ExistingInspectionsDownloadStatusOneLbl = "";
		public string ExistingInspectionsDownloadStatusOneLbl
		{
			get => _ExistingInspectionsDownloadStatusOneLbl;
			set => SetProperty(ref _ExistingInspectionsDownloadStatusOneLbl, value);
		}

		private string _ExistingInspectionsDownloadStatusTwoLbl = "";
		public string ExistingInspectionsDownloadStatusTwoLbl
		{
			get => _ExistingInspectionsDownloadStatusTwoLbl;
			set => SetProperty(ref _ExistingInspectionsDownloadStatusTwoLbl, value);
		}

		private string _ExistingInspectionsDownloadStatusThreeLbl = "";
		public string ExistingInspectionsDownloadStatusThreeLbl
		{
			get => _ExistingInspectionsDownloadStatusThreeLbl;
			set => SetProperty(ref _ExistingInspectionsDownloadStatusThreeLbl, value);
		}

		/// <summary>
		/// Shown with CredentialError when the password login returns "Invalid UUID", and hidden
		/// again on invalid input or a successful login.
		/// </summary>
		private bool _IsErrorVisible;
		public bool IsErrorVisible
		{
			get => _IsErrorVisible;
			set => SetProperty(ref _IsErrorVisible, value);
		}

		private string _CredentialError;
		public string CredentialError
		{
			get => _CredentialError;
			set => SetProperty(ref _CredentialError, value);
		}

		private bool _AutoCropIsChecked;
		public bool AutoCropIsChecked
		{
			get => _AutoCropIsChecked;
			set
			{
				SetProperty(ref _AutoCropIsChecked, value);
			}
		}

		/// <summary>
		/// The default selection is the item whose Value is "0". LoadJobsToSync sets it after every
		/// rebuild.
		/// </summary>
		private DropDownListItem _SelectedJobToSync;
		public DropDownListItem SelectedJobToSync
		{
			get => _SelectedJobToSync;
			set => SetProperty(ref _SelectedJobToSync, value);
		}

		ObservableCollection<DropDownListItem> _JobsToSync;
		public ObservableCollection<DropDownListItem> JobsToSync => _JobsToSync;

		private string _SyncInspectionStatusOneLbl = "";
		public string SyncInspectionStatusOneLbl
		{
			get => _SyncInspectionStatusOneLbl;
			set => SetProperty(ref _SyncInspectionStatusOneLbl, value);
		}

		string _SyncLog = "";
		int _Syncing = 0;

		string JobToSync = "";

		/// <summary>
		/// The three collections are created before InitializeComponent, so they already exist when
		/// the XAML is applied.
		/// </summary>
		public NewLoginPage()
		{
			Shell.SetNavBarIsVisible(this, true);
			Shell.SetBackgroundColor(this, Color.White);
			Shell.SetForegroundColor(this, Color.Gray);

			_MasterAccounts = new ObservableCollection<DropDownListItem>();
			_DownloadType = new ObservableCollection<RadioButtonListItem>();
			_JobsToSync = new ObservableCollection<DropDownListItem>();

			InitializeComponent();

			// Workaround to fix bug not setting proper color at binding
			EmailFrame.BackgroundColor = Color.Black;
			PasswordFrame.BackgroundColor = Color.Black;

			// Only iOS gets rounded corners on the two entry frames. Other platforms keep the XAML
			// value.
			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				EmailFrame.CornerRadius = 6;
				PasswordFrame.CornerRadius = 6;
			}

			// The services must be resolved before the CheckboxColor line below, which reads
			// _Variables.
			_Variables = Locator.Current.GetService<IVariables>();
			_RestService = Locator.Current.GetService<IRestService>();
			_DialogService = Locator.Current.GetService<IDialogService>();
			_Routing = Locator.Current.GetService<IRoutingService>();
			_CrashReporting = Locator.Current.GetService<ISentryLogger>();

			CheckboxColor = _Variables.IsValvoToEHS ? CheckboxColor.ValvoToEHS : CheckboxColor.ObdaRix;
			// Tapping the eye image toggles password visibility. The SSO button starts the
			// browser-based sign-in.
			RevealPasswordImg.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => { RevealPassword(); })
			});

			SsoLoginButton.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => { SSOLoginCommand(); })
			});

			// Pushes a new LoginAssistance page onto the main page's navigation stack each time
			// the label is tapped.
			LoginAssistanceLabel.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(async () => 
				{
					await Application.Current.MainPage.Navigation.PushAsync(new LoginAssistance());
				})
			});
		}

		// Overload/Override OnAppearing method
		protected override async void OnAppearing()
		{
			if (await _Variables.HasNetwork(true))
			{
				IsBusy = true;

				// Downloading lives in the shared _Variables, so a chain started during an earlier
				// appearance still makes the page open on the progress layout.
				if (_Variables.Downloading == 1)
				{
					// Hide Login Layout
					LoginStackLayout.IsVisible = false;
					// Show Download Layout
					DownloadLayout.IsVisible = true;
				}
				else
				{
					// An empty JobStat defaults to "online", which the master-account condition
					// below requires.
					if (_Variables.JobStat == "")
					{
						_Variables.JobStat = "online";
					}

					// Fills the download types on the first call and does nothing on later calls,
					// so it is called on every appearance.
					LoadDownloadTypes();

					if (_Variables.Auth == 1)
					{
						// Show Login Layout
						LoginStackLayout.IsVisible = true;
						// Hide Download Layout
						DownloadLayout.IsVisible = false;

						// Master accounts are fetched only in app mode "F" while online. For other
						// modes the dropdown stays empty.
						if (_Variables.AppMode == "F" && _Variables.JobStat == "online")
							await LoadMasterAccounts();

						EmailEntry.Text = _Variables.UsersLogin;
						PasswordEntry.Text = _Variables.PassCode;
						LoginAssistanceLabel.IsVisible = false;

						// In the combined app the SSO button stays hidden.
						SsoLoginButton.IsVisible = !AppShell.CurrentInstance.IsCombinedApp;

						// Stored as the string "Y" for checked. Any other value, including empty,
						// leaves the checkbox unchecked.
						if (_Variables.AutoCropPhotos == "Y")
						{
							AutoCropIsChecked = true;
						}
						else
						{
							AutoCropIsChecked = false;
						}

						// Both branches select the Full download type. They differ only in the
						// label, which becomes "Downloaded: " followed by the MM/dd/yyyy string
						// that the last completed download stored.
						if (_Variables.DBDownload == "")
						{
							DefaultDownloadStatusOneLbl = "";
							DefaultDownloadStatusTwoLbl = "";
							SelectedDownloadType = _DownloadType[0];
						}
						else
						{
							DefaultDownloadStatusOneLbl = "Downloaded: " + _Variables.DBDownload;
							DefaultDownloadStatusTwoLbl = "";
							SelectedDownloadType = _DownloadType[0];
						}

						if (_Variables.DBSyncDate == "")
						{
							ExistingInspectionsDownloadStatusOneLbl = "";
							ExistingInspectionsDownloadStatusTwoLbl = "";
							ExistingInspectionsDownloadStatusThreeLbl = "";
						}
						else
						{
							ExistingInspectionsDownloadStatusOneLbl = "Downloaded: " + _Variables.DBSyncDate;
							ExistingInspectionsDownloadStatusTwoLbl = "";
							ExistingInspectionsDownloadStatusThreeLbl = "";
						}

						// Rebuilt on each appearance, so jobs marked locally since the last visit
						// show up.
						await LoadJobsToSync();

						if (ShowSync)
						{
							LoginStackLayout.IsVisible = false;
							DownloadLayout.IsVisible = false;
							ShowSync = false;
						}
					}
					else
					{
						// Show Login Layout
						LoginStackLayout.IsVisible = true;
						// Hide Download Layout
						DownloadLayout.IsVisible = false;
						EmailEntry.Text = "";
						PasswordEntry.Text = "";
						// Shown only in the logged-out state. Every successful login hides it
						// again.
						LoginAssistanceLabel.IsVisible = true;
					}

					IsBusy = false;
				}

				IsBusy = false;
			}
			
		}

		/// <summary>
		/// Populates the list only while it is empty. Both themes add the same two items, "1" Full
		/// (checked) and "2" Incremental, and differ only in radio colour. The first item becomes
		/// the selection if none is set yet.
		/// </summary>
		private void LoadDownloadTypes()
		{
			if (_DownloadType.Count > 0)
				return;

			if (_Variables.IsValvoToEHS)
			{
				DownloadType.Add(new RadioButtonListItem
				{
					Value = "1",
					Color = Sri.Xamarin.Models.Enums.RadioButtonColor.ValvoToEHS,
					Label = "Full",
					IsChecked = true,
				});
				DownloadType.Add(new RadioButtonListItem
				{
					Value = "2",
					Color = Sri.Xamarin.Models.Enums.RadioButtonColor.ValvoToEHS,
					Label = "Incremental",
				});
			}
			else
			{
				DownloadType.Add(new RadioButtonListItem
				{
					Value = "1",
					Color = Sri.Xamarin.Models.Enums.RadioButtonColor.ObdaRix,
					Label = "Full",
					IsChecked = true,
				});

				DownloadType.Add(new RadioButtonListItem
				{
					Value = "2",
					Color = Sri.Xamarin.Models.Enums.RadioButtonColor.ObdaRix,
					Label = "Incremental",
				});
			}

			if (SelectedDownloadType == null)
				SelectedDownloadType = DownloadType[0];
		}

		/// <summary>
		/// Flips PasswordEntry.IsPassword. The icon shows the action the next tap will take,
		/// "conceal.png" while the text is visible. It always returns an empty string, which the
		/// tap command ignores.
		/// </summary>
		string RevealPassword()
		{
			if (PasswordEntry.IsPassword == true) //Reveal
			{
				RevealPasswordImg.Source = "conceal.png";
				PasswordEntry.IsPassword = false;
			}
			else //Conceal
			{
				RevealPasswordImg.Source = "reveal.png";
				PasswordEntry.IsPassword = true;
			}

			return "";
		}

		/// <summary>
		/// Blank fields stop the login after IsValidLoginInput has marked them, and any earlier
		/// credential error is hidden. Any exception from SendLoginStepOne, such as a network or
		/// JSON failure, is caught here: IsBusy is reset and a generic error alert is shown.
		/// </summary>
		private async void LoginCommand(object sender, EventArgs e)
		{
			if (!IsValidLoginInput())
			{
				IsErrorVisible = false;
				return;
			}

			if (EmailEntry.IsVisible)
			{
				if (string.IsNullOrWhiteSpace(EmailEntry.Text) || string.IsNullOrWhiteSpace(PasswordEntry.Text))
				{
					await _DialogService.DisplayAlert("Notification", "Please enter a username and password.", "OK");
				}
				else
				{
					try
					{
						await SendLoginStepOne();
					}
					catch
					{
						IsBusy = false;
						await _DialogService.DisplayAlert("Error", "There was a problem logging in. Please ensure you have a network connection.", "OK");
					}
				}
			}
		}

		/// <summary>
		/// Checks both fields without stopping at the first failure, so both error labels can show
		/// at once. A blank or whitespace-only field gets a red frame and its error label. A filled
		/// field gets back the black frame the constructor set.
		/// </summary>
		private bool IsValidLoginInput()
		{
			var isValidInput = true;

			if (string.IsNullOrWhiteSpace(EmailEntry.Text))
			{
				EmailFrame.BackgroundColor = Color.Red;
				EmailRequiredError.IsVisible = true;
				isValidInput = false;
			}
			else
			{
				EmailFrame.BackgroundColor = Color.Black;
				EmailRequiredError.IsVisible = false;
			}

			if (string.IsNullOrWhiteSpace(PasswordEntry.Text))
			{
				PasswordFrame.BackgroundColor = Color.Red;
				PasswordRequiredError.IsVisible = true;
				isValidInput = false;
			}
			else
			{
				PasswordFrame.BackgroundColor = Color.Black;
				PasswordRequiredError.IsVisible = false;
			}

			return isValidInput;
		}

		/// <summary>
		/// WebAuthenticator opens the authorize URL and returns when the browser redirects to the
		/// custom-scheme callback. The "code" query value from that callback is exchanged by
		/// ProcessSSOCode.
		/// </summary>
		async Task SSOLoginCommand()
		{
			try
			{
				Uri initURI = new Uri("https://login.microsoftonline.com/common/oauth2/authorize?client_id=YOUR_MICROSOFT_CLIENT_ID&response_type=code&redirect_uri=obdarix://auth&scope=openid&state=12345&response_mode=query");
				Uri callbackURI = new Uri("obdarix://auth");
				WebAuthenticatorResult authResult = await WebAuthenticator.AuthenticateAsync(initURI, callbackURI);
				// The indexer throws KeyNotFoundException when the callback has no code, which the
				// second catch turns into an "Invalid Login" alert. A null result passes a null
				// code on.
				var code = authResult?.Properties["code"];

				await ProcessSSOCode(code);
			}
			catch (TaskCanceledException)
			{
				// User stopped auth
			}
			catch (KeyNotFoundException)
			{
				await _DialogService.DisplayAlert("Alert", "Invalid Login", "Ok");
			}
		}

		/// <summary>
		/// Posts the authorization code as a form to the OAuth token endpoint and reads the ID,
		/// access and refresh tokens from the JSON reply. A missing ID token ends with an "Invalid
		/// Login" alert.
		/// </summary>
		async Task ProcessSSOCode(string code)
		{

			Dictionary<string, string> response = new Dictionary<string, string>();
			response["grant_type"] = "authorization_code";
			response["client_id"] = "YOUR_MICROSOFT_CLIENT_ID";
			response["code"] = code;
			response["redirect_uri"] = "obdarix://auth";

			string microsoftResponse = await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", response);

			MicrosoftAuthResponse microsoftObj = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(microsoftResponse);

			//check tokens
			if (string.IsNullOrWhiteSpace(microsoftResponse) || microsoftObj?.IdToken == null)
			{
				await _DialogService.DisplayAlert("Alert", "Invalid Login", "Ok");
				return;
			}

			// An ID token is a JWT with three dot-separated segments. Index 1 is the payload
			// segment, passed on still base64url-encoded for the login service to resolve into a
			// user.
			var tokens = microsoftObj.IdToken.Split('.');
			var decodedTokenPayload = tokens[1];

			//Update variables
			_Variables.AccessToken = microsoftObj.AccessToken;
			_Variables.RefreshToken = microsoftObj.RefreshToken;

			InspUser user = await _RestService.ProcessLoginTokenAsync(decodedTokenPayload);

			await ProcessUserAfterLogin(user);
		}

		/// <summary>
		/// Handles the user returned by the SSO path. Status strings in UUID mark failures:
		/// "Invalid UUID" and "Expired" reset the identity and set Auth to 0, and "Account On Hold"
		/// clears nearly all session fields. Any other UUID counts as success: the session is
		/// loaded, the Full type is selected, crash reporting gets the user, a default download is
		/// offered and the shell menu is rebuilt.
		/// </summary>
		private async Task ProcessUserAfterLogin(InspUser user)
		{
			IsBusy = true;

			if (user == null)
			{
				await _DialogService.DisplayAlert("Invalid Account", "The username and password combination entered is invalid.", "Ok");
				IsBusy = false;
				return;
			}

			if (user?.UUID == "Invalid UUID")
			{
				await _DialogService.DisplayAlert("Login Failed", "Your login information is not valid or not currently active. Please verify your username and password.", "Ok");
				_Variables.UUID = "xxxxxx";
				_Variables.Userid = "0";
				_Variables.UserType = "f";
				_Variables.Auth = 0;
			}
			else if (user?.UUID == "Account On Hold")
			{
				await _DialogService.DisplayAlert("Account On Hold", "Your account is on hold.", "Ok");
				// On hold wipes credentials, account and current-job fields and returns to app
				// mode "F" as a free user. Auth is not touched in this branch.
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
			else if (user?.UUID == "Expired")
			{
				await _DialogService.DisplayAlert("Expired Account", "Your account has expired. Please contact ObdaRix to subscribe: (555) 010-0100 ext. 1 sales@obdarix.example.", "Ok");
				_Variables.UUID = "xxxxxx";
				_Variables.Userid = "0";
				_Variables.UserType = "f";
				_Variables.Auth = 0;
			}
			else
			{
				// A failed flag lookup yields false instead of stopping the login.
				var photoControl = await TryGetPhotoControlFlagAsync();

				_Variables.LoadVariablesAfterSuccessfulLogin(user, EmailEntry.Text, PasswordEntry.Text, photoControl, user?.SessionToken);

				SelectedDownloadType = DownloadType.FirstOrDefault(x => x.Value == "1");
				LoginAssistanceLabel.IsVisible = false;

				_CrashReporting.AddUserInfo(_Variables.Userid, _Variables.UsersEmail, _Variables.UsersName);
				await _DialogService.DisplayAlert("Login Success", "Your account has been authenticated.", "OK");

				// Returns true when "Download" is pressed. The whole download chain is awaited
				// before the shell menu is rebuilt.
				if (await DisplayAlert("Download Default Databases", "Click download to install the default databases.", "Download", "Cancel"))
				{
					LoginStackLayout.IsVisible = false;
					DownloadLayout.IsVisible = true;

					await DownloadDefaultDatabases();
				}

				await (Shell.Current as AppShell).GetMenuHttp();
			}

			IsBusy = false;
		}

		/// <summary>
		/// Tells the two reply shapes of the login service apart. It returns true only when the
		/// text converts to a single WebServiceResponse object. A JSON array, the user-list shape,
		/// cannot be converted to that object type, so Json.NET throws and this returns false.
		/// </summary>
		bool TryParseJSON(string json)
		{
			try
			{
				WebServiceResponse wsResponse = JsonConvert.DeserializeObject<WebServiceResponse>(json);
				return true;
			}
			catch
			{
				return false;
			}
		}


		/// <summary>
		/// The syskey is a fixed prefix followed by the runtime platform, the app version and the
		/// device model, joined with "~". An object reply carries a status message and always
		/// returns "". A list reply carries users and returns "0" once it gets past the empty-list
		/// check. Only the first user in the list is examined.
		/// </summary>
		private async Task<string> SendLoginStepOne()
		{
			IsBusy = true;

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["username"] = EmailEntry.Text;
			values["password"] = PasswordEntry.Text;
			values["syskey"] = "YOUR_SYSKEY~" + Device.RuntimePlatform + "~" + Variables.AppVer + "~" + DeviceInfo.Model;

			string value = await _RestService.PostWebServiceAsync($"{_Variables.GetServerDomain()}/loginserv.asmx/LoginInspectionUser", values);

			bool IsJsonFirstResponse = TryParseJSON(value);

			if (IsJsonFirstResponse)
			{
				WebServiceResponse resUser = JsonConvert.DeserializeObject<WebServiceResponse>(value);

				// "Incomplete Registration" arrives as a BadRequest status object. The profile
				// page gets the email, and the user-detail reply is passed through as the company
				// name.
				if (resUser != null && resUser.ResponseCode == System.Net.HttpStatusCode.BadRequest && resUser.MessageHeader.Contains("Incomplete Registration"))
				{
					Dictionary<string, string> responseValues = new Dictionary<string, string>();
					responseValues["username"] = EmailEntry.Text;
					string resUserDetail = await _RestService.PostWebServiceAsync($"{_Variables.GetServerDomain()}/loginserv.asmx/GetLoginInspectionUserDetail", responseValues);

					CalendlyViewModel calendlyUserData = new CalendlyViewModel
					{
						Email = EmailEntry.Text,
						CompanyName = resUserDetail
					};

					// ResponseData is "~"-separated and element 1 is the user id, so "x~42" sets
					// Userid to "42".
					string[] content = resUser.ResponseData.Split('~');
					_Variables.Userid = content[1];

					await _DialogService.DisplayAlert("Complete Profile", "Account already exists, please complete your profile.", SafetyReports.Resources.AppResources.BtnOkay);

					await Application.Current.MainPage.Navigation.PushAsync(new ProfilePage(calendlyUserData));
				}

				IsBusy = false;
				return "";
			}
			else
			{
				List<InspUser> userObj = JsonConvert.DeserializeObject<List<InspUser>>(value);
				value = value.Replace("/g", "");

				// An empty list means the credentials matched no user, so the method stops here.
				if (userObj.Count == 0)
				{
					await _DialogService.DisplayAlert("Invalid Account", "The username and password combination entered is invalid.", "Ok");
					IsBusy = false;
					return "";
				}

				// Unlike the dialog-based outcomes below, an invalid login is shown inline through
				// CredentialError and IsErrorVisible.
				if (userObj[0].UUID == "Invalid UUID")
				{
					CredentialError = "Your login information is not valid or not currently active. Please verify your username and password.";
					IsErrorVisible = true;
					_Variables.UUID = "xxxxxx";
					_Variables.Userid = "0";
					_Variables.UserType = "f";
				}
				else if (userObj[0].UUID == "Account On Hold")
				{
					await _DialogService.DisplayAlert("Account On Hold", "Your account is on hold.", "Ok");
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
				else if (userObj[0].UUID == "Expired")
				{
					await _DialogService.DisplayAlert("Expired Account", "Your account has expired. Please contact ObdaRix to subscribe: (555) 010-0100 ext. 1 sales@obdarix.example.", "Ok");
					_Variables.UUID = "xxxxxx";
					_Variables.Userid = "0";
					_Variables.UserType = "f";
				}
				else if (userObj[0].UUID == "Expired Account")
				{
					await _DialogService.DisplayAlert("Expired Account", "You are not entitled to use this safety module. Please contact the support team to upgrade or inquire about getting access to this module.", "Ok");
					_Variables.UUID = "xxxxxx";
					_Variables.Userid = "0";
					_Variables.UserType = "f";
				}
				else
				{
					IsErrorVisible = false;
					var photoControl = await TryGetPhotoControlFlagAsync();

					_Variables.LoadVariablesAfterSuccessfulLogin(userObj[0], EmailEntry.Text, PasswordEntry.Text, photoControl, userObj[0].SessionToken);

					SelectedDownloadType = DownloadType.FirstOrDefault(x => x.Value == "1");
					LoginAssistanceLabel.IsVisible = false;

					_CrashReporting.AddUserInfo(_Variables.Userid, _Variables.UsersEmail, _Variables.UsersName);
					// The navigation bar is hidden before the success alert.
					Shell.SetNavBarIsVisible(this, false);
					await _DialogService.DisplayAlert("Login Success", "Your account has been authenticated.", "OK");

					if (await DisplayAlert("Download Default Databases", "Click download to install the default databases.", "Download", "Cancel"))
					{
						LoginStackLayout.IsVisible = false;
						DownloadLayout.IsVisible = true;

						await DownloadDefaultDatabases();
					}

					// check if SSO login available
					SsoLoginButton.IsVisible = !AppShell.CurrentInstance.IsCombinedApp;

					// Master accounts are loaded for any mode except "B", and always in the
					// combined app. That load can start another full download if the active
					// account differs.
					if (userObj[0].Mode != "B" || AppShell.CurrentInstance.IsCombinedApp)
						await LoadMasterAccounts();

					await (Shell.Current as AppShell).GetMenuHttp();
				}
			}

			IsBusy = false;
			return "0";
		}

		/// <summary>
		/// Runs once per page instance because of the Count guard. Each returned account becomes a
		/// dropdown item whose Value is its account id. For an active account whose id differs from
		/// _Variables.AccountID, the id is switched, the current job is cleared and a full download
		/// runs to completion before the next account is read. With current id 5, an active 7
		/// triggers a switch and download, and an inactive 9 is only listed.
		/// </summary>
		private async Task LoadMasterAccounts()
		{
			if (_MasterAccounts.Count > 0)
				return;

			Dictionary<string, string> responseValues = new Dictionary<string, string>();
			responseValues["uuid"] = _Variables.UUID;
			responseValues["userid"] = _Variables.Userid;
			responseValues["syskey"] = "YOUR_SYSKEY";

			MasterAccountsTitle = "Selected Account";

			// The reply is fetched through _RestService, not through this client.
			using (HttpClient client = new HttpClient())
			{
				string MasterAccountResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetServerDomain()}/loginserv.asmx/GetMasterUserAccounts", responseValues);

				// The reply carries XML-escaped ampersands, so &amp; is turned back into & before
				// JSON parsing.
				if (!string.IsNullOrWhiteSpace(MasterAccountResponse) && MasterAccountResponse.Contains("&amp;"))
					MasterAccountResponse = MasterAccountResponse.Replace("&amp;", "&");

				List<MasterAccount> masterAccountObj = null;
				masterAccountObj = JsonConvert.DeserializeObject<List<MasterAccount>>(MasterAccountResponse);

				// With several active accounts, each differs from the id just set, so each
				// triggers its own download and the last active one stays selected.
				foreach (MasterAccount account in masterAccountObj)
				{
					DropDownListItem ddlItem = new DropDownListItem();
					ddlItem.Value = account.accountId;

					if (account.active == "Y")
					{
						ddlItem.Text = account.name;

						// int.Parse throws on a non-numeric accountId, and the exception leaves
						// this method.
						if (int.Parse(account.accountId) != _Variables.AccountID)
						{
							_Variables.AccountID = int.Parse(account.accountId);
							_Variables.CurrentJobId = "";

							// Hide Login Layout
							LoginStackLayout.IsVisible = false;
							// Show Download Layout
							DownloadLayout.IsVisible = true;
							SelectedDownloadType = DownloadType.FirstOrDefault(x => x.Value == "1");
							await DownloadDefaultDatabases();
						}
					}
					else
					{
						ddlItem.Text = account.name;
					}

					ddlItem.Color = "White";
					MasterAccounts.Add(ddlItem);
				}

				// Selects the item whose Value matches the current AccountID as a string, or null
				// when none does.
				SelectedMasterAccount = MasterAccounts.FirstOrDefault(x => x.Value == _Variables.AccountID.ToString());
			}
		}

		/// <summary>
		/// Any exception from the lookup becomes false, so a photo-control failure never blocks
		/// login.
		/// </summary>
		private async Task<bool> TryGetPhotoControlFlagAsync()
		{
			try
			{
				return await _RestService.GetPhotoControlFlagAsync();
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Lists local jobs flagged u = 'Y'. Each item uses the job id j as Value, n as description
		/// and cn as text.
		/// </summary>
		private async Task LoadJobsToSync()
		{
			_JobsToSync.Clear();
			List<jobs> jobsObj = await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE u = 'Y'");

			if (jobsObj.Count > 0)
			{
				foreach (jobs job in jobsObj)
				{
					DropDownListItem ddlItem = new DropDownListItem();
					ddlItem.Value = job.j.ToString();
					ddlItem.DescriptionText = job.n;
					ddlItem.Text = job.cn;
					ddlItem.Color = "White";
					JobsToSync.Add(ddlItem);
				}
			}

			// Matches only a job whose id is 0, so the selection is normally null after a rebuild.
			SelectedJobToSync = JobsToSync.FirstOrDefault(x => x.Value == "0");
		}

		/// <summary>
		/// Needs network. Otherwise it returns without touching state. DBDownload is cleared here
		/// and written again only when a chain completes, so an interrupted download shows no date.
		/// Incremental mode drops only the tables it reloads whole, and keeps company, cat, subcat
		/// and job bank rows for row-by-row updates. Full mode drops every table the chain refills
		/// and then starts the chain.
		/// </summary>
		private async Task DownloadDefaultDatabases()
		{
			if (await _Variables.HasNetwork(true))
			{
				_DownloadDefaultStarted = 1;
				_Variables.Downloading = _DownloadDefaultStarted;
				_Variables.DBDownload = "";

				if (SelectedDownloadType.Value == "2")
				{
					// incremental update
					await App.Database.DropCatTypeAsync();
					await App.Database.DropJobTypesAsync();
					await App.Database.DropAccountSettingsAsync();
					await App.Database.DropSeverityRatingsAsync();
					await App.Database.DropContributingFactorsAsync();
					await App.Database.DropResponsiblePartiesAsync();
					await App.Database.DropResponsiblePartiesCustomerExcludesAsync();
					await App.Database.DropResponsiblePartiesCustomerIncludesAsync();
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
					DefaultDownloadStatusOneLbl = "Progress (step 1 of 10): 0%";
					DefaultDownloadStatusTwoLbl = "Inspection Lists: 0%";

					await LoadChecklists();
				} // end else - if selectedDownloadType == 2
			} // end HasNetwork check
		}

		/// <summary>
		/// Step 1 of the chain. Category types are saved and kept in checklistArrayList. A failed
		/// request shows an alert, but the branch after the catch still runs, so the chain
		/// continues with whatever was loaded. Incremental mode jumps straight to the sync-table
		/// comparison, and full mode continues with customers.
		/// </summary>
		private async Task LoadChecklists()
		{
			Dictionary<string, string> responseValues = new Dictionary<string, string>();
			responseValues["uuid"] = _Variables.UUID;
			responseValues["userid"] = _Variables.Userid;

			try
			{
				string wsCategoryTypes = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getcategorytypes", responseValues);

				List<cattype> ctObj = null;
				string responseContent = FormatResponseContent(wsCategoryTypes);

				// FormatResponseContent strips CRLFs, quotes and "/g", so a reply of "\"Invalid
				// UUID\"\r\n" matches. It becomes an empty list: nothing is saved, yet the chain
				// still moves on. The same check guards most later steps.
				if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				{
					ctObj = new List<cattype>();
				}
				else
				{
					ctObj = JsonConvert.DeserializeObject<List<cattype>>(wsCategoryTypes);
				}

				checklistArrayList = new ArrayList();

				foreach (cattype ct in ctObj)
				{
					await App.Database.SaveCatTypeAsync(ct);
					checklistArrayList.Add(ct);
				}
			}
			catch
			{
				await _DialogService.DisplayAlert("Error", "There was a problem loading checklists. Please ensure you have a network connection.", "OK");
			}

			if (SelectedDownloadType.Value == "2")
			{
				// incremental update
				DefaultDownloadStatusOneLbl = "Progress (step 1 of 10): 0%";
				DefaultDownloadStatusTwoLbl = "Sync Table: 0%";
				await LoadSyncTable(true);
			}
			else
			{
				DefaultDownloadStatusOneLbl = "Progress (step 1 of 10): 10%";
				DefaultDownloadStatusTwoLbl = "Inspection Lists: 100%";
				await LoadCustomers();
			}
		}

		/// <summary>
		/// Doubles every single quote and wraps the text in quotes, so O'Brien becomes 'O''Brien'.
		/// Convert.ToString turns null into an empty string, giving ''.
		/// </summary>
		private static string SqlLiteral(object value)
		{
			return "'" + Convert.ToString(value).Replace("'", "''") + "'";
		}

		/// <summary>
		/// Used only for the "Invalid UUID" comparison. Deserialization still reads the unformatted
		/// text. A null argument throws NullReferenceException.
		/// </summary>
		private string FormatResponseContent(string content)
		{
			return content.Replace("\r\n", "")
				.Replace("\"", "")
				.Replace("/g", "");
		}

		/// <summary>
		/// Step 2, full mode only. RemoveXmlElements is applied before both the status check and
		/// the parse. After customers are saved, categories are fetched for each saved category
		/// type in turn. With no types, the chain goes straight to job types.
		/// </summary>
		private async Task LoadCustomers()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 2 of 10): 10%";
			DefaultDownloadStatusTwoLbl = "Company Lists: 0%";

			Dictionary<string, string> responseValues = new Dictionary<string, string>();
			responseValues["uuid"] = _Variables.UUID;
			responseValues["userid"] = _Variables.Userid;
			responseValues["syskey"] = "YOUR_SYSKEY";

			try
			{
				List<company> companyObj = null;

				string wsCustomers = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getcustomers", responseValues);
				wsCustomers = wsCustomers.RemoveXmlElements();

				string responseContent = FormatResponseContent(wsCustomers);

				if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				{
					companyObj = new List<company>();
				}
				else
				{
					companyObj = JsonConvert.DeserializeObject<List<company>>(wsCustomers);
				}

				foreach (company co in companyObj)
				{
					await App.Database.SaveCompanyAsync(co);
				}
			}
			catch
			{
				await _DialogService.DisplayAlert("Error", "There was a problem loading customers. Please ensure you have a network connection.", "OK");
			}

			DefaultDownloadStatusOneLbl = "Progress (step 2 of 10): 20%";
			DefaultDownloadStatusTwoLbl = "Company Lists: 100%";

			foreach (cattype ct in checklistArrayList)
			{
				DefaultDownloadStatusOneLbl = "Progress (step 3 of 10): 30%";
				DefaultDownloadStatusTwoLbl = ct.n + " Cats & Subs: 0%";
				await LoadChecklistCategoriesAndSubCategories(ct);
			}

			await LoadJobTypes();
		}

		/// <summary>
		/// Sends catid "0" to fetch every category of the type's report type with its
		/// subcategories. All INSERTs for the type are built as SQL text and run in one
		/// ExecuteTrans call. Failures show an alert and return, and LoadCustomers then continues
		/// with the next type.
		/// </summary>
		private async Task LoadChecklistCategoriesAndSubCategories(cattype ct)
		{
			Dictionary<string, string> responseValues = new Dictionary<string, string>();
			responseValues["userid"] = _Variables.Userid;
			responseValues["uuid"] = _Variables.UUID;
			responseValues["reporttype"] = ct.r;
			responseValues["catid"] = "0";

			try
			{
				string wsCategoresAndSubCategories = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getCatsAndSubs", responseValues);
				wsCategoresAndSubCategories = wsCategoresAndSubCategories.RemoveXmlElements();

				List<catDownload> catDownloadObj = null;
				string responseContent = FormatResponseContent(wsCategoresAndSubCategories);

				if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				{
					catDownloadObj = new List<catDownload>();
				}
				else
				{
					catDownloadObj = JsonConvert.DeserializeObject<List<catDownload>>(wsCategoresAndSubCategories);
				}


				ArrayList queries = new ArrayList();

				foreach (catDownload catDown in catDownloadObj)
				{
					// Columns j and jc are fixed at -1, m at '' and i at 'N'. Only c, n, r and s
					// come from the reply.
					queries.Add("INSERT INTO cat(c, n, r, j, jc, m, i, s) VALUES("
								   + catDown.c.ToString() + ", "
								   + "'" + catDown.cn.Replace("'", "''") + "', "
								   + "'" + catDown.r.Replace("'", "''") + "', "
								   + (-1).ToString() + ", "
								   + (-1).ToString() + ", "
								   + "'', "
								   + "'N',"
								   + SqlLiteral(catDown.cs)
								   + ")");

					foreach (wsSubCat subCats in catDown.subCats)
					{
						// Besides the reply values s, c, sn, ss and nr, the insert fixes i, yb and
						// nb at 'N', j and jc at -1, and p, f and m at 0.
						queries.Add("INSERT INTO subcat(s, c, n, i, j, jc, yb, nb, p, f, m, st, nr) VALUES("
									   + subCats.s.ToString() + ", "
									   + subCats.c.ToString() + ", "
									   + "'" + subCats.sn.Replace("'", "''") + "', "
									   + "'N', "
									   + (-1).ToString() + ", "
									   + (-1).ToString() + ", "
									   + "'N', "
									   + "'N', "
									   + 0.ToString() + ", "
									   + 0.ToString() + ", "
									   + 0.ToString() + ", "
									   + SqlLiteral(subCats.ss) + ", "
									   + "'" + subCats.nr.Replace("'", "''") + "'"
									   + ")");
					}
				}

				await App.Database.ExecuteTrans(queries);

				DefaultDownloadStatusOneLbl = "Progress (step 3 of 10): 30%";
				DefaultDownloadStatusTwoLbl = ct.n + " -  Cats & Subs: 100%";
			}
			catch
			{
				await _DialogService.DisplayAlert("Error", "There was a problem loading checklist categories And sub categories. Please ensure you have a network connection.", "OK");
				return;
			}
		}

		/// <summary>
		/// Step 4. It is reached from LoadCustomers in full mode and from the end of
		/// LoadIncrementalDBDownload in incremental mode, so from here on both modes run the same
		/// steps.
		/// </summary>
		private async Task LoadJobTypes()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 4 of 10): 30%";
			DefaultDownloadStatusTwoLbl = "Job Type Lists: 0%";

			Dictionary<string, string> responseValues = new Dictionary<string, string>();
			responseValues["uuid"] = _Variables.UUID;
			responseValues["userid"] = _Variables.Userid;
			responseValues["accountID"] = _Variables.AccountID.ToString();

			try
			{
				string UserJobTypesResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getJobTypesByUser", responseValues);

				List<jobTypes> jobTypesObj = null;
				string responseContent = FormatResponseContent(UserJobTypesResponse);

				if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				{
					jobTypesObj = new List<jobTypes>();
				}
				else
				{
					jobTypesObj = JsonConvert.DeserializeObject<List<jobTypes>>(UserJobTypesResponse);
				}

				foreach (jobTypes jt in jobTypesObj)
				{
					await App.Database.SaveJobTypesAsync(jt);
				}
			}
			catch
			{
				await _DialogService.DisplayAlert("Error", "There was a problem loading a photo. Please ensure you have a network connection.", "OK");
			}

			DefaultDownloadStatusOneLbl = "Progress (step 4 of 10): 40%";
			DefaultDownloadStatusTwoLbl = "Job Type Lists: 100%";

			await LoadAccountSettings();
		}

		/// <summary>
		/// Step 5. Each reply object is copied field by field into the short-named accountSettings
		/// columns before saving.
		/// </summary>
		private async Task LoadAccountSettings()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 5 of 10): 40%";
			DefaultDownloadStatusTwoLbl = "Account Settings: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["accountID"] = _Variables.AccountID.ToString();

			try
			{
				List<wsAccountSettings> accountSettingsObj = null;
				string wsAccountSettings = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getAccountSettings", values);
				wsAccountSettings = wsAccountSettings.RemoveXmlElements();
				string responseContent = FormatResponseContent(wsAccountSettings);

				if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				{
					accountSettingsObj = new List<wsAccountSettings>();
				}
				else
				{
					accountSettingsObj = JsonConvert.DeserializeObject<List<wsAccountSettings>>(wsAccountSettings);
				}

				foreach (wsAccountSettings acn in accountSettingsObj)
				{
					accountSettings sup = new accountSettings();
					sup.fOne = acn.f1;
					sup.fTwo = acn.f2;
					sup.fThree = acn.f3;
					sup.mon = acn.miscOneName;
					sup.mov = acn.miscOneValue;
					sup.mtn = acn.miscTwoName;
					sup.mtv = acn.miscTwoValue;
					sup.ujb = acn.useJobBank;
					sup.cgf = acn.cgf;
					sup.rdiv = acn.RequireDivision;
					sup.rl = acn.RequireLocation;
					sup.rsc = acn.RequireSiteContact;
					sup.rpt = acn.RequirePositionTitle;
					sup.rgc = acn.RequireGenContractor;
					sup.rdesc = acn.RequireDescription;
					sup.re = acn.RequireEmployees;
					sup.rc = acn.RequireContractors;
					sup.rcc = acn.RequireClosingComments;
					sup.sci = acn.SubContractorInclude;
					sup.dtsip = acn.DefaultToScheduledInProgress;

					await App.Database.SaveAccountSettingsAsync(sup);
				}
			}
			catch
			{
				await _DialogService.DisplayAlert("Error", "There was a problem loading account settings. Please ensure you have a network connection.", "OK");
			}

			DefaultDownloadStatusOneLbl = "Progress (step 5 of 10): 50%";
			DefaultDownloadStatusTwoLbl = "Account Settings: 100%";

			await LoadSeverityRatings();
		}

		/// <summary>
		/// Step 6, 50% to 60%.
		/// </summary>
		private async Task LoadSeverityRatings()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 6 of 10): 50%";
			DefaultDownloadStatusTwoLbl = "Severity Ratings: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;

			try
			{
				string severityRatingsResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/selectSeverityRatings", values);

				List<severityRatings> sievertyRatingsObj = null;
				string responseContent = FormatResponseContent(severityRatingsResponse);

				if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				{
					sievertyRatingsObj = new List<severityRatings>();
				}
				else
				{
					sievertyRatingsObj = JsonConvert.DeserializeObject<List<severityRatings>>(severityRatingsResponse);
				}

				foreach (severityRatings sr in sievertyRatingsObj)
				{
					await App.Database.SaveSeverityRatingsAsync(sr);
				}
			}
			catch
			{
				await _DialogService.DisplayAlert("Error", "There was a problem loading severity ratings. Please ensure you have a network connection.", "OK");
			}

			DefaultDownloadStatusOneLbl = "Progress (step 6 of 10): 60%";
			DefaultDownloadStatusTwoLbl = "Severity Ratings: 100%";

			await LoadContributingFactors();
		}

		/// <summary>
		/// Step 7. From here on the steps have no catch of their own, so an exception travels back
		/// up the awaited chain. In incremental mode it is caught by the try in LoadSyncTable,
		/// which started that path.
		/// </summary>
		private async Task LoadContributingFactors()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 7 of 10): 60%";
			DefaultDownloadStatusTwoLbl = "Contributing Factors: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			string contributingFactorKeysResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/selectContributingFactors", values);
			contributingFactorKeysResponse = contributingFactorKeysResponse.RemoveXmlElements();

			List<contributingFactors> contributingFactorKeysObj = null;
			string responseContent = FormatResponseContent(contributingFactorKeysResponse);

			if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
			{
				contributingFactorKeysObj = new List<contributingFactors>();
			}
			else
			{
				contributingFactorKeysObj = JsonConvert.DeserializeObject<List<contributingFactors>>(contributingFactorKeysResponse);
			}

			foreach (contributingFactors cs in contributingFactorKeysObj)
			{
				await App.Database.SaveContributingFactorsAsync(cs);
			}

			DefaultDownloadStatusOneLbl = "Progress (step 7 of 10): 70%";
			DefaultDownloadStatusTwoLbl = "Contributing Factors: 100%";

			await LoadResponsibleParties();
		}

		/// <summary>
		/// Step 8, first part, 70% to 73%.
		/// </summary>
		private async Task LoadResponsibleParties()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 8 of 10): 70%";
			DefaultDownloadStatusTwoLbl = "Responsible Parties: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["accountID"] = _Variables.AccountID.ToString();

			string responsiblePartyResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getrespparty", values);
			responsiblePartyResponse = responsiblePartyResponse.RemoveXmlElements();

			List<responsibleParties> responsiblePartyObj = null;
			string responseContent = FormatResponseContent(responsiblePartyResponse);

			if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				responsiblePartyObj = new List<responsibleParties>();
			else
				responsiblePartyObj = JsonConvert.DeserializeObject<List<responsibleParties>>(responsiblePartyResponse);

			foreach (responsibleParties rp in responsiblePartyObj)
				await App.Database.SaveResponsiblePartiesAsync(rp);

			DefaultDownloadStatusOneLbl = "Progress (step 8 of 10): 73%";
			DefaultDownloadStatusTwoLbl = "Responsible Parties: 100%";

			await LoadResponsiblePartiesCustomerExcludes();
		}

		/// <summary>
		/// Step 8, second part, 73% to 76%.
		/// </summary>
		private async Task LoadResponsiblePartiesCustomerExcludes()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 8 of 10): 73%";
			DefaultDownloadStatusTwoLbl = "Responsible Parties Customer Excludes: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["accountID"] = _Variables.AccountID.ToString();

			string resPartyCompanyExcludesResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getresppartycompanyexcludes", values);

			List<responsiblePartiesCustomerExcludes> responsiblePartiesCustomerExcludeObj = null;
			string responseContent = FormatResponseContent(resPartyCompanyExcludesResponse);

			if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				responsiblePartiesCustomerExcludeObj = new List<responsiblePartiesCustomerExcludes>();
			else
				responsiblePartiesCustomerExcludeObj = JsonConvert.DeserializeObject<List<responsiblePartiesCustomerExcludes>>(resPartyCompanyExcludesResponse);

			foreach (responsiblePartiesCustomerExcludes rpc in responsiblePartiesCustomerExcludeObj)
				await App.Database.SaveResponsiblePartiesCustomerExcludesAsync(rpc);

			DefaultDownloadStatusOneLbl = "Progress (step 8 of 10): 76%";
			DefaultDownloadStatusTwoLbl = "Responsible Parties Customer Excludes: 100%";

			await LoadResponsiblePartiesCustomerIncludes();
		}

		/// <summary>
		/// Step 8, last part. App mode "B" finishes the download here: it stores today's MM/dd/yyyy
		/// date, clears Downloading and skips the job bank tables and the sync table, in both
		/// modes.
		/// </summary>
		private async Task LoadResponsiblePartiesCustomerIncludes()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 8 of 10): 76%";
			DefaultDownloadStatusTwoLbl = "Responsible Parties Customer Includes: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["accountID"] = _Variables.AccountID.ToString();

			string resPartyIncludesResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getresppartycompanyincludes", values);

			List<responsiblePartiesCustomerIncludes> responsiblePartiesCustomerIncludeObj = null;
			string responseContent = FormatResponseContent(resPartyIncludesResponse);

			if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				responsiblePartiesCustomerIncludeObj = new List<responsiblePartiesCustomerIncludes>();
			else
				responsiblePartiesCustomerIncludeObj = JsonConvert.DeserializeObject<List<responsiblePartiesCustomerIncludes>>(resPartyIncludesResponse);

			foreach (responsiblePartiesCustomerIncludes rpci in responsiblePartiesCustomerIncludeObj)
				await App.Database.SaveResponsiblePartiesCustomerIncludesAsync(rpci);

			DefaultDownloadStatusOneLbl = "Progress (step 8 of 10): 80%";
			DefaultDownloadStatusTwoLbl = "Responsible Parties Customer Includes: 100%";

			if (_Variables.AppMode == "B")
			{
				DefaultDownloadStatusOneLbl = "Progress (step 10 of 10): 100%";
				DefaultDownloadStatusTwoLbl = "Download Complete";
				_Variables.DBDownload = DateTime.Now.ToString("MM/dd/yyyy");
				_DownloadDefaultStarted = 0;
				_Variables.Downloading = _DownloadDefaultStarted;
				IsBusy = false;
			}

			else
				await LoadJobBankGroups();
		}

		/// <summary>
		/// Step 9 begins. Each group is stored with g taken from jbg and n from gn.
		/// </summary>
		private async Task LoadJobBankGroups()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 9 of 10): 80%";
			DefaultDownloadStatusTwoLbl = "Job Bank Groups: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["accountid"] = _Variables.AccountID.ToString();

			string jobbankgroupsResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getjobbankgroups", values);
			jobbankgroupsResponse = jobbankgroupsResponse.RemoveXmlElements();

			List<wsJobBankGroups> jobBankGroupsObj = null;
			string responseContent = FormatResponseContent(jobbankgroupsResponse);

			if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
			{
				jobBankGroupsObj = new List<wsJobBankGroups>();
			}
			else
			{
				jobBankGroupsObj = JsonConvert.DeserializeObject<List<wsJobBankGroups>>(jobbankgroupsResponse);
			}

			foreach (wsJobBankGroups jbg in jobBankGroupsObj)
			{
				jobBankGroups set = new jobBankGroups();
				set.g = jbg.jbg;
				set.n = jbg.gn;

				await App.Database.SaveJobBankGroupsAsync(set);
			}

			DefaultDownloadStatusOneLbl = "Progress (step 9 of 10): 83%";
			DefaultDownloadStatusTwoLbl = "Job Bank Groups: 100%";

			await LoadJobBankJobs();
		}

		/// <summary>
		/// Step 9, job bank jobs. Each reply row yields a jobBankJobs row and a jobBankJobsComments
		/// row, both keyed by j and saved one at a time.
		/// </summary>
		private async Task LoadJobBankJobs()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 9 of 10): 83%";
			DefaultDownloadStatusTwoLbl = "Job Bank Jobs: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["accountid"] = _Variables.AccountID.ToString();
			values["jobid"] = "0";
			values["jobbankgroupid"] = "0";

			string jobbankjobsResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getjobbankjobs", values);
			jobbankjobsResponse = jobbankjobsResponse.RemoveXmlElements();

			List<wsJobBankJobs> jobBankJobsObj = null;
			string responseContent = FormatResponseContent(jobbankjobsResponse);

			if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
			{
				jobBankJobsObj = new List<wsJobBankJobs>();
			}
			else
			{
				jobBankJobsObj = JsonConvert.DeserializeObject<List<wsJobBankJobs>>(jobbankjobsResponse);
			}


			int counter = 0;

			foreach (wsJobBankJobs jbj in jobBankJobsObj)
			{
				// Counter is 1-based and follows reply order. It is stored in o.
				counter += 1;

				jobBankJobs djbj = new jobBankJobs();
				djbj.j = jbj.j;
				djbj.n = jbj.n;
				djbj.cn = jbj.c;
				// int.Parse throws on an empty or non-numeric cu or mj.
				djbj.ci = int.Parse(jbj.cu);
				djbj.d = jbj.desc;
				djbj.dv = jbj.dv;
				djbj.l = jbj.l;
				djbj.t = jbj.t;
				djbj.c = jbj.jc;
				djbj.s = jbj.s;
				djbj.p = jbj.p;
				djbj.g = jbj.g;
				djbj.m = int.Parse(jbj.mj);
				djbj.r = jbj.rt;
				djbj.i = jbj.m;
				djbj.u = "N";
				djbj.o = counter;
				djbj.pe = jbj.pe;
				djbj.oj = jbj.j;
				djbj.dd = jbj.d;
				djbj.scl = jbj.scl;
				djbj.sinp = jbj.sinp;
				djbj.siURL = jbj.siURL;
				djbj.sid = jbj.sid;
				// DateTime.Parse reads d with the current culture and rewrites it as yyyy-MM-dd.
				// The raw string is kept in dd.
				djbj.dueDate = DateTime.Parse(jbj.d).ToString("yyyy-MM-dd");
				djbj.pgp = jbj.pgp;

				jobBankJobsComments jbjc = new jobBankJobsComments();

				jbjc.j = jbj.j;
				jbjc.cc = jbj.cc;
				jbjc.dm = jbj.dm;
				jbjc.pm = jbj.pm;
				jbjc.cm = jbj.cm;

				// An empty ne or nc is skipped and the field keeps its default. Any other value is
				// parsed as an integer.
				if (jbj.ne != "")
					jbjc.ne = int.Parse(jbj.ne);

				if (jbj.nc != "")
					jbjc.nc = int.Parse(jbj.nc);

				jbjc.mo = jbj.m1;
				jbjc.mt = jbj.m2;

				await App.Database.SaveJobBankJobsAsync(djbj);
				await App.Database.SaveJobBankCommentsAsync(jbjc);
			}

			DefaultDownloadStatusOneLbl = "Progress (step 9 of 10): 87%";
			DefaultDownloadStatusTwoLbl = "Job Bank Jobs: 100%";

			await LoadJobBankGroupsXRef();
		}
		/// <summary>
		/// Step 9, last part. The 100% labels are overwritten at once by the step-10 labels before
		/// the sync table loads.
		/// </summary>
		private async Task LoadJobBankGroupsXRef()
		{
			DefaultDownloadStatusOneLbl = "Progress (step 9 of 10): 87%";
			DefaultDownloadStatusTwoLbl = "Job Bank Jobs Groups: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["accountid"] = _Variables.AccountID.ToString();

			string jobbankJobGroupsResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getjobsjobbankgroupxref", values);

			List<jobBankJobsGroupsXref> jobbankGroupsXRefObj = null;
			string responseContent = FormatResponseContent(jobbankJobGroupsResponse);

			if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
			{
				jobbankGroupsXRefObj = new List<jobBankJobsGroupsXref>();
			}
			else
			{
				jobbankGroupsXRefObj = JsonConvert.DeserializeObject<List<jobBankJobsGroupsXref>>(jobbankJobGroupsResponse);
			}

			foreach (jobBankJobsGroupsXref jbjbgx in jobbankGroupsXRefObj)
			{
				await App.Database.SaveJobBankJobsGroupsXrefAsync(jbjbgx);
			}

			DefaultDownloadStatusOneLbl = "Progress (step 9 of 10): 100%";
			DefaultDownloadStatusTwoLbl = "Job Bank Jobs Groups: 100%";
			DefaultDownloadStatusOneLbl = "Progress (step 10 of 10): 0%";
			DefaultDownloadStatusTwoLbl = "Sync Table: 0%";

			await LoadSyncTable(false);
		}

		/// <summary>
		/// Fetches the server's sync table. With compareLocalDb false it replaces the local sync
		/// table and marks the download complete. With true it lists the server rows that are new
		/// or changed and hands them to LoadIncrementalDBDownload. The catch also receives
		/// exceptions from the incremental steps it awaits: it resets Downloading and IsBusy after
		/// an alert.
		/// </summary>
		private async Task LoadSyncTable(bool compareLocalDb)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userId"] = _Variables.Userid;
			values["accountId"] = _Variables.AccountID.ToString();

			try
			{
				string syncTableResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getSyncTable", values);

				string responseContent = FormatResponseContent(syncTableResponse);

				List<syncTable> syncTableObj;
				if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
				{
					syncTableObj = new List<syncTable>();
				}
				else
				{
					syncTableObj = JsonConvert.DeserializeObject<List<syncTable>>(syncTableResponse);
				}

				if (compareLocalDb)
				{
					DefaultDownloadStatusOneLbl = "Progress (step 1 of 10): 10%";
					DefaultDownloadStatusTwoLbl = "Table Comparison: 100%";
					incrementalDBDownload = new ArrayList();

					// Rows are matched on SyncTable, AccountId and KeyValue. A server row with no
					// local match is queued with SyncId 0. A local match with a different id is
					// queued with the local SyncId, which later requests send as syncId. Server 12
					// against local 9 queues 9, and equal ids queue nothing.
					foreach (syncTable st in syncTableObj)
					{
						List<syncTable> localSyncTable = await App.Database.QuerySyncTable("SELECT SyncTable, SyncId, AccountId, KeyValue FROM syncTable WHERE SyncTable = ? and AccountId = ? and KeyValue = ?", st.SyncTable, st.AccountId.ToString(), st.KeyValue);

						if (localSyncTable.Count == 0)
						{
							syncTable newsyncTable = new syncTable();
							newsyncTable.AccountId = st.AccountId;
							newsyncTable.SyncTable = st.SyncTable;
							newsyncTable.KeyValue = st.KeyValue;
							newsyncTable.SyncId = 0;

							incrementalDBDownload.Add(newsyncTable);
						}
						else
						{
							foreach (syncTable lst in localSyncTable)
							{
								if (lst.SyncId != st.SyncId)
								{
									syncTable newsyncTable = new syncTable();
									newsyncTable.AccountId = st.AccountId;
									newsyncTable.SyncTable = st.SyncTable;
									newsyncTable.KeyValue = st.KeyValue;
									newsyncTable.SyncId = lst.SyncId;

									incrementalDBDownload.Add(newsyncTable);
								}
							} // end for each local sync table
						} // end if else local sync tables
					} // for each sync table

					await LoadIncrementalDBDownload(0);
				}
				else
				{
					// A full download replaces the whole local sync table with the server's rows.
					await App.Database.DropSyncTablesAsync();

					foreach (syncTable st in syncTableObj)
					{
						await App.Database.SaveSyncTablesAsync(st);
					}

					_Variables.DBDownload = DateTime.Now.ToString("MM/dd/yyyy");
					DefaultDownloadStatusOneLbl = "Progress (step 10 of 10): 100%";
					DefaultDownloadStatusTwoLbl = "Download Complete";
					_DownloadDefaultStarted = 0;
					_Variables.Downloading = _DownloadDefaultStarted;
					IsBusy = false;
				}
			}
			catch
			{
				await _DialogService.DisplayAlert("Error", "There was a problem synching table. Please ensure you have a network connection.", "OK");
				_DownloadDefaultStarted = 0;
				_Variables.Downloading = _DownloadDefaultStarted;
				IsBusy = false;
				return;
			}
		}

		/// <summary>
		/// Handles the entry at syncTableIndex, and each handler calls back here with the next
		/// index. A Category entry runs the category and subcategory walk, which moves to later
		/// entries and the rest of the chain before LoadCategoryArchive runs for it. The same order
		/// holds for Customer entries and LoadCustomerArchive.
		/// </summary>
		private async Task LoadIncrementalDBDownload(int syncTableIndex)
		{
			DefaultDownloadStatusOneLbl = "Progress (step 2 of 10): 10%";
			DefaultDownloadStatusTwoLbl = "Processing Changes: 0%";

			// With an empty list this goes straight to the else branch. Entries whose SyncTable is
			// none of the three names below are skipped.
			if (syncTableIndex <= incrementalDBDownload.Count - 1)
			{
				syncTable st = (syncTable)incrementalDBDownload[syncTableIndex];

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
				else
				{
					await LoadIncrementalDBDownload(syncTableIndex + 1);
				}
			}
			else
			{
				DefaultDownloadStatusOneLbl = "Progress (step 2 of 10): 20%";
				// After the last entry the chain continues at job types. The reference tables
				// dropped in DownloadDefaultDatabases are reloaded from there.
				DefaultDownloadStatusTwoLbl = "Processing Changes: 100%";
				await LoadJobTypes();
			}
		}

		/// <summary>
		/// With cid 0, the reply is the category list for report type rpt and goes to catsObj. Any
		/// other cid fetches that category's subcategories. catIndex carries the position within
		/// catsObj through the recursion.
		/// </summary>
		private async Task LoadChecklistsIncremental(int syncTableIndex, int catIndex, string rpt, int cid, int syncId)
		{
			DefaultDownloadStatusOneLbl = "Progress (step 2 of 10): 15%";
			DefaultDownloadStatusTwoLbl = "Processing Changes: 50%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["reporttype"] = rpt;
			values["catid"] = cid.ToString();
			values["syncId"] = syncId.ToString();

			string catListResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getinspectionlistsInc", values);

			if (cid == 0)
			{
				// insert cats here, then get subcats for each cat
				catsObj = null;
				catsObj = JsonConvert.DeserializeObject<List<wsCat>>(catListResponse);
				await LoadChecklistsCatIncremental(syncTableIndex, cid);
			}
			else
			{
				List<wsSubCat> subCatsObj = null;
				subCatsObj = JsonConvert.DeserializeObject<List<wsSubCat>>(catListResponse);
				await LoadChecklistsSubCatIncremental(syncTableIndex, catIndex, subCatsObj, cid);
			}
		}

		/// <summary>
		/// Removes each archived category with its subcategories, all in one transaction. An empty
		/// reply runs nothing. It does not advance the index because the caller already did.
		/// </summary>
		private async Task LoadCategoryArchive(string rpt, int syncId)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userId"] = _Variables.Userid;
			values["reportType"] = rpt;
			values["accountId"] = _Variables.AccountID.ToString();
			values["syncId"] = syncId.ToString();

			string CatArchiveResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getCategoryArchive", values);
			List<CategoryArchive> catArchiveObj = JsonConvert.DeserializeObject<List<CategoryArchive>>(CatArchiveResponse);
			ArrayList queries = new ArrayList();

			foreach (CategoryArchive subCatArch in catArchiveObj)
			{
				queries.Add("DELETE FROM cat WHERE c = " + subCatArch.CatId.ToString());
				queries.Add("DELETE FROM subcat WHERE c = " + subCatArch.CatId.ToString());
			}

			if (queries.Count > 0)
			{
				await App.Database.ExecuteTrans(queries);
				queries = new ArrayList();
			}
		}

		/// <summary>
		/// Deletes archived subcategories by id, then moves to the next sync entry. SubCategory
		/// entries get no inserts or updates, only these deletions.
		/// </summary>
		private async Task LoadSubCategoryArchive(int syncTableIndex, string rpt, int syncId)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userId"] = _Variables.Userid;
			values["reportType"] = rpt;
			values["accountId"] = _Variables.AccountID.ToString();
			values["syncId"] = syncId.ToString();

			string subCatArchiveResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getSubCategoryArchive", values);

			List<SubCategoryArchive> subCatArchiveObj = JsonConvert.DeserializeObject<List<SubCategoryArchive>>(subCatArchiveResponse);
			ArrayList queries = new ArrayList();

			foreach (SubCategoryArchive subCatArch in subCatArchiveObj)
			{
				queries.Add("DELETE FROM subcat WHERE s = " + subCatArch.SubCatId.ToString());
			}

			if (queries.Count > 0)
			{
				await App.Database.ExecuteTrans(queries);
				queries = new ArrayList();
			}

			await LoadIncrementalDBDownload(syncTableIndex + 1);
		}

		/// <summary>
		/// Deletes archived companies by id. The index was already advanced by
		/// LoadCompanyIncremental.
		/// </summary>
		private async Task LoadCustomerArchive(int syncId)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userId"] = _Variables.Userid;
			values["accountId"] = _Variables.AccountID.ToString();
			values["syncId"] = syncId.ToString();
			

			string custArchiveResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getCustomerArchive", values);

			List<companyArchive> compArchiveObj = JsonConvert.DeserializeObject<List<companyArchive>>(custArchiveResponse);
			ArrayList queries = new ArrayList();

			foreach (companyArchive compArch in compArchiveObj)
			{
				queries.Add("DELETE FROM company WHERE i = " + compArch.CustomerId.ToString());
			}

			if (queries.Count > 0)
			{
				await App.Database.ExecuteTrans(queries);
				queries = new ArrayList();
			}
		}

		/// <summary>
		/// Upserts by category id: a missing c gets the same INSERT as the full download, and an
		/// existing one has only n and s updated. With no categories it moves to the next sync
		/// entry. Otherwise it starts the subcategory walk at index 0.
		/// </summary>
		private async Task LoadChecklistsCatIncremental(int syncTableIndex, int cid)
		{
			ArrayList queries = new ArrayList();

			foreach (wsCat cat in catsObj)
			{
				if ((await App.Database.QueryCatTable("SELECT * FROM cat WHERE c = ?", cat.c.ToString())).Count == 0)
				{
					queries.Add("INSERT INTO cat(c, n, r, j, jc, m, i, s) VALUES("
							   + cat.c.ToString() + ", "
							   + "'" + cat.cn.Replace("'", "''") + "', "
							   + "'" + cat.r.Replace("'", "''") + "', "
							   + (-1).ToString() + ", "
							   + (-1).ToString() + ", "
							   + "'', "
							   + "'N',"
							   + SqlLiteral(cat.cs)
							   + ")");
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

		/// <summary>
		/// Walks catsObj one category per call. For each category it looks up the local SubCategory
		/// sync row whose KeyValue is the category's report type, and uses the first match's SyncId
		/// or 0. That id goes with the subcategory request. With three categories, three requests
		/// run before the next sync entry.
		/// </summary>
		private async Task getInspectionSubCatsInc(int syncTableIndex, int catIndex)
		{
			if (catIndex <= catsObj.Count - 1)
			{
				wsCat cat = catsObj[catIndex];
				int syncId = 0;

				List<syncTable> syncTableObj = await App.Database.QuerySyncTable("SELECT SyncTable, SyncId, AccountId, KeyValue FROM syncTable WHERE SyncTable = ? and KeyValue = ?", "SubCategory", cat.r);

				if (syncTableObj.Count > 0)
				{
					syncId = syncTableObj[0].SyncId;
				}

				await LoadChecklistsIncremental(syncTableIndex, catIndex, cat.r, cat.c, syncId);
			}
			else
			{
				await LoadIncrementalDBDownload(syncTableIndex + 1);
			}
		}

		/// <summary>
		/// Upserts by subcategory id. An update changes only n, st and nr, never the parent c. It
		/// then continues the walk at the next category.
		/// </summary>
		private async Task LoadChecklistsSubCatIncremental(int syncTableIndex, int catIndex, List<wsSubCat> subCatsObj, int cid)
		{
			ArrayList queries = new ArrayList();

			foreach (wsSubCat subCat in subCatsObj)
			{
				if ((await App.Database.QuerySubCatTable("SELECT * FROM subcat WHERE s = ?", subCat.s.ToString())).Count == 0)
				{
					queries.Add("INSERT INTO subcat(s, c, n, i, j, jc, yb, nb, p, f, m, st, nr) VALUES("
								   + subCat.s.ToString() + ","
								   + subCat.c.ToString() + ","
								   + "'" + subCat.sn.Replace("'", "''") + "', "
								   + "'N'," + (-1).ToString() + "," + (-1).ToString() + ","
								   + "'N','N'," + 0.ToString() + "," + 0.ToString() + "," + 0.ToString() + ","
								   + SqlLiteral(subCat.ss) + ","
								   + "'" + subCat.nr.Replace("'", "''") + "'"
								   + ")");
				}
				else
				{
					queries.Add("UPDATE subcat SET n = '" + subCat.sn.Replace("'", "''") + "', st = " + SqlLiteral(subCat.ss)
								   + ", nr = '" + subCat.nr.Replace("'", "''")
								   + "' WHERE s = " + subCat.s.ToString());
				}
			}

			if (queries.Count > 0)
			{
				await App.Database.ExecuteTrans(queries);
				queries = new ArrayList();
			}

			await getInspectionSubCatsInc(syncTableIndex, catIndex + 1);
		}

		/// <summary>
		/// Step 3 of the incremental path. Each company is inserted, or its n and u updated when
		/// its id i already exists. The whole batch runs in one transaction before moving to the
		/// next sync entry.
		/// </summary>
		private async Task LoadCompanyIncremental(int syncTableIndex, int syncId)
		{
			DefaultDownloadStatusOneLbl = "Progress (step 3 of 10): 20%";
			DefaultDownloadStatusTwoLbl = "Processing Companies: 0%";

			Dictionary<string, string> values = new Dictionary<string, string>();
			values["uuid"] = _Variables.UUID;
			values["userid"] = _Variables.Userid;
			values["syskey"] = "YOUR_SYSKEY";
			values["syncId"] = syncId.ToString();

			string custIncResponse = await _RestService.PostWebServiceAsync($"{_Variables.GetSyncDomain()}/loginserv.asmx/getcustomersInc", values);
			List<company> custArr = JsonConvert.DeserializeObject<List<company>>(custIncResponse.RemoveXmlElements());

			ArrayList queries = new ArrayList();

			foreach (company comp in custArr)
			{
				if ((await App.Database.QueryCompany("SELECT * FROM company WHERE i = ?", comp.i.ToString())).Count == 0)
				{
					queries.Add("INSERT INTO company(i, n, u) VALUES("
							   + comp.i.ToString() + ","
							   + "'" + comp.n.Replace("'", "''") + "',"
							   + SqlLiteral(comp.u)
							   + ")");
				}
				else
				{
					queries.Add("UPDATE company SET n = '" + comp.n.Replace("'", "''") + "', u = " + SqlLiteral(comp.u)
								   + " WHERE i = " + comp.i.ToString());
				}
			}

			if (queries.Count > 0)
			{
				await App.Database.ExecuteTrans(queries);
				queries = new ArrayList();
			}

			await LoadIncrementalDBDownload(syncTableIndex + 1);
		}

	}
}
