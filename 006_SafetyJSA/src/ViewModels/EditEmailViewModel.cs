/*
 * The view model backs a screen that either emails a topic's document or, under certain account
 * settings, requests approval for the topic instead. The constructor fills in the report formats
 * and the addresses, taking the CC addresses from the shared Variables. OnPropertyChanged copies
 * CC edits and checkbox changes back into those Variables, where LoadEmailAddresses reads them
 * from. OnPageAppearing chooses the button label and the mode. EmailCommand then runs Email, which
 * either requests approval or validates the inputs and sends the email through the REST service,
 * and on success shows a dialog and navigates to "///jsa".
 */
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using SafetyJSA.Services;
using Splat;

namespace SafetyJSA.ViewModels
{
    public class EditEmailViewModel : BaseViewModel
    {
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;
        /// <summary>
        /// Recomputed every time the page appears. When true, Email requests approval and skips
        /// validation and sending entirely.
        /// </summary>
        private bool _ShouldRequestApprovalAndNotEmail;
        private readonly IVariables _Variables;
        private string _ToEmail;
        private string _Cc1Email;
        private bool _IsCc1Selected;
        private string _Cc2Email;
        private bool _IsCc2Selected;
        private string _Cc3Email;
        private bool _IsCc3Selected;
        private string _EmailButtonLabel;
        private RadioButtonListItem _SelectedReportFormat;

        public CheckboxColor CheckboxColor { get; set; }
        public Models.Topic Topic { get; set; }

        public string ToEmail
        {
            get => _ToEmail;
            set
            {
                SetProperty(ref _ToEmail, value);
            }
        }


        public string Cc1Email
        {
            get => _Cc1Email;
            set
            {
                SetProperty(ref _Cc1Email, value);
            }
        }

        public bool IsCc1Selected
        {
            get => _IsCc1Selected;
            set
            {
                SetProperty(ref _IsCc1Selected, value);
            }
        }

        public string Cc2Email
        {
            get => _Cc2Email;
            set
            {
                SetProperty(ref _Cc2Email, value);
            }
        }


        public bool IsCc2Selected
        {
            get => _IsCc2Selected;
            set
            {
                SetProperty(ref _IsCc2Selected, value);
            }
        }

        public string Cc3Email
        {
            get => _Cc3Email;
            set
            {
                SetProperty(ref _Cc3Email, value);
            }
        }


        public bool IsCc3Selected
        {
            get => _IsCc3Selected;
            set
            {
                SetProperty(ref _IsCc3Selected, value);
            }
        }

        public string EmailButtonLabel
        {
            get => _EmailButtonLabel;
            set
            {
                SetProperty(ref _EmailButtonLabel, value);
            }
        }


        public ObservableCollection<RadioButtonListItem> ReportFormats { get; }

        public RadioButtonListItem SelectedReportFormat
        {
            get => _SelectedReportFormat;
            set
            {
                SetProperty(ref _SelectedReportFormat, value);
            }
        }



        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand EmailCommand { get; }

        public EditEmailViewModel(
            IRoutingService routing,
            IVariables variables,
            IDialogService dialogService,
            IRestService restService)
            : base(routing, variables)
        {
            ReportFormats = new ObservableCollection<RadioButtonListItem>();


            EmailCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(Email, CanEmail);

            _DialogService = dialogService;
            _RestService = restService; ;
            // The injected variables are passed to the base unchanged. This field falls back to
            // the Splat locator when null and is read here only to pick the checkbox color.
            _Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();
            CheckboxColor = _Variables.IsValvoToEHS ? CheckboxColor.ValvoToOrange : CheckboxColor.BlueGreen;
            LoadReportFormats();
            // The CC fields must be set while their checkbox is still false, and only then
            // checked. That way the OnPropertyChanged copy writes back the same address that was
            // just read from Variables.
            LoadEmailAddresses();
        }


