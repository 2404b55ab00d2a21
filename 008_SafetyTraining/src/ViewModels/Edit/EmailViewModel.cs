/*
 * Lets the user email a training event's report to one To address and up to three CC addresses.
 * The constructor prefills the addresses from the shared Variables store, and OnPropertyChanged
 * writes each selected CC address back there, so the choices carry over to the next instance.
 * EmailCommand is enabled only for an event with a positive TrainingEventId while online. Running
 * it asks the server to validate the event, then checks the addresses locally, then asks the REST
 * service to send the report; on success it navigates to the toolbox talks route. Each service
 * call is wrapped so that a thrown exception becomes a null or false result instead of escaping.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

using Sri.Xamarin.Extensions;
using Sri.Xamarin.Services;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;

using SafetyTraining.LocalizationResources;
using SafetyTraining.Models;
using SafetyTraining.Services;

namespace SafetyTraining.ViewModels.Edit
{
    public class EmailViewModel : BaseViewModel
    {
        /// <summary>
        /// The event being reported; its TrainingEventId keys both the validation request and the
        /// email request.
        /// </summary>
        private readonly TrainingEvent _Meeting;
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;

        private string _ToEmail;

        private string _Cc1Email;
        /// <summary>
        /// Each IsCcNSelected flag only decides whether its address is mirrored into Variables;
        /// validation and the sent CC list depend only on the address text.
        /// </summary>
        private bool _IsCc1Selected;

        private string _Cc2Email;
        private bool _IsCc2Selected;

        private string _Cc3Email;
        private bool _IsCc3Selected;

        public string ToEmail { get { return _ToEmail; } set { SetProperty(ref _ToEmail, value); } }

        public string Cc1Email { get { return _Cc1Email; } set { SetProperty(ref _Cc1Email, value); } }
        public bool IsCc1Selected { get { return _IsCc1Selected; } set { SetProperty(ref _IsCc1Selected, value); } }

        public string Cc2Email { get { return _Cc2Email; } set { SetProperty(ref _Cc2Email, value); } }
        public bool IsCc2Selected { get { return _IsCc2Selected; } set { SetProperty(ref _IsCc2Selected, value); } }

        public string Cc3Email { get { return _Cc3Email; } set { SetProperty(ref _Cc3Email, value); } }
        public bool IsCc3Selected { get { return _IsCc3Selected; } set { SetProperty(ref _IsCc3Selected, value); } }

        public IAsyncCommand EmailCommand { get; }

        public EmailViewModel(TrainingEvent meeting, IRoutingService routing, IVariables variables,
            IDialogService dialogService, IRestService restService) : base(routing, variables)
        {
            _Meeting = meeting;
            _DialogService = dialogService;
            _RestService = restService;

            EmailCommand = new AsyncCommand(Email, CanEmail);

            // At construction every address field is still null, so each one is filled from
            // Variables, and each assignment passes through the OnPropertyChanged mirroring below.
            LoadEmailAddresses();
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Cc1Email) && IsCc1Selected)
                Variables.EmailCC1 = Cc1Email;

            if (propertyName == nameof(IsCc1Selected))
                Variables.EmailCC1 = IsCc1Selected ? Cc1Email : string.Empty;

            if (propertyName == nameof(Cc2Email) && IsCc2Selected)
                Variables.EmailCC2 = Cc2Email;

            if (propertyName == nameof(IsCc2Selected))
                Variables.EmailCC2 = IsCc2Selected ? Cc2Email : string.Empty;

            if (propertyName == nameof(Cc3Email) && IsCc3Selected)
                Variables.EmailCC3 = Cc3Email;

            if (propertyName == nameof(IsCc3Selected))
                Variables.EmailCC3 = IsCc3Selected ? Cc3Email : string.Empty;

        }

        private bool CanEmail()
        {
            // IsOnline comes from the base class; a meeting with id 0 or below never enables
            // sending.
            return _Meeting != null && _Meeting.TrainingEventId > 0 && IsOnline;
        }

        private async Task Email()
        {
            using (ShowBusyWhileExecuting())
            {
                // The server check runs first and shows any dialog itself, so a false result ends
                // the command here without a further message.
                if (!await ServerSaysEventIsValid())
                    return;

                var errors = GetClientSideValidationErrors();

                // Any non-blank text means at least one address failed; all failure lines are
                // shown in one alert and nothing is sent.
                if (!string.IsNullOrWhiteSpace(errors))
                {
                    await _DialogService.DisplayAlert(string.Empty, errors, AppResources.BtnOK);
                    return;
                }

                // A refused or throwing send returns false, which leaves the user on this page
                // with no message.
                if (await TryToEmailReportInRestService())
                {
                    await _DialogService.DisplayAlert(string.Empty, AppResources.ReportEmailedMsg, AppResources.BtnOK);
                    await Routing.NavigateTo("///toolboxtalks");
                }
            }
        }

        /// <summary>
        /// The response is compared with text that includes its JSON quote characters, such as
        /// "Valid" in quotes. Invalid Date is the only answer the user can override: Submit returns
        /// true, and Cancel falls through to the final false. A null response from a failed call,
        /// or any unrecognized text, also reaches that false without a dialog.
        /// </summary>
        private async Task<bool> ServerSaysEventIsValid()
        {
            var validationErrorsFromService = await TryToValidateEventInRestService();

            if (validationErrorsFromService == "\"Valid\"")
                return true;

            if (validationErrorsFromService == "\"Invalid Date\"")
            {
                if (await _DialogService.DisplayYesNoAlert(AppResources.TitleMeetingDateConfirm,
                    AppResources.MeetingDateConfirmMsg,
                    AppResources.BtnSubmit, AppResources.BtnCancel))
                    return true;
            }

            if (validationErrorsFromService == "\"Invalid Location\"")
            {
                await _DialogService.DisplayAlert(string.Empty, AppResources.InvalidLocationEventMsg, AppResources.BtnOK);
                return false;
            }

            if (validationErrorsFromService == "\"Invalid Project\"")
            {
                await _DialogService.DisplayAlert(string.Empty, AppResources.InvalidProjectEventMsg, AppResources.BtnOK);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns one line per failing field, or an empty string when every field passes. The To
        /// address is always checked, but a CC is checked only when non-blank, so blank CCs are
        /// allowed.
        /// </summary>
        private string GetClientSideValidationErrors()
        {
            var builder = new StringBuilder();

            if (!ToEmail.IsEmailAddress())
                builder.AppendLine(AppResources.InvalidEmailToMsg);

            if (!string.IsNullOrWhiteSpace(Cc1Email) && !Cc1Email.IsEmailAddress())
                builder.AppendLine(AppResources.InvalidEmailCC1Msg);

            if (!string.IsNullOrWhiteSpace(Cc2Email) && !Cc2Email.IsEmailAddress())
                builder.AppendLine(AppResources.InvalidEmailCC2Msg);

            if (!string.IsNullOrWhiteSpace(Cc3Email) && !Cc3Email.IsEmailAddress())
                builder.AppendLine(AppResources.InvalidEmailCC3Msg);

            var listErrors = builder.ToString();
            return listErrors;
        }

        /// <summary>
        /// Only blank fields are filled, so existing entries are kept. Each CC box starts unchecked
        /// and is checked only when Variables holds a stored address. The address is set before the
        /// flag, so the flag's change copies that same address back into Variables.
        /// </summary>
        private void LoadEmailAddresses()
        {
            if (string.IsNullOrWhiteSpace(ToEmail))
                ToEmail = Variables.UsersEmail;

            if (string.IsNullOrWhiteSpace(Cc1Email))
            {
                IsCc1Selected = false;

                if (!string.IsNullOrWhiteSpace(Variables.EmailCC1))
                {
                    Cc1Email = Variables.EmailCC1;
                    IsCc1Selected = true;
                }
            }

            if (string.IsNullOrWhiteSpace(Cc2Email))
            {
                IsCc2Selected = false;

                if (!string.IsNullOrWhiteSpace(Variables.EmailCC2))
                {
                    Cc2Email = Variables.EmailCC2;
                    IsCc2Selected = true;
                }
            }

            if (string.IsNullOrWhiteSpace(Cc3Email))
            {
                IsCc3Selected = false;

                if (!string.IsNullOrWhiteSpace(Variables.EmailCC3))
                {
                    Cc3Email = Variables.EmailCC3;
                    IsCc3Selected = true;
                }
            }
        }

        private string CreateCCEmailAddressList()
        {
            var ccList = string.Empty;

            if (Cc1Email.IsEmailAddress())
                ccList += (!string.IsNullOrWhiteSpace(ccList) ? "," : "") + Cc1Email;

            if (Cc2Email.IsEmailAddress())
                ccList += (!string.IsNullOrWhiteSpace(ccList) ? "," : "") + Cc2Email;

            if (Cc3Email.IsEmailAddress())
                ccList += (!string.IsNullOrWhiteSpace(ccList) ? "," : "") + Cc3Email;
            return ccList;
        }

        private Task<bool> TryToSendEmailInRestServcie()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Any exception becomes null, which ServerSaysEventIsValid treats as invalid without
        /// showing a dialog.
        /// </summary>
        private async Task<string> TryToValidateEventInRestService()
        {
            try
            {
                return await _RestService.ValidateEvent(_Meeting.TrainingEventId);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The boolean comes from the service, and an exception is reported as false, the same as a
        /// refusal.
        /// </summary>
        private async Task<bool> TryToEmailReportInRestService()
        {
            try
            {
                var result = await _RestService.EmailReport(_Meeting.TrainingEventId, ToEmail, CreateCCEmailAddressList());
                return result;
            }
            catch
            {
                return false;
            }
        }
    }
}
