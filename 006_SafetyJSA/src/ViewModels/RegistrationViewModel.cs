/*
 * Backs a sign-up form: its properties hold what the user types, a state picker is filled on first
 * appearance, and two commands either return to the login route or run the registration. Register
 * checks the input in a fixed order, builds a flat string dictionary from the properties, sends it
 * through the REST service, and reads the JSON reply back as a string dictionary. The reply's
 * ResponseCode picks the outcome. "200" shows a success notice and goes to login, and "400" shows
 * the server's own header and message when it sends them. Anything else, including a failed call,
 * shows a generic error.
 */
using SafetyJSA.LocalizationResources;
using SafetyJSA.Services;
using SafetyJSA.Utilities;
using Splat;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;

namespace SafetyJSA.ViewModels
{
    internal class RegistrationViewModel : BaseViewModel
    {
        #region Fields
        private readonly IRoutingService _NavigationService;
        /// <summary>
        /// Every validation failure and every registration outcome is reported to the user through
        /// DisplayAlert on this service.
        /// </summary>
        private readonly IDialogService _DialogService;
        /// <summary>
        /// Only TryToRegisterInTheService uses it, through RegisterAsync.
        /// </summary>
        private readonly IRestService _RestService;

        private string _FirstName;
        private string _LastName;
        private string _Email;
        private string _ConfirmEmail;
        private string _Company;
        private string _Address1;
        private string _Address2;
        private string _City;
        /// <summary>
        /// Holds the chosen entry of States; only its Value goes into the request, and a null
        /// selection sends an empty State.
        /// </summary>
        private DropDownListItem _SelectedState;
        private string _ZipCode;
        private string _PhoneNumber;
        #endregion

        #region Properties
        public string FirstName
        {
            get => _FirstName;
            set => SetProperty(ref _FirstName, value);
        }
        public string LastName
        {
            get => _LastName;
            set => SetProperty(ref _LastName, value);
        }
        public string Email
        {
            get => _Email;
            set => SetProperty(ref _Email, value);
        }
        public string ConfirmEmail
        {
            get => _ConfirmEmail;
            set => SetProperty(ref _ConfirmEmail, value);
        }
        public string Company
        {
            get => _Company;
            set => SetProperty(ref _Company, value);
        }
        public string Address1
        {
            get => _Address1;
            set => SetProperty(ref _Address1, value);
        }
        public string Address2
        {
            get => _Address2;
            set => SetProperty(ref _Address2, value);
        }
        public string City
        {
            get => _City;
            set => SetProperty(ref _City, value);
        }
        public DropDownListItem SelectedState
        {
            get => _SelectedState;
            set => SetProperty(ref _SelectedState, value);
        }
        /// <summary>
        /// Created empty in the constructor and filled once by LoadStates; it is get-only, so the
        /// picker keeps binding to the same collection instance.
        /// </summary>
        public ObservableCollection<DropDownListItem> States { get; }
        public string ZipCode
        {
            get => _ZipCode;
            set => SetProperty(ref _ZipCode, value);
        }
        public string PhoneNumber
        {
            get => _PhoneNumber;
            set => SetProperty(ref _PhoneNumber, value);
        }

        /// <summary>
        /// Command runs Cancel and Register without awaiting them, since both are async void
        /// methods.
        /// </summary>
        public ICommand CancelCommand { get; set; }
        public ICommand RegisterCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Each service argument left null is resolved from Splat's Locator.Current, so callers
        /// such as tests can pass their own instances while the app relies on the registered ones.
        /// </summary>
        public RegistrationViewModel(IRoutingService navigationService = null, IVariables variables = null,
                                     IDialogService dialogService = null, IRestService restService = null)
                                    : base(navigationService, variables)
        {
            _NavigationService = navigationService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();

            CancelCommand = new Command(() => Cancel());
            RegisterCommand = new Command(() => Register());

            States = new ObservableCollection<DropDownListItem>();
        }

        /// <summary>
        /// Passes only two nulls; the other two optional parameters also default to null, so all
        /// three services stored here come from the Locator.
        /// </summary>
        public RegistrationViewModel() : this(null, null) { }
        #endregion

        #region Methods
        /// <summary>
        /// IsBusy is set around LoadStates, which runs synchronously, so it is already back to
        /// false before the base method's task is returned.
        /// </summary>
        protected override Task OnPageAppearing()
        {
            IsBusy = true;

            LoadStates();

            IsBusy = false;
            return base.OnPageAppearing();
        }

        /// <summary>
        /// The hardware back button does what the cancel command does, going to the login route.
        /// </summary>
        protected override async Task OnBackButton(object source)
        {
            Cancel();
        }