        /// <summary>
        /// The label is upper-cased on Android and left as is elsewhere. Approval mode applies only
        /// when RequireApprovals is "Y", ApprovalLevel is "R" and the topic's Approved is "N".
        /// Topic is dereferenced once the first two conditions hold, so it must be assigned before
        /// the page appears.
        /// </summary>
        protected override Task OnPageAppearing()
        {
            var platform = Xamarin.Essentials.DeviceInfo.Platform.ToString();
            if (!string.IsNullOrEmpty(platform) && platform.ToLower() == "android")
            {
                EmailButtonLabel = LocalizationResources.AppResources.BtnEmailJSADocument.ToUpper();
            }
            else
            {
                EmailButtonLabel = LocalizationResources.AppResources.BtnEmailJSADocument;
            }
            _ShouldRequestApprovalAndNotEmail = false;
            if (Variables.RequireApprovals == "Y" && Variables.ApprovalLevel == "R" && Topic.Approved == "N")
            {
                if (!string.IsNullOrEmpty(platform) && platform.ToLower() == "android")
                {
                    EmailButtonLabel = LocalizationResources.AppResources.BtnRequestApproval.ToUpper();
                }
                else
                {
                    EmailButtonLabel = LocalizationResources.AppResources.BtnRequestApproval;
                }

                _ShouldRequestApprovalAndNotEmail = true;
            }
            return base.OnPageAppearing();
        }

        /// <summary>
        /// Keeps Variables.EmailCC1 to EmailCC3 in step with the screen. Editing a checked CC field
        /// copies the new text. Unchecking clears the variable but leaves the field's text in
        /// place. Checking copies whatever text is currently there. For example, unchecking CC2
        /// sets EmailCC2 to an empty string, and checking it again restores the typed address.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "Cc1Email" && IsCc1Selected)
            {
                Variables.EmailCC1 = Cc1Email;
            }
            if (propertyName == "IsCc1Selected")
            {
                Variables.EmailCC1 = IsCc1Selected ? Cc1Email : string.Empty;
            }
            if (propertyName == "Cc2Email" && IsCc2Selected)
            {
                Variables.EmailCC2 = Cc2Email;
            }
            if (propertyName == "IsCc2Selected")
            {
                Variables.EmailCC2 = IsCc2Selected ? Cc2Email : string.Empty;
            }
            if (propertyName == "Cc3Email" && IsCc3Selected)
            {
                Variables.EmailCC3 = Cc3Email;
            }
            if (propertyName == "IsCc3Selected")
            {
                Variables.EmailCC3 = IsCc3Selected ? Cc3Email : string.Empty;
            }
        }

        /// <summary>
        /// Evaluated by EmailCommand. It needs a topic with a positive id and the device to be
        /// online.
        /// </summary>
        private bool CanEmail()
        {
            return Topic != null && Topic.TopicId > 0 && IsOnline;
        }

        private async Task Email()
        {
            if (_ShouldRequestApprovalAndNotEmail)
            {
                await RequestApproval();
                return;
            }

            await SendEmail();
        }

