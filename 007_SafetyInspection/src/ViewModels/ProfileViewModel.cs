/*
 * Backs a profile form that collects a first name, last name and work phone, checks them, saves
 * them through the REST service and then opens the safety checklist. The checklist command runs
 * RegisterUserProfile, which marks each failing field with a red frame and its error flag, and
 * stops if any check failed. Valid input goes out as a string dictionary through
 * TryToRegisterInRestService, which turns a thrown exception into null. An OK response pushes
 * SafetyChecklistPage with a CalendlyViewModel built from the form, and any other result shows an
 * alert. Separately, each PhoneNumber change notification drops the last character when the text
 * is not a plain number.
 */
using System;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using System.Runtime.CompilerServices;
using Splat;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net;
using SafetyInspection.Views;
using SafetyReports.Resources;
using Xamarin.Essentials;
using SafetyReports.ViewModels;

namespace SafetyInspection.ViewModels
{
    class ProfileViewModel : BaseViewModel
    {
        private readonly IRoutingService _NavigationService;
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;
        /// <summary>
        /// Supplies the userid sent with the profile; it is always taken from the Splat locator,
        /// even when other services are injected.
        /// </summary>
        private readonly IVariables _Variables;
        private readonly IRoutingService _Routing;

        public ICommand SafetyChecklistCommand { get; set; }

        public SafetyReports.ViewModels.CalendlyViewModel model;
        public ProfileViewModel() : this(null, null, null, null) { }
        /// <summary>
        /// Only this constructor sets model; its Email and CompanyName are passed on after a successful save.
        /// </summary>
        public ProfileViewModel(CalendlyViewModel model = null) : this(null, null, null, null) { 
            this.model = model;
        }

        /// <summary>
        /// Each injected service that is null is resolved from the Splat locator, so both
        /// parameterless paths end up with locator services. _Variables and _Routing are always
        /// resolved from the locator.
        /// </summary>
        public ProfileViewModel(IRoutingService navigationService = null, IDialogService dialogService = null, IRestService restService = null, IRoutingService routing = null) : base(routing)
        {
            _NavigationService = navigationService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _Routing = Locator.Current.GetService<IRoutingService>();

            // Frames start black, the same color the validation uses for a field that passes, so
            // an untouched form shows no error styling.
            FirstNameFrameBackgroundColor = Color.Black;
            LastNameFrameBackgroundColor = Color.Black;
            PhoneFrameBackgroundColor = Color.Black;
            FrameCornerRadius = 2;

            // Corner radius is 2 by default and 6 on iOS.
            if(DeviceInfo.Platform == DevicePlatform.iOS) { 
                FrameCornerRadius = 6;
            }

            // Execute starts RegisterUserProfile without awaiting it, so the command returns while
            // the save is still running.
            SafetyChecklistCommand = new Command(() =>
            {
                RegisterUserProfile();
            });
        }

        private string _FirstName;
        public string FirstName
        {
            get { return _FirstName; }
            set { SetProperty(ref _FirstName, value); }
        }

        private string _LastName;
        public string LastName
        {
            get { return _LastName; }
            set { SetProperty(ref _LastName, value); }
        }

        private string _PhoneNumber;
        public string PhoneNumber
        {
            get { return _PhoneNumber; }
            set { SetProperty(ref _PhoneNumber, value); }
        }

        private bool _IsFirstNameErrorVisible;
        public bool IsFirstNameErrorVisible
        {
            get { return _IsFirstNameErrorVisible; }
            set { SetProperty(ref _IsFirstNameErrorVisible, value); }
        }

        private Color _FirstNameFrameBackgroundColor;
        public Color FirstNameFrameBackgroundColor
        {
            get { return _FirstNameFrameBackgroundColor; }
            set { SetProperty(ref _FirstNameFrameBackgroundColor, value); }
        }

        private bool _IsLastNameErrorVisible;
        public bool IsLastNameErrorVisible
        {
            get { return _IsLastNameErrorVisible; }
            set { SetProperty(ref _IsLastNameErrorVisible, value); }
        }

        private Color _LastNameFrameBackgroundColor;
        public Color LastNameFrameBackgroundColor
        {
            get { return _LastNameFrameBackgroundColor; }
            set { SetProperty(ref _LastNameFrameBackgroundColor, value); }
        }

        private bool _IsPhoneErrorVisible;
        public bool IsPhoneErrorVisible
        {
            get { return _IsPhoneErrorVisible; }
            set { SetProperty(ref _IsPhoneErrorVisible, value); }
        }

        private Color _PhoneFrameBackgroundColor;
        public Color PhoneFrameBackgroundColor
        {
            get { return _PhoneFrameBackgroundColor; }
            set { SetProperty(ref _PhoneFrameBackgroundColor, value); }
        }


        private int _FrameCornerRadius;
        public int FrameCornerRadius
        {
            get { return _FrameCornerRadius; }
            set { SetProperty(ref _FrameCornerRadius, value); }
        }

        /// <summary>
        /// Holds one of two texts set during validation: one for an empty number and one for a
        /// number that is too short.
        /// </summary>
        private string _PhoneNumberErrorMessage;
        public string PhoneNumberErrorMessage
        {
            get { return _PhoneNumberErrorMessage; }
            set { SetProperty(ref _PhoneNumberErrorMessage, value); }
        }



        #region Rest Action Methods

