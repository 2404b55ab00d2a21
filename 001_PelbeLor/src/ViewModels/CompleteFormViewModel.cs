#region References

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using PelbeLor.Services;
using PelbeLor.Services.Routing;
using Splat;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using Xamarin.Forms;

#endregion

namespace PelbeLor.ViewModels
{
	/// <summary>
	///     View model for the Complete Form page.
	/// </summary>
	[QueryProperty(nameof(Id), "id")]
	[QueryProperty(nameof(QuestionsAnsweredText), "answered")]
	public class CompleteFormViewModel : BaseViewModel
	{
		#region Constructor

		/// <summary>
		///     Initializes a new instance of the <see cref="CompleteFormViewModel" /> class.
		/// </summary>
		/// <param name="routing">Handler for push and pop of pages.</param>
		/// <param name="variables">Global variables for this app.</param>
		/// <param name="service">Rest service for contacting with server.</param>
		/// <param name="dialogs">Dialog service for displaying alert dialogs.</param>
		/// <param name="safetyDocsProvider">Provider for Safety Documents.</param>
		public CompleteFormViewModel(IRoutingService routing, IVariables variables, IRestService service, IDialogService dialogs, ISafetyDocItemProvider safetyDocsProvider) : base(routing)
		{
			// Each null dependency falls back to the Splat locator; the parameterless constructor
			// relies on this for all of them.
			_Variables = variables ?? Locator.Current.GetService<IVariables>();
			_Service = service ?? Locator.Current.GetService<IRestService>();
			_Dialogs = dialogs ?? Locator.Current.GetService<IDialogService>();
			// The safety docs provider is built from _Variables, so _Variables must be assigned
			// first.
			SafetyDocsProvider = safetyDocsProvider ?? CreateSafetyDocsProvider();

			PreviewFormCommand = new Command(async () => await PreviewForm());
			CompleteFormCommand = new Command(async () => await CompleteForm());

			// The checkbox colour is fixed at construction and does not follow later changes to
			// the flavour flag.
			CheckboxColor = _Variables.IsValvoToEHS ? CheckboxColor.Orange : CheckboxColor.Green;
		}

		/// <summary>
		///     Constructor only for Xamarin.Forms.Xaml to create an instance at compile time
		/// </summary>
		public CompleteFormViewModel() : this(null, null, null, null, null)
		{
		}

		#endregion

		#region Fields

		private readonly IVariables _Variables;
		private readonly IRestService _Service;
		private readonly IDialogService _Dialogs;
		private string _Id;
		private string _QuestionsAnsweredText;
		private string _ToEmail;
		private string _Cc1Email;
		private string _Cc2Email;
		private string _Cc3Email;
		private bool _IsCc1Selected;
		private bool _IsCc2Selected;
		private bool _IsCc3Selected;
		private RadioButtonListItem _SelectedReportFormat;
		private Location _GeoLocation;
		private string _GeoLocationMapUrl;
		private ISafetyDocItemProvider _SafetyDocsProvider;
		private SafetyDocItem _SafetyDoc1;
		private SafetyDocItem _SafetyDoc2;
		private SafetyDocItem _SafetyDoc3;

		#endregion

		#region Properties

		/// <summary>
		///     ID of the PelbeLor document.
		/// </summary>
		public string Id
		{
			get => _Id;
			set => SetProperty(ref _Id, value);
		}

		/// <summary>
		///     Number of questions have been answered.
		/// </summary>
		public string QuestionsAnsweredText
		{
			get => _QuestionsAnsweredText;
			set => SetProperty(ref _QuestionsAnsweredText, value);
		}

		/// <summary>
		///     Email address the fill report will be sent to when it is completed.
		/// </summary>
		public string ToEmail
		{
			get => _ToEmail;
			set => SetProperty(ref _ToEmail, value);
		}

		/// <summary>
		///     Email address the fill report will be sent to when it is completed.
		/// </summary>
		public string Cc1Email
		{
			get => _Cc1Email;
			set => SetProperty(ref _Cc1Email, value);
		}

		/// <summary>
		///     Email address the fill report will be sent to when it is completed.
		/// </summary>
		public string Cc2Email
		{
			get => _Cc2Email;
			set => SetProperty(ref _Cc2Email, value);
		}

