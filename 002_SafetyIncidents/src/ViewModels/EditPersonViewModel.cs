/*
 * Backs a page that edits one person attached to an incident, working on a Person object that the
 * opening page places in the static PassedPerson before navigating here. When the page appears it
 * first loads account settings, which decide whether voice recording is offered, then copies the
 * person's fields into bindable properties and fetches any stored signature image. Save validates
 * the email, writes the fields back into that same Person object and goes back, while Delete asks
 * for confirmation and goes back without writing anything. Whenever the page disappears the static
 * PageClosed event reports whether it was saved or deleted, so the opener decides what to do with
 * the Person.
 */
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using static SafetyIncidents.Utilities.ValidateMethods;

namespace SafetyIncidents.ViewModels
{
    /// <summary>
    /// Shell navigation fills IsWitness from the "witness" query parameter, and LoadAccountSettings
    /// reads it, so it has to arrive with the route for voice recording to be offered.
    /// </summary>
    [QueryProperty("IsWitness", "witness")]
    public class EditPersonViewModel : BaseViewModel
    {
        private readonly IVariables _Variables;
        private bool _IsWitness;
        private string _Name;
        private string _Email;
        private string _Phone;
        private string _Address;
        private string _City;
        private string _State;
        private string _ZipCode;
        private bool _IsAlsoWitness;
        private string _Statement;
        private string _AudioFilePath;
        private byte[] _SignatureBytes;
        private bool _ShowVoiceRecording;
        /// <summary>
        /// _SignatureChanged and _AudioRecordingChanged mark user edits, and only a true flag lets
        /// SetValuesBackToPassedPerson overwrite the person's signature bytes or audio file.
        /// </summary>
        private bool _SignatureChanged;
        private bool _AudioRecordingChanged;
        /// <summary>
        /// Outcome flags sent with PageClosed; Save and Delete each set one and clear the other,
        /// and both stay false after Cancel.
        /// </summary>
        private bool _WasSaved;
        private bool _WasDeleted;
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;

        /// <summary>
        /// Shared across instances: the caller sets it before navigating here, and Save assigns
        /// into this very object, so the caller sees the edits once PageClosed fires.
        /// </summary>
        public static Person PassedPerson { get; set; }
        /// <summary>
        /// Static, so subscribers receive closings from any instance; it is raised each time the
        /// page disappears, also after Cancel, with both flags false then.
        /// </summary>
        public static event EventHandler<EditPersonClosedEventArgs> PageClosed;

        public bool IsWitness
        {
            get => _IsWitness;
            set => SetProperty(ref _IsWitness, value);
        }

        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        public string Email
        {
            get => _Email;
            set => SetProperty(ref _Email, value);
        }

        public string Phone
        {
            get => _Phone;
            set => SetProperty(ref _Phone, value);
        }

        public string Address
        {
            get => _Address;
            set => SetProperty(ref _Address, value);
        }

        public string City
        {
            get => _City;
            set => SetProperty(ref _City, value);
        }

        public string State
        {
            get => _State;
            set => SetProperty(ref _State, value);
        }

        public string ZipCode
        {
            get => _ZipCode;
            set => SetProperty(ref _ZipCode, value);
        }

        public bool IsAlsoWitness
        {
            get => _IsAlsoWitness;
            set => SetProperty(ref _IsAlsoWitness, value);
        }

        public string Statement
        {
            get => _Statement;
            set => SetProperty(ref _Statement, value);
        }

        public string AudioFilePath
        {
            get => _AudioFilePath;
            set => SetProperty(ref _AudioFilePath, value);
        }

        public byte[] SignatureBytes
        {
            get => _SignatureBytes;
            set => SetProperty(ref _SignatureBytes, value);
        }

        public bool ShowVoiceRecording
        {
            get => _ShowVoiceRecording;
            set => SetProperty(ref _ShowVoiceRecording, value);
        }

