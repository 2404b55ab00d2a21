/*
 * Drives an account-registration screen. CreateAccount validates the company name, email and
 * password, and only if all pass sends them to the rest service and routes the user by the
 * response. Validation writes per-field error flags, error texts and frame colors that the view
 * binds to, so every failing field is marked in one pass. On success, or on an earlier incomplete
 * registration, the returned user id is stored in the shared IVariables before the next page is
 * pushed; other outcomes and exceptions end in an alert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;

using Xamarin.Forms;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyReports.Utilities;
using SafetyReports.Resources;
using SafetyReports.Views;
using SafetyInspection.Views;
using SafetyReports.Models;
using SafetyInspection.Services;
using Splat;
using Xamarin.Essentials;
using System.Net;
using System.Text.RegularExpressions;

namespace SafetyInspection.ViewModels
{
    public class CreateAccountViewModel : BaseViewModel
    {
        /// <summary>
        /// Dialog and rest services come from constructor arguments when given, else from the Splat
        /// locator; IVariables and _Routing are always resolved from the locator.
        /// </summary>
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;
        private readonly IVariables _Variables;
        private readonly IRoutingService _Routing;

        private string _CompanyName;
        private string _Email;
        private string _Password;

        /// <summary>
        /// Error state per input field: a visibility flag plus a frame color, red on failure and
        /// black otherwise, both set by ValidateUserInput.
        /// </summary>
        private bool _IsCompanyErrorVisible;
        private Color _CompanyFrameBackgroundColor;
        private bool _IsEmailErrorVisible;
        private Color _EmailFrameBackgroundColor;
        private bool _IsPasswordErrorVisible;
        private Color _PasswordFrameBackgroundColor;
        private string _PasswordErrorText;
        private string _EmailErrorText;
        private int _FrameCornerRadius;

        public string CompanyName
        {
            get => _CompanyName;
            set => SetProperty(ref _CompanyName, value);
        }

        public string Email
        {
            get => _Email;
            set => SetProperty(ref _Email, value);
        }

        public string Password
        {
            get => _Password;
            set => SetProperty(ref _Password, value);
        }
        public bool IsCompanyErrorVisible
        {
            get => _IsCompanyErrorVisible;
            set => SetProperty(ref _IsCompanyErrorVisible, value);
        }
        public Color CompanyFrameBackgroundColor
        {
            get => _CompanyFrameBackgroundColor;
            set => SetProperty(ref _CompanyFrameBackgroundColor, value);
        }
        public bool IsEmailErrorVisible
        {
            get => _IsEmailErrorVisible;
            set => SetProperty(ref _IsEmailErrorVisible, value);
        }
        public Color EmailFrameBackgroundColor
        {
            get => _EmailFrameBackgroundColor;
            set => SetProperty(ref _EmailFrameBackgroundColor, value);
        }
        public bool IsPasswordErrorVisible
        {
            get => _IsPasswordErrorVisible;
            set => SetProperty(ref _IsPasswordErrorVisible, value);
        }
        public Color PasswordFrameBackgroundColor
        {
            get => _PasswordFrameBackgroundColor;
            set => SetProperty(ref _PasswordFrameBackgroundColor, value);
        }
        public string PasswordErrorText
        {
            get => _PasswordErrorText;
            set => SetProperty(ref _PasswordErrorText, value);
        }
        public string EmailErrorText
        {
            get => _EmailErrorText;
            set => SetProperty(ref _EmailErrorText, value);
        }
        public int FrameCornerRadius
        {
            get => _FrameCornerRadius;
            set => SetProperty(ref _FrameCornerRadius, value);
        }

        public ICommand CreateAccountCommand { get; set; }

        public CreateAccountViewModel(
            IDialogService dialogService = null,
            IRestService restService = null,
            IRoutingService routing = null) : base(routing)
        {
            
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _Routing = Locator.Current.GetService<IRoutingService>();
            // Frames start black, meaning no error is shown, and the corner radius depends on the
            // platform: 2 in general, 6 on iOS.
            CompanyFrameBackgroundColor = Color.Black;
            EmailFrameBackgroundColor = Color.Black;
            PasswordFrameBackgroundColor = Color.Black;
            FrameCornerRadius = 2;
            if(DeviceInfo.Platform == DevicePlatform.iOS)
                FrameCornerRadius = 6;

            // The command starts CreateAccount without awaiting the returned task, so the command
            // returns at the first await inside it.
            CreateAccountCommand = new Command(() => CreateAccount());
        }

        /// <summary>
        /// The parameterless form passes nulls, so every service comes from the locator.
        /// </summary>
        public CreateAccountViewModel() : this(null, null, null)
        {
        }

        /// <summary>
        /// Builds the request as a string dictionary keyed syskey, companyName, email, pwd, mode
        /// and platform, then branches on the response code.
        /// </summary>
        public async Task CreateAccount()
        {
            int count = 0;
            Exception exception = null;
            if (ValidateUserInput()) //validate user input first
            {
                Dictionary<string, string> reqDict = new Dictionary<string, string>();
                reqDict["syskey"] = "YOUR_SYSKEY";
                reqDict["companyName"] = CompanyName;
                reqDict["email"] = Email;
                reqDict["pwd"] = Password;

                string Mode;
                string Platform;

                // Mode and platform codes depend on the device: iOS sends B and 1, every other
                // platform sends F and 2.
                if (DeviceInfo.Platform.ToString() == "iOS")
                {
                    Mode = "B";
                    Platform = "1";
                }
                else
                {
                    Mode = "F";
                    Platform = "2";
                }

                reqDict["mode"] = Mode;
                reqDict["platform"] = Platform;

                try //attempt to call web service + handle exception
                {
                    WebServiceResponse webResponse = await _RestService.CreateUserAccount(reqDict);

                    // The entered email and company name are carried to whichever follow-up page
                    // is pushed.
                    SafetyReports.ViewModels.CalendlyViewModel calendlyUserData = new SafetyReports.ViewModels.CalendlyViewModel
                    {
                        Email = Email,
                        CompanyName = CompanyName
                    };

                    // On 200 OK, ResponseData is the new user id; it is saved to IVariables before
                    // AccountCreated is pushed onto the current navigation stack.
                    if (webResponse != null && webResponse.ResponseCode == HttpStatusCode.OK)
                    {
                        _Variables.Userid = webResponse.ResponseData;
                        await Application.Current.MainPage.Navigation.PushAsync(new AccountCreated(calendlyUserData));
                    }
                    else if (webResponse != null && webResponse.ResponseCode == HttpStatusCode.BadRequest)
                    {
                        // A 400 whose header mentions Incomplete Registration means the account
                        // exists but its profile is unfinished.
                        if (webResponse.MessageHeader.Contains("Incomplete Registration"))
                        {
                            // ResponseData is split on '~' and the second field is taken as the
                            // user id, e.g. x~42 gives 42. A value without '~' throws inside the
                            // try and surfaces as the exception alert.
                            var values = webResponse.ResponseData.Split('~');
                            _Variables.Userid = values[1];
                            await _DialogService.DisplayAlert("Complete Profile", "Account already exists, please complete your profile.", AppResources.BtnOkay);
                            await Application.Current.MainPage.Navigation.PushAsync(new ProfilePage(calendlyUserData));
                        }
                        else
                        {
                            // Any other 400 shows the server's own header and message.
                            await _DialogService.DisplayAlert(webResponse.MessageHeader, webResponse.ResponseMessage, AppResources.BtnOkay);
                        }
                        
                    }
                    else
                    {
                        // A null response or any other status code gets the generic registration
                        // error.
                        await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.RegistrationErrorOccurredMsg, AppResources.BtnOkay);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is recorded here, and the alert is shown after the catch block
                    // with the exception's message as its text.
                    exception = ex;
                    count = 1;
                }

               if(count == 1) //exception occurred, alert user
                {
                    await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, exception.Message, AppResources.BtnOkay);
                }
            }
        }

        /// <summary>
        /// All three checks run regardless of earlier failures, so every field's error state
        /// updates together; returns true only when none failed.
        /// </summary>
        private bool ValidateUserInput()
        {
            bool validUserInput = true;

            if (string.IsNullOrWhiteSpace(CompanyName))
            {
                CompanyFrameBackgroundColor = Color.Red;
                IsCompanyErrorVisible = true;
                validUserInput = false; 
            }
            else
            {
                CompanyFrameBackgroundColor = Color.Black;
                IsCompanyErrorVisible = false;
            }

            // An empty or whitespace email and a malformed email share the red frame but get
            // different error texts; ValidateMethods.IsValidEmail does the format check.
            if (string.IsNullOrWhiteSpace(Email))
            {
                EmailErrorText = "Please enter your Email";
                EmailFrameBackgroundColor = Color.Red;
                IsEmailErrorVisible = true;
                validUserInput = false;
            }
            else if (!string.IsNullOrWhiteSpace(Email) && !ValidateMethods.IsValidEmail(Email))
            {
                EmailErrorText = "Not a valid Email";
                EmailFrameBackgroundColor = Color.Red;
                IsEmailErrorVisible = true;
                validUserInput = false;
            }
            else
            {
                EmailFrameBackgroundColor = Color.Black;
                IsEmailErrorVisible = false;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                PasswordErrorText = "Please enter your Password";
                PasswordFrameBackgroundColor = Color.Red;
                IsPasswordErrorVisible = true;
                validUserInput = false; 
            }
            else
            {
                // The pattern is only lookaheads, so it matches when the password has at least 8
                // characters, a lowercase letter, an uppercase letter and a digit, in any order.
                // For example, Passw0rd passes, while password1 fails for lack of an uppercase
                // letter. Matching is limited to 200 ms.
                Regex regex = new Regex(@"^(?=.{8,})(?=.*[a-z])(?=.*[A-Z])(?=.*\d)", RegexOptions.None, TimeSpan.FromMilliseconds(200));
                if (regex.Match(Password).Success)
                {
                    PasswordFrameBackgroundColor = Color.Black;
                    IsPasswordErrorVisible = false;
                }
                else
                {
                    PasswordFrameBackgroundColor = Color.Red;
                    IsPasswordErrorVisible = true;
                    PasswordErrorText = "Password doesn't meet requirements";
                    validUserInput = false;
                }
            }

            return validUserInput;
        }
    }
}