		/// <summary>
		///     Email address the fill report will be sent to when it is completed.
		/// </summary>
		public string Cc3Email
		{
			get => _Cc3Email;
			set => SetProperty(ref _Cc3Email, value);
		}

		/// <summary>
		///     Should Email address one be used for the cc
		/// </summary>
		public bool IsCc1Selected
		{
			get => _IsCc1Selected;
			set => SetProperty(ref _IsCc1Selected, value);
		}

		/// <summary>
		///     Should Email address two be used for the cc
		/// </summary>
		public bool IsCc2Selected
		{
			get => _IsCc2Selected;
			set => SetProperty(ref _IsCc2Selected, value);
		}

		/// <summary>
		///     Should Email address three be used for the cc
		/// </summary>
		public bool IsCc3Selected
		{
			get => _IsCc3Selected;
			set => SetProperty(ref _IsCc3Selected, value);
		}

		/// <summary>
		///     Options for which report format should be generated when the form is completed.
		/// </summary>
		public ObservableCollection<RadioButtonListItem> ReportFormats { get; set; } = new ObservableCollection<RadioButtonListItem>();

		/// <summary>
		///     Selected option for which report format should be generated when the form is completed.
		/// </summary>
		public RadioButtonListItem SelectedReportFormat
		{
			get => _SelectedReportFormat;
			set => SetProperty(ref _SelectedReportFormat, value);
		}

		/// <summary>
		///     Current Geo Location of the users device.
		/// </summary>
		public Location GeoLocation
		{
			get => _GeoLocation;
			set => SetProperty(ref _GeoLocation, value);
		}

		/// <summary>
		///     Optional Geo Location map to display to the user.
		/// </summary>
		public string GeoLocationMapUrl
		{
			get => _GeoLocationMapUrl;
			set => SetProperty(ref _GeoLocationMapUrl, value);
		}

		/// <summary>
		///     Provider for Safety Documents.
		/// </summary>
		public ISafetyDocItemProvider SafetyDocsProvider
		{
			get => _SafetyDocsProvider;
			set => SetProperty(ref _SafetyDocsProvider, value);
		}

		/// <summary>
		///     Safety Doc #1
		/// </summary>
		public SafetyDocItem SafetyDoc1
		{
			get => _SafetyDoc1;
			set => SetProperty(ref _SafetyDoc1, value);
		}

		/// <summary>
		///     Safety Doc #2
		/// </summary>
		public SafetyDocItem SafetyDoc2
		{
			get => _SafetyDoc2;
			set => SetProperty(ref _SafetyDoc2, value);
		}

		/// <summary>
		///     Safety Doc #3
		/// </summary>
		public SafetyDocItem SafetyDoc3
		{
			get => _SafetyDoc3;
			set => SetProperty(ref _SafetyDoc3, value);
		}

		/// <summary>
		///     Command to run when the user clicks the Preview Button.
		/// </summary>
		public Command PreviewFormCommand { get; }

		/// <summary>
		///     Command to run when the user clicks the Complete form Button.
		/// </summary>
		public Command CompleteFormCommand { get; }

		/// <summary>
		///     Checkbox Color
		/// </summary>
		public CheckboxColor CheckboxColor { get; set; }

		#endregion

		#region Methods

		/// <summary>
		///     Method to run when the page appears.
		/// </summary>
		protected override Task OnPageAppearing()
		{
			// Loading is synchronous, so IsBusy is set and cleared before any binding update is
			// drawn; the base call then awaits ad loading.
			IsBusy = true;

			//Load Radio buttons.
			LoadReportFormats();
			LoadEmailAddresses();
			IsBusy = false;
			return base.OnPageAppearing();
		}

		/// <summary>
		///     Raises the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property.  <br />Leave empty to autofill.</param>
		protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// The base raises the event first; the checks below then mirror cc changes into the
			// shared variables.
			base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(GeoLocation))
			{
				SetGeoLocationMap();
			}

			// An address edit is copied only while its box is checked; unchecking writes an empty
			// string, and rechecking copies the current address.
			if (propertyName == nameof(Cc1Email) && IsCc1Selected)
			{
				_Variables.EmailCC1 = Cc1Email;
			}