        /// <summary>
        /// Handed to the view so it can ask the user before replacing an existing recording; the
        /// task yields true on Yes.
        /// </summary>
        public Func<Task<bool>> ConfirmRerecordAudio => ConfirmRerecord;

        public IAsyncCommand SaveCommand { get; }
        public IAsyncCommand CancelCommand { get; }
        public IAsyncCommand DeleteCommand { get; }
        public CheckboxColor CheckboxColor { get; set; }

        public EditPersonViewModel(IRoutingService routing, IDialogService dialogService, IRestService restService) : base(routing)
        {
            SaveCommand = new AsyncCommand(Save);
            CancelCommand = new AsyncCommand(Cancel);
            DeleteCommand = new AsyncCommand(Delete);
            // Missing dependencies come from the Splat service locator, which is also the only
            // source of _Variables.
            _DialogService = dialogService ?? Splat.Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Splat.Locator.Current.GetService<IRestService>();
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            CheckboxColor = _Variables.IsValvoToEHS ? CheckboxColor.Orange : CheckboxColor.Red;
        }

        /// <summary>
        /// Parameterless constructor for creation without injection; every dependency is then
        /// resolved through the locator.
        /// </summary>
        public EditPersonViewModel() : this(null, null, null)
        {
        }

        protected override Task OnPageDisappearing()
        {
            // Fires on every disappearance, so subscribers must read WasSaved and WasDeleted
            // rather than assume a save.
            PageClosed?.Invoke(this, new EditPersonClosedEventArgs(_WasSaved, _WasDeleted));
            return base.OnPageDisappearing();
        }

        protected override async Task OnPageAppearing()
        {
            // Settings load before the person, so ShowVoiceRecording is settled from them and
            // IsWitness before the fields are filled.
            await LoadAccountSettings();
            await LoadFromPassedPerson();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            // Any change notification for these two properties marks them as edited;
            // LoadFromPassedPerson resets the flags after its own assignments so loaded values are
            // not treated as edits.
            if (propertyName == nameof(SignatureBytes))
            {
                _SignatureChanged = true;
            }
            if (propertyName == nameof(AudioFilePath))
            {
                _AudioRecordingChanged = true;
            }
        }

        private async Task LoadFromPassedPerson()
        {
            // With no PassedPerson every field becomes null and IsAlsoWitness false, since a null
            // Type compares unequal to Both.
            Name = PassedPerson?.FullName;
            Email = PassedPerson?.Email;
            Phone = PassedPerson?.Phone;
            Address = PassedPerson?.Address;
            City = PassedPerson?.City;
            State = PassedPerson?.State;
            ZipCode = PassedPerson?.ZipCode;
            IsAlsoWitness = PassedPerson?.Type == WitnessType.Both;
            Statement = PassedPerson?.Statement;

            // The signature is stored remotely under SignatureFile and fetched as bytes; a failed
            // fetch leaves SignatureBytes null.
            if (!string.IsNullOrEmpty(PassedPerson?.SignatureFile))
            {
                SignatureBytes = await TryToGetSignatureBytes();
                // Reset after the assignment so the downloaded signature is not written back as a
                // new one on Save.
                _SignatureChanged = false;
            }

            if (!string.IsNullOrWhiteSpace(PassedPerson?.AudioFile))
            {
                // The audio is kept as a path, and nothing is downloaded here.
                AudioFilePath = PassedPerson.AudioFile;
                _AudioRecordingChanged = false;
            }
        }

        private async Task<byte[]> TryToGetSignatureBytes()
        {
            try
            {
                // Any exception from the service is swallowed and turned into null, so the page
                // opens with an empty signature instead of failing.
                return await _RestService.GetBytes(PassedPerson.SignatureFile);
            }
            catch
            {
                return null;
            }
        }