        /// <summary>
        /// Validates all three fields before returning, so every invalid field is flagged in a
        /// single tap. A field that passes is reset to black with its error hidden, which clears
        /// errors left from an earlier attempt.
        /// </summary>
        async Task RegisterUserProfile()
        {
            // Starts true and can only be cleared by a failing check, so a single failure blocks
            // the request.
            bool validationStatus = true;

            if (string.IsNullOrWhiteSpace(FirstName))
            {
                FirstNameFrameBackgroundColor = Color.Red;
                IsFirstNameErrorVisible = true;
                validationStatus = false;
            }
            else
            {
                FirstNameFrameBackgroundColor = Color.Black;
                IsFirstNameErrorVisible = false;
            }
            if (string.IsNullOrWhiteSpace(LastName))
            {
                LastNameFrameBackgroundColor = Color.Red;
                IsLastNameErrorVisible = true;
                validationStatus = false;
            }
            else
            {
                LastNameFrameBackgroundColor = Color.Black;
                IsLastNameErrorVisible = false;
            }
            // Null, empty or whitespace-only numbers get the "enter" message; the length check
            // below runs only on non-blank text.
            if (string.IsNullOrWhiteSpace(PhoneNumber))
            {
                PhoneFrameBackgroundColor = Color.Red;
                PhoneNumberErrorMessage = "Please enter your Phone Number";
                IsPhoneErrorVisible = true;
                validationStatus = false;
            }
            else if (!string.IsNullOrWhiteSpace(PhoneNumber) && PhoneNumber.Length < 6)
            {
                PhoneFrameBackgroundColor = Color.Red;
                PhoneNumberErrorMessage = "Please enter valid Phone Number";
                IsPhoneErrorVisible = true;
                validationStatus = false;
            }
            else
            {
                PhoneFrameBackgroundColor = Color.Black;
                IsPhoneErrorVisible = false;
            }

            if (!validationStatus)
                return;

            // Keys are the field names the REST call receives; userid comes from the shared
            // variables rather than the form.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("syskey","YOUR_SYSKEY");
            parameters.Add("userid", _Variables.Userid);
            parameters.Add("firstName",FirstName);
            parameters.Add("lastName", LastName);
            parameters.Add("workPhone", PhoneNumber);


            // A null result here means the REST call threw; it falls through to the generic error
            // alert below.
            var wscresponse = await TryToRegisterInRestService(parameters);

            // On success the full name is joined with one space, e.g. "Ann" and "Lee" become "Ann
            // Lee", and phone is passed as typed.
            if (wscresponse != null && wscresponse.ResponseCode == HttpStatusCode.OK)
            {
                // Reads Email and CompanyName from model, which is null unless the
                // CalendlyViewModel constructor was used; the other constructors leave it null and
                // then Email and CompanyName are passed on as null.
                var updatedModel = new SafetyReports.ViewModels.CalendlyViewModel
                {
                    FullName = FirstName + " " + LastName,
                    Phone = PhoneNumber,
                    Email = model?.Email,
                    CompanyName = model?.CompanyName
                };
                await Application.Current.MainPage.Navigation.PushAsync(new SafetyChecklistPage(updatedModel));
            }
            else if (wscresponse != null && wscresponse.ResponseCode == HttpStatusCode.BadRequest)
            {
                // A BadRequest with a header shows the server's own header and message; without
                // one, the same generic alert as other failures is shown.
                if (!string.IsNullOrEmpty(wscresponse.MessageHeader))
                {
                    await _DialogService.DisplayAlert(wscresponse.MessageHeader, wscresponse.ResponseMessage, AppResources.BtnOkay);
                    return;
                }
                else
                {
                    await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.RegistrationErrorOccurredMsg, AppResources.BtnOkay);
                    return;
                }             
            }
            else
            {
                // Reached for a null response and for any status other than OK or BadRequest.
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.RegistrationErrorOccurredMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Returns the service's response unchanged, or null when the call throws any exception, so
        /// callers never see an exception from the REST layer.
        /// </summary>
        async Task<SafetyReports.Models.WebServiceResponse> TryToRegisterInRestService(Dictionary<string, string> parameters)
        {
            SafetyReports.Models.WebServiceResponse wscresponse = new SafetyReports.Models.WebServiceResponse();
            try
            {
                wscresponse = await _RestService.RegisterInspectionUserProfile(parameters);
                return wscresponse; 
            }
            catch
            {
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Runs the base notification first, then filters the phone text whenever the changed
        /// property is PhoneNumber.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if(propertyName == "PhoneNumber")
            {
                PhoneTextChangedCommand();
            }

        }

        void PhoneTextChangedCommand()
        {
            // An empty or null number is left alone, which also ends the trimming once every
            // character has been removed.
            if (string.IsNullOrEmpty(PhoneNumber))
            {
                return;
            }
            double n;
            // Rejects text holding a dot, space or comma, or text that double.TryParse cannot read
            // in the current culture. Digits pass, and so do forms that parse, such as "-5";
            // "555a" fails the parse.
            if (PhoneNumber.Contains(".") || PhoneNumber.Contains(" ") || PhoneNumber.Contains(",") || !double.TryParse(PhoneNumber, out n))
            {
                // Removes only the last character, e.g. "555a" becomes "555". The assignment goes
                // back through the PhoneNumber setter, so the shortened text can trigger this
                // check again.
                PhoneNumber = PhoneNumber.Substring(0, PhoneNumber.Length - 1);
            }
        }
    }
}