        /// <summary>
        /// The checks run in this order and stop at the first failure, so the user sees one alert
        /// per attempt and gets false. True comes only when FirstName, LastName, Email,
        /// ConfirmEmail and Company all pass. Address, city, state, zip and phone are not checked
        /// here.
        /// </summary>
        private async Task<bool> ValidateUserInput()
        {
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                await _DialogService.DisplayAlert(AppResources.TitleMissingFirstName, AppResources.MissingFirstNameMsg, AppResources.BtnOkay);
                return false;
            }
            if (string.IsNullOrWhiteSpace(LastName))
            {
                await _DialogService.DisplayAlert(AppResources.TitleMissingLastName, AppResources.MissingLastNameMsg, AppResources.BtnOkay);
                return false;
            }
            if (string.IsNullOrWhiteSpace(Email))
            {
                await _DialogService.DisplayAlert(AppResources.TitleMissingEmail, AppResources.MissingEmailMsg, AppResources.BtnOkay);
                return false;
            }
            if (!string.IsNullOrWhiteSpace(Email) && !ValidateMethods.IsValidEmail(Email))
            {
                await _DialogService.DisplayAlert(AppResources.TitleInvalidEmail, AppResources.InvalidEmailMsg, AppResources.BtnOkay);
                return false;
            }
            if (string.IsNullOrWhiteSpace(ConfirmEmail))
            {
                await _DialogService.DisplayAlert(AppResources.TitleConfirmEmail, AppResources.ConfirmEmailMsg, AppResources.BtnOkay);
                return false;
            }
            if (!string.IsNullOrWhiteSpace(ConfirmEmail) && !ValidateMethods.IsValidEmail(ConfirmEmail))
            {
                await _DialogService.DisplayAlert(AppResources.TitleInvalidConfirmEmail, AppResources.InvalidConfirmEmailMsg, AppResources.BtnOkay);
                return false;
            }
            if (!string.Equals(Email, ConfirmEmail, StringComparison.InvariantCultureIgnoreCase))
            {
                await _DialogService.DisplayAlert(AppResources.TitleEmailsDontMatch, AppResources.EmailsDontMatchMsg, AppResources.BtnOkay);
                return false;
            }
            if (string.IsNullOrWhiteSpace(Company))
            {
                await _DialogService.DisplayAlert(AppResources.TitleMissingCompany, AppResources.MissingCompanyMsg, AppResources.BtnOkay);
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Every key is always present because null properties become empty strings. The keys do
        /// not all follow the property names: ZipCode is sent as "Zip", PhoneNumber as "CellPhone",
        /// and the state as the selected item's Value.
        /// </summary>
        private Dictionary<string, string> CreateRegistration()
        {
            return new Dictionary<string, string>
            {
                ["FirstName"] = this.FirstName ?? string.Empty,
                ["LastName"] = this.LastName ?? string.Empty,
                ["Email"] = this.Email ?? string.Empty,
                ["ConfirmEmail"] = this.ConfirmEmail ?? string.Empty,
                ["Address1"] = this.Address1 ?? string.Empty,
                ["Address2"] = this.Address2 ?? string.Empty,
                ["City"] = this.City ?? string.Empty,
                ["State"] = this.SelectedState?.Value ?? string.Empty,
                ["Zip"] = this.ZipCode ?? string.Empty,
                ["CellPhone"] = this.PhoneNumber ?? string.Empty,
                ["Company"] = this.Company ?? string.Empty
            };
        }

        /// <summary>
        /// Returns at once when States already has items, so appearing again does not add
        /// duplicates. Value and Text are both the two-letter code, so the picker shows the same
        /// code that the request carries.
        /// </summary>
        private void LoadStates()
        {
            if (States.Count > 0) return;

            States.Add(new DropDownListItem { Value = "AK", Text = "AK" });
            States.Add(new DropDownListItem { Value = "AL", Text = "AL" });
            States.Add(new DropDownListItem { Value = "AR", Text = "AR" });
            States.Add(new DropDownListItem { Value = "AZ", Text = "AZ" });
            States.Add(new DropDownListItem { Value = "CA", Text = "CA" });
            States.Add(new DropDownListItem { Value = "CO", Text = "CO" });
            States.Add(new DropDownListItem { Value = "CT", Text = "CT" });
            States.Add(new DropDownListItem { Value = "DE", Text = "DE" });
            States.Add(new DropDownListItem { Value = "FL", Text = "FL" });
            States.Add(new DropDownListItem { Value = "GA", Text = "GA" });
            States.Add(new DropDownListItem { Value = "HI", Text = "HI" });
            States.Add(new DropDownListItem { Value = "IA", Text = "IA" });
            States.Add(new DropDownListItem { Value = "ID", Text = "ID" });
            States.Add(new DropDownListItem { Value = "IL", Text = "IL" });
            States.Add(new DropDownListItem { Value = "IN", Text = "IN" });
            States.Add(new DropDownListItem { Value = "KS", Text = "KS" });
            States.Add(new DropDownListItem { Value = "KY", Text = "KY" });
            States.Add(new DropDownListItem { Value = "LA", Text = "LA" });
            States.Add(new DropDownListItem { Value = "MA", Text = "MA" });
            States.Add(new DropDownListItem { Value = "MD", Text = "MD" });
            States.Add(new DropDownListItem { Value = "ME", Text = "ME" });
            States.Add(new DropDownListItem { Value = "MI", Text = "MI" });
            States.Add(new DropDownListItem { Value = "MN", Text = "MN" });
            States.Add(new DropDownListItem { Value = "MO", Text = "MO" });
            States.Add(new DropDownListItem { Value = "MS", Text = "MS" });
            States.Add(new DropDownListItem { Value = "MT", Text = "MT" });
            States.Add(new DropDownListItem { Value = "NC", Text = "NC" });
            States.Add(new DropDownListItem { Value = "ND", Text = "ND" });
            States.Add(new DropDownListItem { Value = "NE", Text = "NE" });
            States.Add(new DropDownListItem { Value = "NH", Text = "NH" });
            States.Add(new DropDownListItem { Value = "NJ", Text = "NJ" });
            States.Add(new DropDownListItem { Value = "NM", Text = "NM" });
            States.Add(new DropDownListItem { Value = "NV", Text = "NV" });
            States.Add(new DropDownListItem { Value = "NY", Text = "NY" });
            States.Add(new DropDownListItem { Value = "OH", Text = "OH" });
            States.Add(new DropDownListItem { Value = "OK", Text = "OK" });
            States.Add(new DropDownListItem { Value = "OR", Text = "OR" });
            States.Add(new DropDownListItem { Value = "PA", Text = "PA" });
            States.Add(new DropDownListItem { Value = "RI", Text = "RI" });
            States.Add(new DropDownListItem { Value = "SC", Text = "SC" });
            States.Add(new DropDownListItem { Value = "SD", Text = "SD" });
            States.Add(new DropDownListItem { Value = "TN", Text = "TN" });
            States.Add(new DropDownListItem { Value = "TX", Text = "TX" });
            States.Add(new DropDownListItem { Value = "UT", Text = "UT" });
            States.Add(new DropDownListItem { Value = "VT", Text = "VT" });
            States.Add(new DropDownListItem { Value = "VA", Text = "VA" });
            States.Add(new DropDownListItem { Value = "WA", Text = "WA" });
            States.Add(new DropDownListItem { Value = "WI", Text = "WI" });
            States.Add(new DropDownListItem { Value = "WV", Text = "WV" });
            States.Add(new DropDownListItem { Value = "WY", Text = "WY" });
        }

        /// <summary>
        /// The "///" prefix is Shell's absolute route form, so the login page replaces the current
        /// navigation stack instead of being pushed on top of it.
        /// </summary>
        private async void Cancel()
        {
            await Routing.NavigateTo("///login");
        }

        private async void Register()
        {
            bool isInputValid = await ValidateUserInput();
            // Nothing is sent unless every check in ValidateUserInput passed; the alert for the
            // failing check has already been shown by then.
            if (!isInputValid) return;

            // A null here means the call or the JSON parsing threw.
            var response = await TryToRegisterInTheService();

            // ResponseCode is compared as text, so a reply must carry the string "200", as in
            // {"ResponseCode":"200"}, to count as success.
            if (response != null && response["ResponseCode"] == "200")
            {
                await _DialogService.DisplayAlert(AppResources.TitleNotification, AppResources.RegisterSuccessMsg, AppResources.BtnOkay);
                await Routing.NavigateTo("///login");
            }
            else if (response != null && response["ResponseCode"] == "400")
            {
                // The server's header and message are shown only when MessageHeader exists and is
                // not empty. Otherwise a 400 gets the same generic error as any other failure.
                if (response.TryGetValue("MessageHeader", out var messageHeader) && !string.IsNullOrEmpty(messageHeader))
                {
                    await _DialogService.DisplayAlert(messageHeader, response["ResponseMessage"], AppResources.BtnOkay);
                    return;
                }
                await _DialogService.DisplayAlert(AppResources.TitleError, AppResources.ErrorOccurredMsg, AppResources.BtnOkay);
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.TitleError, AppResources.ErrorOccurredMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Builds the request, awaits the string reply from RegisterAsync and parses it as a JSON
        /// object of string values. Any exception from building, sending or parsing is swallowed
        /// and turned into null, which Register reports with the generic error.
        /// </summary>
        private async Task<Dictionary<string, string>> TryToRegisterInTheService()
        {
            try
            {
                var registration = CreateRegistration();
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(await _RestService.RegisterAsync(registration));
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