        private void SetValuesBackToPassedPerson()
        {
            if (PassedPerson is null)
            {
                return;
            }

            // Null fields are stored as empty strings, while Statement is copied as is and may
            // stay null.
            PassedPerson.FullName = Name ?? string.Empty;
            PassedPerson.Email = Email ?? string.Empty;
            PassedPerson.Phone = Phone ?? string.Empty;
            PassedPerson.Address = Address ?? string.Empty;
            PassedPerson.City = City ?? string.Empty;
            PassedPerson.State = State ?? string.Empty;
            PassedPerson.ZipCode = ZipCode ?? string.Empty;
            // Only a checked box changes the type, to Both; an unchecked box leaves whatever type
            // the person already had.
            PassedPerson.Type = IsAlsoWitness ? WitnessType.Both : PassedPerson.Type;
            PassedPerson.Statement = Statement;

            // Bytes are assigned only when edited, and SignatureFile is not touched here.
            if (_SignatureChanged)
            {
                PassedPerson.SignatureBytes = SignatureBytes;
            }

            if (_AudioRecordingChanged)
            {
                PassedPerson.AudioFile = AudioFilePath;
            }
        }

        private Task Save()
        {
            // A blank email is allowed; a non-blank one must pass IsValidEmail, otherwise the
            // alert is shown, nothing is written back and the page stays open.
            if (!string.IsNullOrWhiteSpace(Email) && !IsValidEmail(Email))
            {
                return _DialogService.DisplayAlert(AppResources.AlertTitleInvalidEmail,
                                                   AppResources.AlertMessageInvalidEmail,
                                                   AppResources.DialogOkay);
            }
            else
            {
                SetValuesBackToPassedPerson();
                // Flags are set before GoBack so they are in place when the page disappears and
                // PageClosed is raised.
                _WasSaved = true;
                _WasDeleted = false;
                return Routing.GoBack();
            }
        }

        private Task Cancel()
        {
            return Routing.GoBack();
        }

        private async Task Delete()
        {
            // Claimant uses the person-type text and every other type the witness text; the chosen
            // word ends the confirmation question.
            string personType = PassedPerson.Type == WitnessType.Claimant ? AppResources.TxtPersonType : AppResources.TxtPersonTypeWitness;
            if (await _DialogService.DisplayYesNoAlert(AppResources.AlertTitleConfirmDelete,
                                                       $"{AppResources.AlertMessageDelete} {personType}?",
                                                       AppResources.DialogYes,
                                                       AppResources.DialogNo))
            {
                // Only a Yes answer sets the flags and leaves; on No the page stays and nothing
                // changes.
                _WasSaved = false;
                _WasDeleted = true;
                await Routing.GoBack();
            }
        }

        private Task<bool> ConfirmRerecord()
        {
            return _DialogService.DisplayYesNoAlert(AppResources.AlertTitleConfirmRerecord,
                                                    AppResources.AlertMessageConfirmRerecord,
                                                    AppResources.DialogYes,
                                                    AppResources.DialogNo);
        }

        private async Task LoadAccountSettings()
        {
            AccountSettings settings = await GetAccountSettingsFromTheService();

            if (settings != null)
            {
                // Offered only when the account does not disable it with "Y" and the page edits a
                // witness; for example DisableVoiceRecording "N" with IsWitness false still hides
                // it.
                ShowVoiceRecording = settings.DisableVoiceRecording != "Y" && IsWitness;
            }
            else
            {
                // Settings that cannot be fetched hide voice recording.
                ShowVoiceRecording = false;
            }
        }

        private async Task<AccountSettings> GetAccountSettingsFromTheService()
        {
            try
            {
                return await _RestService.GetAccountSettings();
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Carries the outcome of one edit session to PageClosed subscribers; as raised by
    /// EditPersonViewModel, at most one of the two flags is true.
    /// </summary>
    public class EditPersonClosedEventArgs : EventArgs
    {
        public bool WasSaved { get; }
        public bool WasDeleted { get; }

        public EditPersonClosedEventArgs(bool wasSaved, bool wasDeleted)
        {
            WasSaved = wasSaved;
            WasDeleted = wasDeleted;
        }
    }
}
