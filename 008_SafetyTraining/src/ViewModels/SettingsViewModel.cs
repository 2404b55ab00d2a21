/*
 * Drives a settings page with two jobs: uploading one locally modified meeting, and replacing
 * local data with freshly downloaded scheduled meetings. Both jobs go through a
 * SynchronizingService built from the local database, the remote data provider and the file
 * manager, and its progress events feed BusyMessage. The Meetings pick list shows only meetings
 * marked modified in the local database. It is reloaded when the page appears and after each
 * upload. The download path refuses to run while such meetings remain, and it reports through a
 * log kept in _Log.
 */
using SafetyTraining.LocalizationResources;
using SafetyTraining.Models;
using SafetyTraining.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Splat;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace SafetyTraining.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        #region Members
        private readonly IDialogService _DialogService;
        private readonly IDataProvider _Service;
        private readonly IDataProvider _Database;
        private readonly IFileManager _FileManager;
        private readonly SynchronizingService _SyncService;
        /// <summary>
        /// Collects every Log message for the life of the view model; DisplayLog shows it only when
        /// _DownloadError is set.
        /// </summary>
        private readonly StringBuilder _Log = new StringBuilder();
        private bool _DownloadError = false;
        private bool _IsDownloadTabSelected;
        private string _BusyMessage;
        private DropDownListItem _SelectedMeeting;
        #endregion

        #region Properties
        public bool IsDownloadTabSelected
        {
            get => _IsDownloadTabSelected;
            set => SetProperty(ref _IsDownloadTabSelected, value);
        }
        public string BusyMessage
        {
            get => _BusyMessage;
            set => SetProperty(ref _BusyMessage, value);
        }
        public IAsyncCommand SaveMeetingsOfflineCommand { get; }
        public IAsyncCommand SyncMeetingCommand { get; }
        public ObservableCollection<DropDownListItem> Meetings { get; }
        public DropDownListItem SelectedMeeting
        {
            get => _SelectedMeeting;
            set => SetProperty(ref _SelectedMeeting, value);
        }
        #endregion

        #region Constructor
        public SettingsViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService,
                                 IDataProvider restService, IDataProvider sqliteDatabase, IFileManager fileManager)
                                : base(routing, variables)
        {
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _Service = restService ?? Locator.Current.GetService<IRestService>();
            // Without an injected database, a SqliteDatabase is opened at the app's database file
            // path.
            _Database = sqliteDatabase ?? new SqliteDatabase(App.GetDatabaseFilePath());
            _FileManager = fileManager ?? Locator.Current.GetService<IFileManager>();
            // The sync service gets the same database and provider instances as this view model,
            // so both work against the same stores.
            _SyncService = new SynchronizingService(_Database, _Service, _FileManager);
            _SyncService.Progress += (s, e) => BusyMessage = e.Message;

            Meetings = new ObservableCollection<DropDownListItem>();

            SaveMeetingsOfflineCommand = new AsyncCommand(SaveMeetingsOffline);
            // Sync stays disabled until a meeting is selected; OnPropertyChanged re-evaluates it
            // on each SelectedMeeting change.
            SyncMeetingCommand = new AsyncCommand(SyncMeeting, CanSyncMeeting);
        }

        public SettingsViewModel() : this(null, null, null, null, null, null) { }
        #endregion

        #region Methods
        protected override async Task OnPageAppearing()
        {
            BusyMessage = AppResources.BusyMessagePleaseWait;

            using (ShowBusyWhileExecuting())
            {
                await LoadMeetings();
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(SelectedMeeting))
            {
                SyncMeetingCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Switches to the download tab and shows an alert only when the new provider supports
        /// offline use; any other provider changes nothing here.
        /// </summary>
        protected async override void OnDataProviderChanged()
        {
            if (DataProvider.SupportsOfflineUse)
            {
                IsDownloadTabSelected = true;

                await _DialogService.DisplayAlert(AppResources.TitleDownloadMeetingOffline, string.Empty, AppResources.BtnOK);
            }
        }

        /// <summary>
        /// Clears first, so a failed or empty read leaves an empty list rather than stale entries.
        /// Each item stores the TrainingEventId as text, which SyncMeeting parses back: id 42 with
        /// title 'Ladder safety' becomes Value '42' and Text 'Ladder safety'.
        /// </summary>
        private async Task LoadMeetings()
        {
            Meetings.Clear();
            var trainings = await TryToGetModifiedMeetingsFromTheDatabase();
            if (trainings == null || trainings.Count == 0) return;

            trainings.ForEach(x => { Meetings.Add(new DropDownListItem { Value = x.TrainingEventId.ToString(), Text = x.Title }); });
        }

        private bool CanSyncMeeting()
        {
            return SelectedMeeting != null;
        }

        /// <summary>
        /// Uploads the selected meeting and reloads the list. It then clears the selection, which
        /// disables the command again through OnPropertyChanged.
        /// </summary>
        private async Task SyncMeeting()
        {
            using (ShowBusyWhileExecuting())
            {
                BusyMessage = $"{AppResources.BusyMsgSyncingMeeting} '{SelectedMeeting.Text}'...";
                await _SyncService.UploadMeeting(int.Parse(SelectedMeeting.Value));
                await LoadMeetings();
                SelectedMeeting = null;
                BusyMessage = AppResources.BusyMessagePleaseWait;
                await _DialogService.DisplayAlert(AppResources.TitleMeetingSaved, AppResources.MeetingSyncedMsg, AppResources.BtnOK);
            }
        }

        private async Task SaveMeetingsOffline()
        {
            // Internet access is checked before anything else, and without it nothing is read or
            // cleared.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await _DialogService.DisplayAlert(AppResources.TitleInternetConnection, AppResources.AlertInternetConnectionMsg, AppResources.BtnOK);
                return;
            }

            using (ShowBusyWhileExecuting())
            {
                // Downloading clears all local data, so it is refused while any modified meeting
                // is still waiting to be uploaded, or when the modified meetings cannot be read.
                var trainings = await TryToGetModifiedMeetingsFromTheDatabase();
                if (trainings == null || trainings.Count > 0)
                {
                    await _DialogService.DisplayAlert(string.Empty, AppResources.ModifiedMeetingsMsg, AppResources.BtnOK);
                    return;
                }

                // Nothing is cleared until the user confirms, and clearing runs before
                // downloading.
                var d = await _DialogService.DisplayYesNoAlert(AppResources.TitleDownloadMeetings, AppResources.TapDownloadMeetingMsg, AppResources.BtnDownload, AppResources.BtnCancel);
                if (!d) return;

                Log(AppResources.LogClearingData);
                await _SyncService.ClearAllLocalData();
                Log(AppResources.LogDownloadingScheduled);
                await _SyncService.DownloadScheduledMeetings();
                await DisplayLog();
            }
        }

        /// <summary>
        /// With no logged error, the alert shows only the success title and an empty message. With
        /// one, the title becomes the error text and the message is the full log.
        /// </summary>
        private Task DisplayLog()
        {
            var t = AppResources.TitleDisplayLog;
            var m = string.Empty;
            if (_DownloadError)
            {
                t = AppResources.ErrorDisplayLogMsg;
                m = _Log.ToString();
            }
            return _DialogService.DisplayAlert(t, m, AppResources.BtnOK);
        }

        /// <summary>
        /// Each message is appended to the log and also shown as the busy text; passing isAnError
        /// marks the run as failed for DisplayLog.
        /// </summary>
        private void Log(string message, bool isAnError = false)
        {
            _Log.AppendLine(message);
            BusyMessage = message;
            if (isAnError) _DownloadError = true;
        }

        /// <summary>
        /// Returns only events whose Modified flag equals 1. Any exception from the database
        /// becomes null, which LoadMeetings treats as no meetings and SaveMeetingsOffline treats as
        /// a reason to refuse the download.
        /// </summary>
        private async Task<System.Collections.Generic.List<TrainingEvent>> TryToGetModifiedMeetingsFromTheDatabase()
        {
            try
            {
                var scheduledMeetings = await _Database.GetTrainingEvents(true);
                return scheduledMeetings.Where(x => x.Modified == 1).ToList();
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
