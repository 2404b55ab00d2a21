/*
 * Backs the registration page. The bound fields collect a user's details, and RegisterCommand
 * validates them with alerts, builds a Registration and posts it through the REST service. It then
 * shows an outcome and returns to login when registration succeeds. CancelCommand goes straight
 * back to login. The state picker list is filled on the first page appearance and reused
 * afterwards. Services come from constructor arguments or, when those are null, from the Splat
 * locator.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using PelvoLor.Models;
using PelvoLor.Resources;
using PelvoLor.Services;
using PelvoLor.Services.Dialogs;
using PelvoLor.Services.Routing;
using PelvoLor.Utilities;
using Splat;
using Sri.Xamarin.Models;
using Xamarin.Forms;

namespace PelvoLor.ViewModels
{
    class RegistrationViewModel : BaseViewModel
    {
        /// <summary>
        /// Services used for routing, alerts and the registration request; each is fixed at
        /// construction.
        /// </summary>
        readonly IRoutingService _NavigationService;
        readonly IDialogService _DialogService;
        readonly IRestService _RestService;

        /// <summary>
        /// Backing fields for the bound properties. Every setter goes through SetProperty, so only
        /// a real change raises PropertyChanged.
        /// </summary>
        string _FirstName;
        string _LastName;
        string _Email;
        string _ConfirmEmail;
        string _Company;
        string _Address1;
        string _Address2;
        string _City;
        DropDownListItem _SelectedState;
        string _ZipCode;
        string _PhoneNumber;

        public string FirstName { get => _FirstName; set => SetProperty(ref _FirstName, value); }
        public string LastName { get => _LastName; set => SetProperty(ref _LastName, value); }
        public string Email { get => _Email; set => SetProperty(ref _Email, value); }
        public string ConfirmEmail { get => _ConfirmEmail; set => SetProperty(ref _ConfirmEmail, value); }
        public string Company { get => _Company; set => SetProperty(ref _Company, value); }
        public string Address1 { get => _Address1; set => SetProperty(ref _Address1, value); }
        public string Address2 { get => _Address2; set => SetProperty(ref _Address2, value); }
        public string City { get => _City; set => SetProperty(ref _City, value); }
        /// <summary>
        /// Holds the picked DropDownListItem; only its Value reaches the Registration, as State.
        /// </summary>
        public DropDownListItem SelectedState { get => _SelectedState; set => SetProperty(ref _SelectedState, value); }
        /// <summary>
        /// Created empty in the constructor and filled by LoadStates. It is get-only, so the bound
        /// collection instance never changes.
        /// </summary>
        public ObservableCollection<DropDownListItem> States { get; }
        public string ZipCode { get => _ZipCode; set => SetProperty(ref _ZipCode, value); }
        public string PhoneNumber { get => _PhoneNumber; set => SetProperty(ref _PhoneNumber, value); }

        /// <summary>
        /// Both commands are settable, but the constructor assigns them. A later replacement raises
        /// no PropertyChanged, so the view is not told.
        /// </summary>
        public ICommand CancelCommand { get; set; }
        public ICommand RegisterCommand { get; set; }

        /// <summary>
        /// Any null argument is resolved from Locator.Current, so the parameterless constructor
        /// below takes every service from the locator.
        /// </summary>
        public RegistrationViewModel(IRoutingService navigationService = null, IDialogService dialogService = null, IRestService restService = null)
        {
            _NavigationService = navigationService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();

            // Both commands wrap async void methods, so Execute returns at the first await while
            // the work carries on.
            CancelCommand = new Command(() => Cancel());
            RegisterCommand = new Command(() => Register());

            States = new ObservableCollection<DropDownListItem>();
        }

        public RegistrationViewModel() : this(null, null, null)
        {
        }

        /// <summary>
        /// LoadStates runs synchronously, so IsBusy goes true and back to false within this one
        /// call, before the base task is returned.
        /// </summary>
        protected override Task OnPageAppearing()
        {
            IsBusy = true;
            LoadStates();
            IsBusy = false;
            return base.OnPageAppearing();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one alert for it. For
        /// example, an empty FirstName reports only that, even if every other field is also empty.
        /// Address, city, state, zip and phone are not checked.
        /// </summary>
        async Task<bool> ValidateUserInput()
        {
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleMissingFirstName, AppResources.AlertMsgEnterFirstName, AppResources.LableOk);
                return false;
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleMissingLastName, AppResources.AlertMsgEnterLastName, AppResources.LableOk);
                return false;
            }

            if (string.IsNullOrWhiteSpace(Email))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleMissingEmail, AppResources.AlertMsgEnterEmail, AppResources.LableOk);
                return false;
            }

            // Reached only with a non-blank Email, so this is the format check through
            // ValidateMethods.IsValidEmail.
            if (!string.IsNullOrWhiteSpace(Email) && !ValidateMethods.IsValidEmail(Email))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleInvalidEmail, AppResources.AlertMsgEnterValidEmail, AppResources.LableOk);
                return false;
            }

            if (string.IsNullOrWhiteSpace(ConfirmEmail))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleConfirmEmail, AppResources.AlertMsgConfirmEmail, AppResources.LableOk);
                return false;
            }

            if (!string.IsNullOrWhiteSpace(ConfirmEmail) && !ValidateMethods.IsValidEmail(ConfirmEmail))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleInvalidConfirmEmail, AppResources.AlertMsgEnterValidConfirmEmail, AppResources.LableOk);
                return false;
            }

            if (!string.Equals(Email, ConfirmEmail, StringComparison.InvariantCultureIgnoreCase))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleNonMatchingEmail, AppResources.AlertMsgNoMatchingEmails, AppResources.LableOk);
                return false;
            }

            if (string.IsNullOrWhiteSpace(Company))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleMissingCompany, AppResources.AlertMsgEnterCompany, AppResources.LableOk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null inputs become empty strings, so every Registration field is non-null. ConfirmEmail
        /// is not sent, and State is the picked item's Value, or empty when nothing is picked.
        /// </summary>
        Registration CreateRegistration()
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
                Company = Company ?? string.Empty
            };
        }

        void LoadStates()
        {
            // This guard makes the fill run once per view model, so later page appearances do not
            // duplicate the 50 entries.
            if (States.Count > 0)
                return;

            // Each entry uses the same two-letter code as Value and Text, so the picker shows
            // exactly what is sent.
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
        /// Navigates to the absolute login route and leaves the entered fields as they are.
        /// </summary>
        async void Cancel()
        {
            await _NavigationService.NavigateTo("///login");
        }

        async void Register()
        {
            // When validation fails, its alert has already been shown, so nothing else happens.
            if (!await ValidateUserInput())
                return;

            var registerResponse = await TryToRegisterInRestService();

            // Only the exact text "200" counts as success: the user is told the account was
            // created and routed to login.
            if (registerResponse != null && registerResponse.ResponseCode == "200")
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleNotification, AppResources.AlertMsgLoginAccountCreation, AppResources.LableOk);
                await _NavigationService.NavigateTo("///login");
            }
            else if (registerResponse != null && registerResponse.ResponseCode == "400")
            {
                // For "400", the server's own header and message are shown when a header is
                // present; a null or empty header falls back to the generic error.
                if (!string.IsNullOrEmpty(registerResponse.MessageHeader))
                {
                    await _DialogService.DisplayAlert(registerResponse.MessageHeader, registerResponse.ResponseMessage, AppResources.LableOk);
                }
                else
                {
                    await _DialogService.DisplayAlert(AppResources.AlertTitleError, AppResources.AlertMsgError, AppResources.LableOk);
                }
            }
            else
            {
                // Any code other than "200" or "400", and a null from a failed request, ends here
                // with the generic error, and the page stays open.
                await _DialogService.DisplayAlert(AppResources.AlertTitleError, AppResources.AlertMsgError, AppResources.LableOk);
            }
        }

        /// <summary>
        /// Any exception, whether from building the Registration or from the REST call, becomes
        /// null, which Register treats as a generic error.
        /// </summary>
        async Task<HttpResponse<Registration>> TryToRegisterInRestService()
        {
            try
            {
                var registration = CreateRegistration();
                return await _RestService.RegisterAsync(registration);
            }
            catch
            {
                return null;
            }
        }
    }
}
