/*
 * Runs a two-step user registration form for a Xamarin.Forms page, with services resolved through
 * Splat's locator unless passed in. On appearing, it fills the "how did you hear about us" and
 * state drop-downs locally and loads the service-group checkboxes from the server, then shows step
 * one. Step one checks the name and email fields and posts them; a 200 reply stores the returned
 * user id and switches to step two. Step two checks those fields again, requires a company,
 * gathers the address and up to two checked service groups, and posts everything with the stored
 * id. On success it closes the modal page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Splat;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Sri.Xamarin.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyReports.Services;
using SafetyReports.Models;
using SafetyInspection.Models;
using SafetyReports.Resources;
using SafetyReports.Utilities;


namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// Holds the form fields, the drop-down and checkbox collections, and the step flags the view
    /// binds to; newUserId carries the server's id from step one into step two.
    /// </summary>
    class RegistrationViewModel : BaseViewModel
    {
        /// <summary>
        /// Taken from the constructor argument when one is given, otherwise resolved from the
        /// locator.
        /// </summary>
        readonly IRoutingService _NavigationService;
        readonly IDialogService _DialogService;
        readonly IRestService _RestService;
        readonly IVariables _Variables;
        /// <summary>
        /// Always resolved from the locator, whatever routing argument the constructor received.
        /// </summary>
        readonly IRoutingService _Routing;

        #region Properties

        private string _HeaderImg;
        public string HeaderImg { get => _HeaderImg; set => SetProperty(ref _HeaderImg, value); }

        /// <summary>
        /// The two step flags are always set as an opposite pair, so only one step is visible at a
        /// time.
        /// </summary>
        private bool _IsStepOneVisible;
        public bool IsStepOneVisible { get => _IsStepOneVisible; set => SetProperty(ref _IsStepOneVisible, value); }

        private bool _IsStepTwoVisible;
        public bool IsStepTwoVisible { get => _IsStepTwoVisible; set => SetProperty(ref _IsStepTwoVisible, value); }

        private string _FirstName;
        public string FirstName { get => _FirstName; set => SetProperty(ref _FirstName, value); }

        private string _LastName;
        public string LastName { get => _LastName; set => SetProperty(ref _LastName, value); }

        private string _JobTitle;
        public string JobTitle { get => _JobTitle; set => SetProperty(ref _JobTitle, value); }

        private string _Email;
        public string Email { get => _Email; set => SetProperty(ref _Email, value); }

        private string _ConfirmEmail;
        public string ConfirmEmail { get => _ConfirmEmail; set => SetProperty(ref _ConfirmEmail, value); }

        private DropDownListItem _SelectedHowDidYouHearAboutUs;
        public DropDownListItem SelectedHowDidYouHearAboutUs { get => _SelectedHowDidYouHearAboutUs; set => SetProperty(ref _SelectedHowDidYouHearAboutUs, value); }
        /// <summary>
        /// Filled once by LoadHowDidYouHearAboutUs; its first entry "Select" marks that nothing has
        /// been chosen yet.
        /// </summary>
        public ObservableCollection<DropDownListItem> HowDidYouHearAboutUs { get; }

        private string _Company;
        public string Company { get => _Company; set => SetProperty(ref _Company, value); }

        private string _Address1;
        public string Address1 { get => _Address1; set => SetProperty(ref _Address1, value); }

        private string _Address2;
        public string Address2 { get => _Address2; set => SetProperty(ref _Address2, value); }

        private string _City;
        public string City { get => _City; set => SetProperty(ref _City, value); }

        private DropDownListItem _SelectedState;
        public DropDownListItem SelectedState { get => _SelectedState; set => SetProperty(ref _SelectedState, value); }
        /// <summary>
        /// Has no default selection, so SelectedState can stay null and step two then sends a null
        /// state.
        /// </summary>
        public ObservableCollection<DropDownListItem> States { get; }

        private string _ZipCode;
        public string ZipCode { get => _ZipCode; set => SetProperty(ref _ZipCode, value); }

        private string _PhoneNumber;
        public string PhoneNumber { get => _PhoneNumber; set => SetProperty(ref _PhoneNumber, value); }

        private string _CellPhoneNumber;
        public string CellPhoneNumber { get => _CellPhoneNumber; set => SetProperty(ref _CellPhoneNumber, value); }

        public ObservableCollection<CheckboxListItem> CheckboxItems { get; }

        /// <summary>
        /// Read only in RegisterStepTwo, where each element is cast to CheckboxListItem, so any
        /// other element type makes the cast throw; only items with IsChecked set are counted.
        /// </summary>
        public IList<object> SelectedCheckboxItems { get; }

        #endregion

        #region Commands

        public ICommand CancelCommand { get; set; }
        public ICommand ContinueCommand { get; set; }
        public ICommand RegisterCommand { get; set; }

        #endregion

        /// <summary>
        /// Starts as "0", is set from the step-one reply, and is reset to "0" when step two's
        /// revalidation fails.
        /// </summary>
        string newUserId = "0";

        /// <summary>
        /// Each optional service falls back to the locator when null; the routing argument goes to
        /// the base class as given, even if it is null.
        /// </summary>
        public RegistrationViewModel(IRoutingService navigationService = null, IDialogService dialogService = null, IRestService restService = null, IRoutingService routing = null)
             : base(routing)
        {
            _NavigationService = navigationService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _Routing = Locator.Current.GetService<IRoutingService>();

            CancelCommand = new Command(() => Cancel());
            ContinueCommand = new Command(() => RegisterStepOne());
            RegisterCommand = new Command(() => RegisterStepTwo());

            States = new ObservableCollection<DropDownListItem>();
            HowDidYouHearAboutUs = new ObservableCollection<DropDownListItem>();
            CheckboxItems = new ObservableCollection<CheckboxListItem>();
            SelectedCheckboxItems = new List<Object>();
        }

        /// <summary>
        /// Passes all nulls, so every service comes from the locator.
        /// </summary>
        public RegistrationViewModel()
             : this(null, null, null, null)
        {
        }

        #region BaseViewModel Overrides

        /// <summary>
        /// Runs each time the page appears. The loaders return early when their collection already
        /// has items, so showing the page again adds no duplicates. Entered fields and newUserId
        /// are kept, but the form goes back to step one.
        /// </summary>
        protected override Task OnPageAppearing()
        {
            IsBusy = true;

            // When SelectedApp is 1, HeaderImg is left as it was. Otherwise a JobStat of exactly
            // "online" picks the normal logo and any other value picks the red one.
            if (_Variables.SelectedApp != 1)
            {
                if (_Variables.JobStat == "online")
                {
                    HeaderImg = "safety_reports_logo.png";
                }
                else
                {
                    HeaderImg = "safety_reports_logo_red.png";
                }
            }

            LoadHowDidYouHearAboutUs();
            LoadStates();
            // LoadChecklists is async void and returns at its first await, so the checkbox items
            // may arrive after IsBusy has been cleared below.
            LoadChecklists();

            IsStepOneVisible = true;
            IsStepTwoVisible = false;
            IsBusy = false;
            return base.OnPageAppearing();
        }

        #endregion
        /// <summary>
        /// Closes the registration page by popping the current modal page, with no prompt and
        /// nothing sent.
        /// </summary>
        private async void Cancel()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        void LoadHowDidYouHearAboutUs()
        {
            // Guard against refilling the list on a later appearance.
            if (HowDidYouHearAboutUs.Count > 0) { return; }

            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "0", Text = "Select" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "1", Text = "Friend/Colleague" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "2", Text = "Website/Search Engines" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "3", Text = "Magazine Advertisement" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "4", Text = "Direct Email" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "5", Text = "Magazine Article" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "6", Text = "Trade Association" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "7", Text = "Trade Show" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "8", Text = "Social Media" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "9", Text = "App Search" });
            HowDidYouHearAboutUs.Add(new DropDownListItem() { Value = "10", Text = "Other" });


            // Selects the "Select" entry (Value "0"), which ValidateUserInput rejects until the
            // user picks a real source.
            SelectedHowDidYouHearAboutUs = HowDidYouHearAboutUs.FirstOrDefault(x => x.Value == "0");
        }

        /// <summary>
        /// Adds 50 two-letter state codes with the same text and value, once only; step two sends
        /// the selected Value.
        /// </summary>
        void LoadStates()
        {
            if (States.Count > 0) { return; }

            States.Add(new DropDownListItem() { Value = "AK", Text = "AK" });
            States.Add(new DropDownListItem() { Value = "AL", Text = "AL" });
            States.Add(new DropDownListItem() { Value = "AR", Text = "AR" });
            States.Add(new DropDownListItem() { Value = "AZ", Text = "AZ" });
            States.Add(new DropDownListItem() { Value = "CA", Text = "CA" });
            States.Add(new DropDownListItem() { Value = "CO", Text = "CO" });
            States.Add(new DropDownListItem() { Value = "CT", Text = "CT" });
            States.Add(new DropDownListItem() { Value = "DE", Text = "DE" });
            States.Add(new DropDownListItem() { Value = "FL", Text = "FL" });
            States.Add(new DropDownListItem() { Value = "GA", Text = "GA" });
            States.Add(new DropDownListItem() { Value = "HI", Text = "HI" });
            States.Add(new DropDownListItem() { Value = "IA", Text = "IA" });
            States.Add(new DropDownListItem() { Value = "ID", Text = "ID" });
            States.Add(new DropDownListItem() { Value = "IL", Text = "IL" });
            States.Add(new DropDownListItem() { Value = "IN", Text = "IN" });
            States.Add(new DropDownListItem() { Value = "KS", Text = "KS" });
            States.Add(new DropDownListItem() { Value = "KY", Text = "KY" });
            States.Add(new DropDownListItem() { Value = "LA", Text = "LA" });
            States.Add(new DropDownListItem() { Value = "MA", Text = "MA" });
            States.Add(new DropDownListItem() { Value = "MD", Text = "MD" });
            States.Add(new DropDownListItem() { Value = "ME", Text = "ME" });
            States.Add(new DropDownListItem() { Value = "MI", Text = "MI" });
            States.Add(new DropDownListItem() { Value = "MN", Text = "MN" });
            States.Add(new DropDownListItem() { Value = "MO", Text = "MO" });
            States.Add(new DropDownListItem() { Value = "MS", Text = "MS" });
            States.Add(new DropDownListItem() { Value = "MT", Text = "MT" });
            States.Add(new DropDownListItem() { Value = "NC", Text = "NC" });
            States.Add(new DropDownListItem() { Value = "ND", Text = "ND" });
            States.Add(new DropDownListItem() { Value = "NE", Text = "NE" });
            States.Add(new DropDownListItem() { Value = "NH", Text = "NH" });
            States.Add(new DropDownListItem() { Value = "NJ", Text = "NJ" });
            States.Add(new DropDownListItem() { Value = "NM", Text = "NM" });
            States.Add(new DropDownListItem() { Value = "NV", Text = "NV" });
            States.Add(new DropDownListItem() { Value = "NY", Text = "NY" });
            States.Add(new DropDownListItem() { Value = "OH", Text = "OH" });
            States.Add(new DropDownListItem() { Value = "OK", Text = "OK" });
            States.Add(new DropDownListItem() { Value = "OR", Text = "OR" });
            States.Add(new DropDownListItem() { Value = "PA", Text = "PA" });
            States.Add(new DropDownListItem() { Value = "RI", Text = "RI" });
            States.Add(new DropDownListItem() { Value = "SC", Text = "SC" });
            States.Add(new DropDownListItem() { Value = "SD", Text = "SD" });
            States.Add(new DropDownListItem() { Value = "TN", Text = "TN" });
            States.Add(new DropDownListItem() { Value = "TX", Text = "TX" });
            States.Add(new DropDownListItem() { Value = "UT", Text = "UT" });
            States.Add(new DropDownListItem() { Value = "VT", Text = "VT" });
            States.Add(new DropDownListItem() { Value = "VA", Text = "VA" });
            States.Add(new DropDownListItem() { Value = "WA", Text = "WA" });
            States.Add(new DropDownListItem() { Value = "WI", Text = "WI" });
            States.Add(new DropDownListItem() { Value = "WV", Text = "WV" });
            States.Add(new DropDownListItem() { Value = "WY", Text = "WY" });
        }

        /// <summary>
        /// Shape of one entry in the getservicegroups JSON array: key "i" holds the value sent back
        /// at registration and key "n" holds the display name.
        /// </summary>
        public class Checklist
        {
            [JsonProperty("i")]
            public string i { get; set; }
            [JsonProperty("n")]
            public string n { get; set; }
        }
        /// <summary>
        /// Builds one checkbox for each service group the server returns. If the call failed, it
        /// has already shown an alert and returned null, so the list just stays empty. A later
        /// appearance will try again, because the count is still zero.
        /// </summary>
        async void LoadChecklists()
        {
            if (CheckboxItems.Count > 0) { return; }

            var serviceGroups = await TryToGetServiceGroups();
            if (serviceGroups == null) { return; }

            foreach (var item in serviceGroups)
            {
                // The label shortens "Industry" to "Ind" with a case-sensitive replace, e.g.
                // "Construction Industry" becomes "Construction Ind".
                CheckboxItems.Add(new CheckboxListItem()
                {
                    Color = Sri.Xamarin.Models.Enums.CheckboxColor.Primary,
                    Value = item.i,
                    Label = item.n.Replace("Industry", "Ind")
                });
            }
        }

        /// <summary>
        /// Step one. It validates the shared fields, posts them, and on a 200 reply moves to step
        /// two with the returned id. Any validation failure has already shown its alert, so it only
        /// returns.
        /// </summary>
        async void RegisterStepOne()
        {
            var validResult = await ValidateUserInput();
            if (!validResult) { return; }

            var parameters = new Dictionary<string, string>
            {
                { "syskey", "YOUR_SYSKEY" },
                { "firstName", FirstName },
                { "lastName", LastName },
                { "title", JobTitle },
                { "email", Email }
            };

            string deviceType = "";
            string deviceNum = "";

            // Platform code pair sent with the source choice: iOS gets "B" and "1", every other
            // platform gets "F" and "2".
            if (DeviceInfo.Platform.ToString() == "iOS")
            {
                deviceType = "B";
                deviceNum = "1";
            }
            else
            {
                deviceType = "F";
                deviceNum = "2";
            }


            // Joins the source text and the device codes with "~", e.g. "Trade Show~B~1" on iOS.
            // An empty or "Select" text would send an empty string, but validation has already
            // rejected those.
            parameters["servlist"] = string.IsNullOrEmpty(SelectedHowDidYouHearAboutUs.Text) || SelectedHowDidYouHearAboutUs.Text == "Select" ? ""
                : SelectedHowDidYouHearAboutUs.Text + "~" + deviceType + "~" + deviceNum;


            try
            {
                var response = await _RestService.RegisterStepOneAsync(parameters);
                // Only a 200 reply advances. Its ResponseData becomes the user id that
                // RegisterStepTwo sends as "userid".
                if (response != null && response.ResponseCode == "200")
                {
                    newUserId = response.ResponseData;

                    IsStepOneVisible = false;
                    IsStepTwoVisible = true;
                }
                else if (response != null && response.ResponseCode == "400")
                {
                    await _DialogService.DisplayAlert(response.MessageHeader, response.ResponseMessage, AppResources.BtnOkay);
                }
                else
                {
                    await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.RegistrationErrorOccurredMsg, AppResources.BtnOkay);
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.RegistrationErrorOccurredMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Step two. It re-runs the step-one checks on the shared fields and requires a company
        /// name. It then posts the full profile with the id from step one, together with a service
        /// list and a title tagged with the device type.
        /// </summary>
        async void RegisterStepTwo()
        {
            var validResult = await ValidateUserInput();

            // Failed revalidation discards the step-one id and goes back to step one, so the user
            // must pass step one again to get a new id.
            if (!validResult)
            {
                newUserId = "0";

                IsStepOneVisible = true;
                IsStepTwoVisible = false;

                return;
            }

            if (string.IsNullOrWhiteSpace(Company))
            {
                await _DialogService.DisplayAlert(AppResources.MissingCompanyTitle, AppResources.MissingCompanyMsg, AppResources.BtnOkay);

                return;
            }

            // The remaining address and phone fields are optional here and may be sent as null or
            // empty.
            var parameters = new Dictionary<string, string>
            {
                { "syskey", "YOUR_SYSKEY" },
                { "userid", newUserId },
                { "firstName", FirstName },
                { "lastName", LastName },
                { "companyname", Company },
                { "address1", Address1 },
                { "address2", Address2 },
                { "city", City },
                { "state", SelectedState == null ? null : SelectedState.Value },
                { "zipCode", ZipCode },
                { "email", Email },
                { "workPhone", PhoneNumber },
                { "cellPhone", CellPhoneNumber }
            };

            // Starts with "~" plus the source text. Validation guarantees a real source at this
            // point, so the checked values are appended after a comma. Example: source "Trade
            // Show" with checked values "3" and "7" gives "~Trade Show,3,7".
            var servlist = "";

            if (SelectedHowDidYouHearAboutUs.Text != "" && SelectedHowDidYouHearAboutUs.Text != "Select")
            {
                servlist = "~" + SelectedHowDidYouHearAboutUs.Text;
            }
            var counter = 0;

            foreach (var obj in SelectedCheckboxItems.Cast<CheckboxListItem>())
            {
                if (obj.IsChecked)
                {
                    counter++;
                    if (servlist == "")
                    {
                        servlist = servlist + obj.Value;
                    }
                    else
                    {
                        servlist = servlist + "," + obj.Value;
                    }

                    // At most two checked groups are allowed. The third checked item found is
                    // unchecked on the spot, an alert is shown, and nothing is sent; the user must
                    // submit again.
                    if (counter > 2)
                    {
                        obj.IsChecked = false;
                        await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.TwoListValidateMsg, AppResources.BtnOkay);
                        return;
                    }
                }
            }
            parameters["servlist"] = servlist;

            string deviceType = "";

            if (DeviceInfo.Platform.ToString() == "iOS")
            {
                deviceType = "B";
            }
            else
            {
                deviceType = "F";
            }

            // The job title is suffixed with "~" and the device letter, e.g. "Manager~F" on
            // Android.
            parameters["title"] = JobTitle + "~" + deviceType;

            // Returns null when the call throws, and null is handled below like any unrecognised
            // reply.
            var response = await TryToRegisterInRestService(parameters);

            // A 200 reply confirms success to the user and then closes the modal registration
            // page.
            if (response != null && response.ResponseCode == "200")
            {
                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.RegistrationSuccessMsg, AppResources.BtnOkay);
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else if (response != null && response.ResponseCode == "400")
            {
                // For a 400 reply the server's header and message are used only when a header is
                // present; otherwise the generic registration error is shown.
                if (!string.IsNullOrEmpty(response.MessageHeader))
                {
                    await _DialogService.DisplayAlert(response.MessageHeader, response.ResponseMessage, AppResources.BtnOkay);
                    return;
                }
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.RegistrationErrorOccurredMsg, AppResources.BtnOkay);
                return;
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.RegistrationErrorOccurredMsg, AppResources.BtnOkay);
            }
        }

        private async Task<bool> ValidateUserInput()
        {
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                await _DialogService.DisplayAlert(AppResources.MissingFirstNameTitle, AppResources.MissingFirstNameMsg, AppResources.BtnOkay);
                return false;
            }
            if (string.IsNullOrWhiteSpace(LastName))
            {
                await _DialogService.DisplayAlert(AppResources.MissingLastNameTitle, AppResources.MissingLastNameMsg, AppResources.BtnOkay);
                return false;
            }
            if (string.IsNullOrWhiteSpace(Email))
            {
                await _DialogService.DisplayAlert(AppResources.MissingEmailTitle, AppResources.MissingEmailMsg, AppResources.BtnOkay);
                return false;
            }

            if (!string.IsNullOrWhiteSpace(Email) && !Email.IsValidEmail())
            {
                await _DialogService.DisplayAlert(AppResources.InvalidEmailTitle, AppResources.InvalidEmailMsg, AppResources.BtnOkay);
                return false;
            }
            if (string.IsNullOrWhiteSpace(ConfirmEmail))
            {
                await _DialogService.DisplayAlert(AppResources.ConfirmEmailTitle, AppResources.ConfirmEmailMsg, AppResources.BtnOkay);
                return false;
            }
            if (!string.IsNullOrWhiteSpace(ConfirmEmail) && !ConfirmEmail.IsValidEmail())
            {
                await _DialogService.DisplayAlert(AppResources.InvalidConfirmEmailTitle, AppResources.InvalidConfirmEmailMsg, AppResources.BtnOkay);
                return false;
            }
            if (!string.Equals(Email, ConfirmEmail, StringComparison.InvariantCultureIgnoreCase))
            {
                await _DialogService.DisplayAlert(AppResources.EmailDonotMatchTitle, AppResources.EmailDonotMatchMsg, AppResources.BtnOkay);
                return false;
            }

            // Reads Text directly, so it relies on SelectedHowDidYouHearAboutUs having been set by
            // LoadHowDidYouHearAboutUs.
            if (SelectedHowDidYouHearAboutUs.Text == "" || SelectedHowDidYouHearAboutUs.Text == "Select")
            {
                await _DialogService.DisplayAlert(AppResources.HearAboutUsTitle, AppResources.HearAboutUsMsg, AppResources.BtnOkay);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps the step-two call so any exception becomes a null result instead of escaping the
        /// async void caller.
        /// </summary>
        private async Task<HttpResponse<Registration>> TryToRegisterInRestService(Dictionary<string, string> parameters)
        {
            try
            {
                return await _RestService.RegisterStepTwoAsync(parameters);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the system key to the server domain plus the getservicegroups path and parses the
        /// reply as a JSON array of Checklist. A network or parse exception shows the
        /// service-groups error alert and returns null, which LoadChecklists treats as "no items".
        /// </summary>
        private async Task<List<Checklist>> TryToGetServiceGroups()
        {
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "syskey", "YOUR_SYSKEY" }
                };
                var responseData = await _RestService.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getservicegroups", parameters);
                List<Checklist> response = null;
                // JsonConvert returns null for a JSON null body; LoadChecklists also treats that
                // as no data.
                response = JsonConvert.DeserializeObject<List<Checklist>>(responseData);
                return response;
            }
            catch
            {
                await _DialogService.DisplayAlert(SafetyReports.Resources.AppResources.ErrorAlertTitle, SafetyReports.Resources.AppResources.ServiceGroupsErrorMsg, SafetyReports.Resources.AppResources.BtnOkay);
                return null;
            }
        }
    }
}
