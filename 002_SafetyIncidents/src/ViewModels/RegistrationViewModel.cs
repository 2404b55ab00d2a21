/*
 * Backs a registration form whose bound fields are set through SetProperty; it fills a state
 * picker when the page appears and, on Register, checks the input, sends a Registration model to
 * the REST service and reacts to the response code. Validation runs first and nothing is sent
 * unless every check passes. The model is built from the current field values with nulls turned
 * into empty strings, and the call is wrapped so any exception becomes a null response. Success
 * and Cancel both navigate to the "///login" route; every failure shows an alert and leaves the
 * user on the form.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using SafetyIncidents.Utilities;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Splat;
using Xamarin.Forms;

namespace SafetyIncidents.ViewModels
{
    internal class RegistrationViewModel : BaseViewModel
    {
        private string _FirstName;
        private string _LastName;
        private string _Email;
        private string _ConfirmEmail;
        private string _Company;
        private string _Address1;
        private string _Address2;
        private string _City;
        /// <summary>
        /// Holds an item taken from States; only its Value is copied into the Registration, and the
        /// model gets an empty string while nothing is selected.
        /// </summary>
        private DropDownListItem _SelectedState;
        private string _ZipCode;
        private string _PhoneNumber;

        private readonly IRoutingService _NavigationService;
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;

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
        /// Get-only and created empty in the constructor, so the view binds to one instance for the
        /// view model's lifetime; LoadStates fills that same instance rather than replacing it.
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
        /// Assigned in the constructor to Cancel.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Assigned in the constructor to Register; validation, the REST call and the alerts all
        /// run from that handler.
        /// </summary>
        public ICommand RegisterCommand { get; set; }

        #region Constructors

        /// <summary>
        /// Each service argument left null is resolved from the Splat locator, so a caller can
        /// inject substitutes while the parameterless constructor takes all three from the locator.
        /// </summary>
        public RegistrationViewModel(IRoutingService navigationService = null, IDialogService dialogService = null, IRestService restService = null)
            : base(navigationService)
        {
            _NavigationService = navigationService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();

            // Command takes the async void handlers, so Execute returns at their first await and
            // the rest of each handler finishes later on its own.
            CancelCommand = new Command(Cancel);
            RegisterCommand = new Command(Register);

            States = new ObservableCollection<DropDownListItem>();
        }

        public RegistrationViewModel()
            : this(null, null, null)
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Runs every time the page appears, but LoadStates returns early once the list has items,
        /// so returning to the page does not add duplicate states.
        /// </summary>
        protected override Task OnPageAppearing()
        {
            IsBusy = true;
            LoadStates();
            IsBusy = false;

            return base.OnPageAppearing();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows exactly one alert
        /// and returns false. For example, FirstName "   " fails the whitespace test and shows the
        /// missing-first-name alert, and the later fields are not checked at all. Only first name,
        /// last name, both emails and company are required; address, city, state, zip and phone are
        /// never checked here.
        /// </summary>
        private async Task<bool> ValidateUserInput()
        {
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleMissingFirstName, AppResources.AlertMessageMissingFirstName, AppResources.DialogOkay);
                return false;
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleMissingLastName, AppResources.AlertMessageMissingLastName, AppResources.DialogOkay);
                return false;
            }

            if (string.IsNullOrWhiteSpace(Email))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleMissingEmail, AppResources.AlertMessageMissingEmail, AppResources.DialogOkay);
                return false;
            }

            if (!string.IsNullOrWhiteSpace(Email) && !ValidateMethods.IsValidEmail(Email))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleInvalidEmail, AppResources.AlertMessageInvalidEmail, AppResources.DialogOkay);
                return false;
            }

            if (string.IsNullOrWhiteSpace(ConfirmEmail))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleConfirmEmail, AppResources.AlertMessageConfirmEmail, AppResources.DialogOkay);
                return false;
            }

            // The confirmation is checked on its own, so a malformed confirmation gets its own
            // alert even before the two addresses are compared.
            if (!string.IsNullOrWhiteSpace(ConfirmEmail) && !ValidateMethods.IsValidEmail(ConfirmEmail))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleInvalidConfirmEmail, AppResources.AlertMessageValidEmail, AppResources.DialogOkay);
                return false;
            }

            if (!string.Equals(Email, ConfirmEmail, StringComparison.InvariantCultureIgnoreCase))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleEmailDontMatch, AppResources.AlertMessageEmailDontMatch, AppResources.DialogOkay);
                return false;
            }

            // Company is the last required field; once it passes, the remaining fields are
            // accepted whatever they hold.
            if (string.IsNullOrWhiteSpace(Company))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleMissingCompany, AppResources.AlertMessageMissingCompany, AppResources.DialogOkay);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every string is coalesced to empty so the model never carries a null.
        /// SelectedState?.Value covers both an unselected picker and an item with a null Value.
        /// </summary>
        private Registration CreateRegistration()
        {
            return new Registration
            {
                FirstName = FirstName ?? string.Empty,
                LastName = LastName ?? string.Empty,
                Email = Email ?? string.Empty,
                Address1 = Address1 ?? string.Empty,
                Address2 = Address2 ?? string.Empty,
                City = City ?? string.Empty,
                State = SelectedState?.Value ?? string.Empty,
                Zip = ZipCode ?? string.Empty,
                CellPhone = PhoneNumber ?? string.Empty,
                Company = Company ?? string.Empty,
            };
        }

        /// <summary>
        /// Returns early when any item is present, so the 50 entries, each with Value and Text set
        /// to the same two-letter code, are added once per view model instance.
        /// </summary>
        private void LoadStates()
        {
            if (States.Count > 0)
            {
                return;
            }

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

        #endregion

        #region Commands

        /// <summary>
        /// Leaves the form without saving anything and without asking for confirmation.
        /// </summary>
        private async void Cancel()
        {
            await _NavigationService.NavigateTo("///login");
        }

        /// <summary>
        /// Input is validated before any request is built, so a failed check sends nothing.
        /// Response codes are compared as strings: "200" means success, "400" shows the server's
        /// own header and message when a header is present, and anything else, including a null
        /// response after an exception, shows the generic error alert.
        /// </summary>
        private async void Register()
        {
            if (!await ValidateUserInput())
            {
                return;
            }

            HttpResponse<Registration> response = await TryToRegisterInRestService();

            if (response != null && response.ResponseCode == "200")
            {
                // The alert is awaited before navigating, so the user dismisses the confirmation
                // before the login route opens.
                await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMessageAccountCreated, AppResources.DialogOkay);
                await _NavigationService.NavigateTo("///login");
            }
            else if (response != null && response.ResponseCode == "400")
            {
                // A 400 with an empty or null MessageHeader falls back to the generic error text
                // instead of showing an untitled alert.
                if (!string.IsNullOrEmpty(response.MessageHeader))
                {
                    await _DialogService.DisplayAlert(response.MessageHeader, response.ResponseMessage, AppResources.DialogOkay);
                }
                else
                {
                    await _DialogService.DisplayAlert(AppResources.AlertTitleError, AppResources.AlertMessageErrorOccured, AppResources.DialogOkay);
                }
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleError, AppResources.AlertMessageErrorOccured, AppResources.DialogOkay);
            }
        }

        /// <summary>
        /// Both building the model and the REST call sit inside the try, so any exception becomes a
        /// null result, which Register reports as the generic error rather than letting it escape
        /// the async void handler.
        /// </summary>
        private async Task<HttpResponse<Registration>> TryToRegisterInRestService()
        {
            try
            {
                Registration registration = CreateRegistration();
                return await _RestService.RegisterAsync(registration);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
