/*
 * Builds the edit screen for one training event by creating six child view models, each handed the
 * static PassedMeeting plus the shared routing, variables and services. PassedMeeting has to be
 * assigned before construction, because each child keeps the object reference read at that moment;
 * a later reassignment reaches only the Title, through LoadValuesFromPassedMeeting. Each time the
 * page appears it sets fixed tab widths for Spanish on phones. It then copies the title and fires
 * every child's appearing command inside one busy scope. Saving users makes the signatures child
 * reload, so signatures follow the worker list.
 */
using SafetyTraining.LocalizationResources;
using SafetyTraining.Models;
using SafetyTraining.Services;
using SafetyTraining.ViewModels.Edit;
using Sri.Xamarin.Services;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Splat;
using Xamarin.Forms;

namespace SafetyTraining.ViewModels
{
    public class EditViewModel : BaseViewModel
    {
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;
        private readonly IFileManager _FileManager;
        private bool _IsEmailShown;
        private int _trainingTabWidth;
        private int _workersTabWidth;
        private int _signatureTabWidth;
        private int _cameraTabWidth;
        private int _detailsTabWidth;

        /// <summary>
        /// Static so a caller can set the event before this view model is created; every instance
        /// reads the same value, once per constructor call.
        /// </summary>
        public static TrainingEvent PassedMeeting { get; set; }

        public TrainingViewModel Training { get; }

        public UsersViewModel Users { get; }

        public SignaturesViewModel Signatures { get; }

        public PhotoViewModel Photo { get; }

        public Edit.SettingsViewModel Settings { get; }

        public EmailViewModel Email { get; }

        public bool IsEmailShown
        {
            get => _IsEmailShown;
            set => SetProperty(ref _IsEmailShown, value);
        }

        /// <summary>
        /// All five tab widths keep the default 0 unless OnPageAppearing sets them for a Spanish
        /// Android or iOS phone.
        /// </summary>
        public int TrainingTabWidth
        {
            get => _trainingTabWidth;
            set => SetProperty(ref _trainingTabWidth, value);
        }

        public int WorkersTabWidth
        {
            get => _workersTabWidth;
            set => SetProperty(ref _workersTabWidth, value);
        }

        public int SignatureTabWidth
        {
            get => _signatureTabWidth;
            set => SetProperty(ref _signatureTabWidth, value);
        }

        public int CameraTabWidth
        {
            get => _cameraTabWidth;
            set => SetProperty(ref _cameraTabWidth, value);
        }

        public int DetailsTabWidth
        {
            get => _detailsTabWidth;
            set => SetProperty(ref _detailsTabWidth, value);
        }

        /// <summary>
        /// Fires the same users appearing command that OnPageAppearing runs, so the list can be
        /// reloaded on demand through LoadUsersCommand.
        /// </summary>
        public async Task LoadUsers()
        {
            Users.PageAppearingCommand.Execute(null);
        }

        public IAsyncCommand LoadUsersCommand { get; }

        public EditViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService, IRestService restService, IFileManager fileManager) : base(routing, variables)
        {
            // Each null argument falls back to the Splat locator, which is what lets the
            // parameterless constructor build a working instance.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _FileManager = fileManager ?? Locator.Current.GetService<IFileManager>();

            // With multiple executions off, a second tap cannot start another load while one is
            // still running.
            LoadUsersCommand = new AsyncCommand(LoadUsers, allowsMultipleExecutions: false);

            // Children receive PassedMeeting as it is now; if it is still null here, every child
            // gets null.
            Training = new TrainingViewModel(PassedMeeting, Routing, Variables, _FileManager, _DialogService, _RestService);
            Users = new UsersViewModel(PassedMeeting, Routing, Variables, _DialogService);
            // The handler is never detached in this class, so the users child holds a reference to
            // this view model for as long as it lives.
            Users.UsersSaved += Users_UsersSaved;
            Signatures = new SignaturesViewModel(PassedMeeting, Routing, Variables, _DialogService);
            Photo = new PhotoViewModel(PassedMeeting, Routing, Variables, _DialogService, _RestService);
            Settings = new Edit.SettingsViewModel(PassedMeeting, Routing, Variables, _DialogService);
            Email = new EmailViewModel(PassedMeeting, Routing, Variables, _DialogService, _RestService);

            IsEmailShown = true;
        }

        public EditViewModel() : this(null, null, null, null, null) { }

        /// <summary>
        /// Re-runs the signatures child's appearing command so its data reflects the users list
        /// that was just saved.
        /// </summary>
        private void Users_UsersSaved(object sender, EventArgs e)
        {
            Signatures.PageAppearingCommand.Execute(null);
        }

        protected override async Task OnPageAppearing()
        {
            // Widths change only when the stored preferred language is exactly "es"; other
            // languages keep their previous values, which are 0 on first show. Example: an Android
            // phone with "es" gets 75, 70, 50, 70 and 50 for training, workers, camera, details
            // and signature.
            if (DeviceInfo.Platform != DevicePlatform.Unknown && Preferences.Get("UserPreferedLanguage", null) != null && Preferences.Get("UserPreferedLanguage", null) == "es")
            {
                if (DeviceInfo.Platform.ToString().ToLower() == "android" && !Variables.IsTablet())
                {
                    TrainingTabWidth = 75;
                    WorkersTabWidth = 70;
                    CameraTabWidth = 50;
                    DetailsTabWidth = 70;
                    SignatureTabWidth = 50;
                }
                else
                {
                    // Android tablets and all non-Android devices land here; only an iOS phone
                    // gets 80, 70, 50, 55 and 55, and every other case changes nothing.
                    if (DeviceInfo.Platform != DevicePlatform.Unknown && DeviceInfo.Platform.ToString().ToLower() == "ios" && !Variables.IsTablet())
                    {
                        TrainingTabWidth = 80;
                        WorkersTabWidth = 70;
                        CameraTabWidth = 50;
                        DetailsTabWidth = 55;
                        SignatureTabWidth = 55;
                    }
                }
            }
            // The busy scope surrounds only the starting of each child command; any work those
            // commands continue asynchronously may outlast it.
            using (ShowBusyWhileExecuting())
            {
                // The title is set before the child loads start; a null event gives a null title
                // through the null-conditional access.
                LoadValuesFromPassedMeeting();
                Training.PageAppearingCommand.Execute(null);
                Users.PageAppearingCommand.Execute(null);
                Signatures.PageAppearingCommand.Execute(null);
                Photo.PageAppearingCommand.Execute(null);
                Settings.PageAppearingCommand.Execute(null);
                Email.PageAppearingCommand.Execute(null);
            }
        }

        private void LoadValuesFromPassedMeeting()
        {
            Title = PassedMeeting?.Title;
        }
    }
}