        /// <summary>
        /// A failed or throwing REST call yields false. In that case no message is shown and the
        /// user stays on this page.
        /// </summary>
        private async Task RequestApproval()
        {
            var success = await TryToRequestApprovalInRestService();
            if (success)
            {

                var successMessage = LocalizationResources.AppResources.MsgEmailRequestSent;
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleEmailRequestSent, successMessage, LocalizationResources.AppResources.BtnOK);
                await Routing.NavigateTo("///jsa");
            }
        }

        private async Task SendEmail()
        {
            var errors = GetValidationErrors();
            // All validation messages are shown together in a single alert with an empty title,
            // and nothing is sent.
            if (!string.IsNullOrWhiteSpace(errors))
            {
                await _DialogService.DisplayAlert("", errors, LocalizationResources.AppResources.BtnOK);
                return;
            }

            var success = await TryToSendEmailInRestServcie();
            if (success)
            {

                var successMessage = LocalizationResources.AppResources.MsgEmailSent;
                // Accounts with an ID of 100000 or more get a message that names the To address.
                // Other accounts get the generic text.
                if (Variables.AccountID >= 100000)
                {
                    successMessage = LocalizationResources.AppResources.MsgEmailSentTo + " " + ToEmail + ".";
                }
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleEmailSent, successMessage, LocalizationResources.AppResources.BtnOK);
                await Routing.NavigateTo("///jsa");
            }
        }

        /// <summary>
        /// Returns one line per problem, or an empty string when everything is valid. The To
        /// address is required. A CC field is checked only when it is not blank, and it is checked
        /// even if its checkbox is cleared.
        /// </summary>
        private string GetValidationErrors()
        {
            var errors = new StringBuilder();

            if (!ToEmail.IsEmailAddress()) errors.AppendLine(LocalizationResources.AppResources.ValidateEmaiAddress);
            if (!string.IsNullOrWhiteSpace(Cc1Email) && !Cc1Email.IsEmailAddress()) errors.AppendLine(LocalizationResources.AppResources.ValidateEmaiCC1);
            if (!string.IsNullOrWhiteSpace(Cc2Email) && !Cc2Email.IsEmailAddress()) errors.AppendLine(LocalizationResources.AppResources.ValidateEmaiCC2);
            if (!string.IsNullOrWhiteSpace(Cc3Email) && !Cc3Email.IsEmailAddress()) errors.AppendLine(LocalizationResources.AppResources.ValidateEmaiCC3);
            if (SelectedReportFormat == null) errors.AppendLine(LocalizationResources.AppResources.ValidateFormatReport);


            return errors.ToString();
        }

        /// <summary>
        /// The Count guard stops repeated calls from adding duplicates. Two options are added, PDF
        /// with value "0" and Word with value "1", colored to match the theme. PDF becomes the
        /// default when nothing is selected.
        /// </summary>
        private void LoadReportFormats()
        {
            if (ReportFormats.Count > 0) return;
            if (Variables.IsValvoToEHS)
            {
                ReportFormats.Add(new RadioButtonListItem { Label = "PDF", Value = "0", Color = RadioButtonColor.ValvoToOrange });
                ReportFormats.Add(new RadioButtonListItem { Label = LocalizationResources.AppResources.RbtWord, Value = "1", Color = RadioButtonColor.ValvoToOrange });
            }
            else
            {
                ReportFormats.Add(new RadioButtonListItem { Label = "PDF", Value = "0", Color = RadioButtonColor.BlueGreen });
                ReportFormats.Add(new RadioButtonListItem { Label = LocalizationResources.AppResources.RbtWord, Value = "1", Color = RadioButtonColor.BlueGreen });
            }
            if (SelectedReportFormat == null)
            {
                SelectedReportFormat = ReportFormats[0];
            }
        }

        /// <summary>
        /// Fills only the fields that are still blank. To defaults to the user's own email. Each CC
        /// is pre-checked only when Variables holds an address for it.
        /// </summary>
        private void LoadEmailAddresses()
        {
            if (string.IsNullOrWhiteSpace(ToEmail))
            {
                ToEmail = Variables.UsersEmail;
            }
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
        /// <summary>
        /// Joins the valid CC addresses with commas, no matter what the checkboxes say, and skips
        /// blank or invalid ones. For example, a valid Cc1 A, a blank Cc2 and a valid Cc3 C give
        /// "A,C". Because the comma is added only when the list is non-blank, there is never a
        /// leading comma.
        /// </summary>
        private string CreateCCEmailAddressList()
        {
            var list = string.Empty;
            if (Cc1Email.IsEmailAddress()) list += (string.IsNullOrWhiteSpace(list) ? "" : ",") + Cc1Email;
            if (Cc2Email.IsEmailAddress()) list += (string.IsNullOrWhiteSpace(list) ? "" : ",") + Cc2Email;
            if (Cc3Email.IsEmailAddress()) list += (string.IsNullOrWhiteSpace(list) ? "" : ",") + Cc3Email;
            return list;
        }

        /// <summary>
        /// Any exception becomes false, and SendEmail then shows nothing.
        /// SelectedReportFormat.Value passes "0" or "1" from LoadReportFormats.
        /// </summary>
        private async Task<bool> TryToSendEmailInRestServcie()
        {
            try
            {
                return await _RestService.Email(
                    Topic.TopicId,
                    Topic.Name,
                    ToEmail,
                    CreateCCEmailAddressList(),
                    SelectedReportFormat.Value);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception becomes false, which RequestApproval treats the same as a refused request.
        /// </summary>
        private async Task<bool> TryToRequestApprovalInRestService()
        {
            try
            {
                return await _RestService.RequestApproval(Topic.TopicId);
            }
            catch
            {
                return false;
            }
        }

    }
}