			if (propertyName == nameof(IsCc1Selected))
			{
				_Variables.EmailCC1 = IsCc1Selected ? Cc1Email : string.Empty;
			}

			if (propertyName == nameof(Cc2Email) && IsCc2Selected)
			{
				_Variables.EmailCC2 = Cc2Email;
			}

			if (propertyName == nameof(IsCc2Selected))
			{
				_Variables.EmailCC2 = IsCc2Selected ? Cc2Email : string.Empty;
			}

			if (propertyName == nameof(Cc3Email) && IsCc3Selected)
			{
				_Variables.EmailCC3 = Cc3Email;
			}

			if (propertyName == nameof(IsCc3Selected))
			{
				_Variables.EmailCC3 = IsCc3Selected ? Cc3Email : string.Empty;
			}
		}

		/// <summary>
		///     Create URL to show to user for map showing there current location.
		/// </summary>
		private void SetGeoLocationMap()
		{
			// With no location the URL is cleared, which also raises its change notification.
			if (GeoLocation == null)
			{
				GeoLocationMapUrl = null;
				return;
			}

			// The date is sent as local time, offset and standard zone name joined by "~", using
			// the current culture's formatting.
			var currentDateTime = $"{DateTime.Now}~{new DateTimeOffset(DateTime.Now).Offset}~{TimeZoneInfo.Local.StandardName}";

			// English gives "0", every other language "1".
			var lang = "0";
			if (_Variables.IsEnglish())
			{
				lang = "0";
			}
			else
			{
				lang = "1";
			}

			GeoLocationMapUrl = $"https://login.formsportal.example/geoLocation.aspx?" +
			                    $"lat={Convert.ToString(GeoLocation.Latitude, CultureInfo.InvariantCulture)}" +
			                    $"&lon={Convert.ToString(GeoLocation.Longitude, CultureInfo.InvariantCulture)}" +
			                    $"&FormsId={Id}" +
			                    $"&userId={_Variables.FormsUserId}" +
			                    $"&dt={Uri.EscapeDataString(currentDateTime)}" +
			                    $"&lang={lang}";
		}

		/// <summary>
		///     Load report formats based on app flavor.
		/// </summary>
		private void LoadReportFormats()
		{
			// Formats are added only once per instance, so reappearing keeps the list and the
			// user's choice.
			if (ReportFormats.Count > 0)
			{
				return;
			}

			if (_Variables.IsValvoToEHS)
			{
				ReportFormats.Add(new RadioButtonListItem
				{
					Label = "PDF",
					Value = "1",
					Color = RadioButtonColor.Orange
				});

				ReportFormats.Add(new RadioButtonListItem
				{
					Label = "XLS",
					Value = "2",
					Color = RadioButtonColor.Orange
				});
			}
			else
			{
				ReportFormats.Add(new RadioButtonListItem
				{
					Label = "PDF",
					Value = "1",
					Color = RadioButtonColor.Green
				});

				ReportFormats.Add(new RadioButtonListItem
				{
					Label = "XLS",
					Value = "2",
					Color = RadioButtonColor.Green
				});
			}

			// PDF, the first item, is the default when nothing is selected yet.
			if (SelectedReportFormat == null)
			{
				SelectedReportFormat = ReportFormats[0];
			}
		}

		/// <summary>
		///     Loads user's email address and cc's
		/// </summary>
		private void LoadEmailAddresses()
		{
			// Only empty fields are filled from the stored values, so edits made on this page
			// survive a reappearance.
			if (string.IsNullOrWhiteSpace(ToEmail))
			{
				ToEmail = _Variables.UsersEmail;
			}

			if (string.IsNullOrWhiteSpace(Cc1Email))
			{
				// Clearing and then setting the checkbox runs OnPropertyChanged, which writes the
				// shared cc variable back; when the address is empty it writes an empty string.
				IsCc1Selected = false;
				if (!string.IsNullOrWhiteSpace(_Variables.EmailCC1))
				{
					Cc1Email = _Variables.EmailCC1;
					IsCc1Selected = true;
				}
			}

			if (string.IsNullOrWhiteSpace(Cc2Email))
			{
				IsCc2Selected = false;
				if (!string.IsNullOrWhiteSpace(_Variables.EmailCC2))
				{
					Cc2Email = _Variables.EmailCC2;
					IsCc2Selected = true;
				}
			}

			if (string.IsNullOrWhiteSpace(Cc3Email))
			{
				IsCc3Selected = false;
				if (!string.IsNullOrWhiteSpace(_Variables.EmailCC3))
				{
					Cc3Email = _Variables.EmailCC3;
					IsCc3Selected = true;
				}
			}
		}

		/// <summary>
		///     Get ValidationErrors for Filling out the report.
		/// </summary>
		/// <returns>Validation Errors</returns>
		private string GetValidationErrors()
		{
			var validationErrors = new StringBuilder();
			// The To address is always required; cc addresses are checked only when filled in.
			if (!ToEmail.IsEmailAddress())
			{
				validationErrors.AppendLine($"{LocalizationResources.AppResources.ValidEmailErrorTxt}");
			}

			if (!string.IsNullOrWhiteSpace(Cc1Email) && !Cc1Email.IsEmailAddress())
			{
				validationErrors.AppendLine($"{LocalizationResources.AppResources.ValidCC1EmailErrorTxt}");
			}

			if (!string.IsNullOrWhiteSpace(Cc2Email) && !Cc2Email.IsEmailAddress())
			{
				validationErrors.AppendLine($"{LocalizationResources.AppResources.ValidCC2EmailErrorTxt}");
			}

			if (!string.IsNullOrWhiteSpace(Cc3Email) && !Cc3Email.IsEmailAddress())
			{
				validationErrors.AppendLine($"{LocalizationResources.AppResources.ValidCC3EmailErrorTxt}");
			}

			if (SelectedReportFormat == null)
			{
				validationErrors.AppendLine($"{LocalizationResources.AppResources.FormatReportErrorTxt}");
			}

			// An empty result means no errors; each error is on its own line.
			return validationErrors.ToString();
		}

		/// <summary>
		///     Create a PDF based on the form results and open in a new web browser.
		/// </summary>
		private async Task PreviewForm()
		{
			IsBusy = true;

			var htmlUrl = await CreatePdfPreviewInService();

			// A null or blank result, including any exception in the REST call, shows the preview
			// alert.
			if (string.IsNullOrWhiteSpace(htmlUrl))
			{
				await _Dialogs.DisplayAlert(LocalizationResources.AppResources.AlertTitleCreatePreview, LocalizationResources.AppResources.AlertMessageCreatePreview, LocalizationResources.AppResources.AlertBtnOK);
				IsBusy = false;
				return;
			}

			//Open the preview in the browser.
			await _Dialogs.OpenUrl(htmlUrl);
			IsBusy = false;
		}

		/// <summary>
		///     Rest call to Create a PDF based on the form results and open in a new web browser.
		/// </summary>
		private async Task<string> CreatePdfPreviewInService()
		{
			try
			{
				var log = await _Service.PreviewReportAsync(Id);
				return log;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		///     Create a string list of emails seperated by commas.
		/// </summary>
		/// <returns>List of emails.</returns>
		private string CreateEmailAddressList()
		{
			var emailAddresses = ToEmail;

			if (Cc1Email.IsEmailAddress())
			{
				emailAddresses = emailAddresses + $",{Cc1Email}";
			}

			if (Cc2Email.IsEmailAddress())
			{
				emailAddresses = emailAddresses + $",{Cc2Email}";
			}

			if (Cc3Email.IsEmailAddress())
			{
				emailAddresses = emailAddresses + $",{Cc3Email}";
			}

			return emailAddresses;
		}

		/// <summary>
		///     Create a string list of URLS to the Safety Documents to email.
		/// </summary>
		/// <returns>List of URLs</returns>
		private string CreateSafetyDocsUrlsList()
		{
			// Document names are joined with "~" and no separator comes first; for example with
			// docs 1 and 3 set the result is "doc1~doc3".
			var safetyDocsUrls = string.Empty;

			if (!string.IsNullOrWhiteSpace(SafetyDoc1?.FullName))
			{
				safetyDocsUrls = safetyDocsUrls + SafetyDoc1.FullName;
			}

			if (!string.IsNullOrWhiteSpace(SafetyDoc2?.FullName))
			{
				safetyDocsUrls = safetyDocsUrls + (string.IsNullOrWhiteSpace(safetyDocsUrls) ? "" : "~") + SafetyDoc2.FullName;
			}

			if (!string.IsNullOrWhiteSpace(SafetyDoc3?.FullName))
			{
				safetyDocsUrls = safetyDocsUrls + (string.IsNullOrWhiteSpace(safetyDocsUrls) ? "" : "~") + SafetyDoc3.FullName;
			}

			return safetyDocsUrls;
		}

		/// <summary>
		///     Complete the form and email the report.
		/// </summary>
		private async Task CompleteForm()
		{
			IsBusy = true;
			var validationErrors = GetValidationErrors();
			// Validation errors end the command before the confirmation dialog.
			if (!string.IsNullOrWhiteSpace(validationErrors))
			{
				await _Dialogs.DisplayAlert($"{LocalizationResources.AppResources.AlertTitleError}", validationErrors, LocalizationResources.AppResources.AlertBtnOK);
				IsBusy = false;
				return;
			}

			if (await _Dialogs.DisplayYesNoAlert(LocalizationResources.AppResources.AlertTitleCompleteForm, LocalizationResources.AppResources.AlertMessageCompleteForm, LocalizationResources.AppResources.Btn_Yes, LocalizationResources.AppResources.Btn_No))
			{
				var log = await EmailReportThroughService();

				//Server error
				if (log == null)
				{
					await _Dialogs.DisplayAlert(LocalizationResources.AppResources.AlertTitleCanntComplete, LocalizationResources.AppResources.AlertMessageCanntComplete, LocalizationResources.AppResources.AlertBtnOK);
					IsBusy = false;
					return;
				}

				// The form is marked complete only when the server returns exactly "Ok"; any other
				// text is shown as the error, with <br/> turned into line breaks.
				if (log == "Ok")
				{
					var result = await CompleteFormThroughService();
					if (!result)
					{
						// IsBusy is cleared before the alert here, but after the alert on the
						// other early returns.
						IsBusy = false;
						await _Dialogs.DisplayAlert(LocalizationResources.AppResources.AlertTitleCouldtntComplete, LocalizationResources.AppResources.AlertMessageCouldntComplete, LocalizationResources.AppResources.AlertBtnOK);
						return;
					}

					await _Dialogs.DisplayAlert(LocalizationResources.AppResources.AlertTitleFormComplete, LocalizationResources.AppResources.AlertMessageCompleteForm, LocalizationResources.AppResources.AlertBtnOK);
					// A form counts as completed only after both the email and the status update
					// succeed.
					await Routing.NavigateTo("///forms");
				}
				else
				{
					await _Dialogs.DisplayAlert(LocalizationResources.AppResources.AlertMessageFormErrorForm, log.Replace("<br/>", "\r\n"), LocalizationResources.AppResources.AlertBtnOK);
				}
			}

			IsBusy = false;
		}

		/// <summary>
		///     Rest Call to mark the form as complete.
		/// </summary>
		/// <returns></returns>
		private async Task<bool> CompleteFormThroughService()
		{
			try
			{
				// "C" is the status code sent to mark the form complete; any exception counts as
				// failure.
				var result = await _Service.UpdateStatusAsync(Id, "C");
				return result;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		///     Rest Call to email the report.
		/// </summary>
		/// <returns>Results from the rest call.</returns>
		private async Task<string> EmailReportThroughService()
		{
			try
			{
				// SelectedReportFormat must be set, which validation ensures before this is
				// called.
				var log = await _Service.EmailReportAsync(Id, CreateEmailAddressList(), SelectedReportFormat.Value, CreateSafetyDocsUrlsList());
				return log;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		///     Create Safety Docs provider.
		/// </summary>
		/// <returns>Safety Docs provider.</returns>
		private WebServiceSafetyDocItemProvider CreateSafetyDocsProvider()
		{
			// The request data is built at construction from the account ID held at that moment.
			var requestData = new System.Collections.Generic.Dictionary<string, string>
			{
				{"accountId", _Variables.AccountID.ToString()},
				{"productId", "9"},
				{"syskey", "YOUR_SYSKEY"}
			};

			var provider = new WebServiceSafetyDocItemProvider(RestService.SafetyDocsUrl, requestData);
			return provider;
		}

		#endregion
	}
}
