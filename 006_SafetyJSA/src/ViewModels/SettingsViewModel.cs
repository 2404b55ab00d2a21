/*
 * Settings screen logic for offline data. It lists locally modified JSAs for upload,
 * bulk-downloads reference data into a local SQLite database, deletes all offline JSAs, and opens
 * the offline-JSA picker. It builds its own SqliteDatabase, takes the REST service from Splat, and
 * wraps both in a SynchronizingService. It also hands the same providers to one
 * SelectOfflineJSAsViewModel, created in the constructor and reused on every navigation. Bulk
 * download runs seven downloads concurrently through DownloadItems, which writes each step to a
 * shared StringBuilder and flags errors. The Try* wrappers turn exceptions into null or false, so
 * callers see failures as empty or unsaved results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Sri.Xamarin.Models;
using SafetyJSA.Models;
using SafetyJSA.Services;
using Sri.Xamarin.Services;
using Splat;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using ResourceStrings = SafetyJSA.LocalizationResources.AppResources;

namespace SafetyJSA.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        readonly IDialogService _DialogService;
        readonly IDataProvider _Service;
        readonly IDataProvider _Database;
        readonly SynchronizingService _SyncService;
        /// <summary>
        /// Shared by all concurrent downloads together with _DownloadError; both are reset at the
        /// start of each DownloadDatabases run.
        /// </summary>
        readonly StringBuilder _Log = new StringBuilder();

        bool _DownloadError;
        bool _IsDownloadTabSelected;
        string _BusyMessage;
        DropDownListItem _SelectedJSA;
        string _HeaderImg;
        bool _IsTitle;
		SelectOfflineJSAsViewModel _SelectJSAsViewModel;
        
        public bool IsDownloadTabSelected { get { return _IsDownloadTabSelected; } set { SetProperty(ref _IsDownloadTabSelected, value); } }         
        public string BusyMessage { get { return _BusyMessage; } set { SetProperty(ref _BusyMessage, value); } }

        public IAsyncCommand DownloadDatabasesCommand { get; }     
        public IAsyncCommand DeleteTopicsCommand { get; }
        public IAsyncCommand SelectJSAsForOfflineCommand { get; }

        public ObservableCollection<DropDownListItem> JSAs { get; }
        public DropDownListItem SelectedJSA { get { return _SelectedJSA; } set { SetProperty(ref _SelectedJSA, value); } }       
        public string HeaderImage { get { return _HeaderImg; } set { SetProperty(ref _HeaderImg, value); } }
        public bool IsTitle { get { return _IsTitle; } set { SetProperty(ref _IsTitle, value); } }
        public IAsyncCommand SyncJsaCommand { get; }

        public SettingsViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService) : base(routing, variables)
        {
            // Falls back to the locator when no dialog service is passed, which is what the
            // parameterless constructor relies on.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _Service = Locator.Current.GetService<IRestService>();
            // This instance always uses the SQLite file at App's path and the REST service from
            // the locator, ignoring any other providers.
            _Database = new SqliteDatabase(App.GetDatabaseFilePath());
            _SyncService = new SynchronizingService(_Database, _Service);
            _SyncService.Progress += (s, e) => BusyMessage = e.Message;

            JSAs = new ObservableCollection<DropDownListItem>();

            DownloadDatabasesCommand = new AsyncCommand(DownloadDatabases);
            DeleteTopicsCommand = new AsyncCommand(DeleteTopics);
            SelectJSAsForOfflineCommand = new AsyncCommand(SelectJSAsForOffline);
            SyncJsaCommand = new AsyncCommand(SyncJsa, CanSyncJsa);

			// Built once with this view model's providers and reused each time the picker is
			// opened, so both share the same database and service.
			_SelectJSAsViewModel = new SelectOfflineJSAsViewModel(Routing, this.Variables, _Service, _Database, _DialogService);
        }
            
        /// <summary>
        /// Chains with nulls for routing, variables and the dialog service; only the dialog service
        /// gets a locator fallback.
        /// </summary>
        public SettingsViewModel() : this(null, null, null) {}

        /// <summary>
        /// Sets the header from connectivity and SelectedApp. With SelectedApp 1 the title is
        /// hidden either way. Otherwise online shows "safety_reports_logo.png" and offline the red
        /// variant, with the title shown.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            BusyMessage = ResourceStrings.BusyMessagePleaseWait;
            IsBusy = true;
            await LoadJSAs();

            if (IsOnline)
            {
                if (Variables.SelectedApp == 1)
                    IsTitle = false;
                else
                {
                    HeaderImage = "safety_reports_logo.png";
                    IsTitle = true;
                }
            }


            else
            {
                if (Variables.SelectedApp == 1)
                    IsTitle = false;
                else
                {
                    HeaderImage = "safety_reports_logo_red.png";
                    IsTitle = true;
                }
            }


            IsBusy = false;
        }
                 
        protected override void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if(propertyName == nameof(SelectedJSA))
            {
                // Re-evaluates SyncJsa availability on every selection change, including the reset
                // to null after a sync or delete.
                SyncJsaCommand.RaiseCanExecuteChanged();
            }
        }

        protected override async void OnDataProviderChanged()
        {
            // When the new provider supports offline use, switches to the download tab and prompts
            // the user to download databases.
            if (DataProvider.SupportsOfflineUse)
            {
                IsDownloadTabSelected = true;
                await _DialogService.DisplayAlert(ResourceStrings.TitleDownloadOfflineDatabases, string.Empty, ResourceStrings.BtnOK);
            }
        }

        //Uses the database
        async Task LoadJSAs()
        {
            JSAs.Clear();

            // Lists only what the database returns for sync, so the dropdown holds the JSAs
            // waiting to be uploaded.
            List<Topic> topics = await TryToGetAllModifiedJSAsFromDatabase();
            if (topics == null || topics.Count == 0)
                return;

            topics.ForEach(x => {
                JSAs.Add(new DropDownListItem { Value = x.TopicId.ToString(), Text = x.Name, Color = "#ffffff" });
            });
        }

        async Task DeleteTopics()
        {
            bool confirm = await _DialogService.DisplayYesNoAlert(ResourceStrings.TitleDeleteAllOfflineJSAs, ResourceStrings.DeleteAllOfflineJSAsConfirmMsg, ResourceStrings.BtnDeleteAll, ResourceStrings.BtnCancel);

            if (!confirm) return;

            BusyMessage = ResourceStrings.BusyMessageDeleting;
            IsBusy = true;
            // The result is false when the delete reports failure or throws. The list is reloaded
            // and the selection cleared either way; the confirmation alert shows only on success.
            bool result = await TryToDeleteAllJSAsFromDatabase(); //delete all jsas
            await LoadJSAs();
            SelectedJSA = null;
            if(result)
                await _DialogService.DisplayAlert(ResourceStrings.OfflineJSAsDeletedMsg, string.Empty, ResourceStrings.BtnOK);

            IsBusy = false;
        }

        //Downloads everything
        async Task DownloadDatabases()
        {
            IsBusy = true;

            _Log.Clear();
            _DownloadError = false;

            // All seven run concurrently and append to the same _Log, so lines from different
            // downloads can interleave. Failures are logged rather than thrown, since the getters
            // and savers catch their exceptions.
            await Task.WhenAll(
                DownloadHazards(),
                DownloadControls(),
                DownloadPPE(),
                DownloadTraining(),
                DownloadChemicals(),
                DownloadUserGroups(),
                DownloadUsers());

            // The completion line is logged even after errors; DisplayLog decides what the user
            // sees.
            Log(ResourceStrings.LogDownloadComplete);
            await DisplayLog();

            IsBusy = false;
        }

        bool CanSyncJsa()
        {
            return SelectedJSA != null;
        }
       
        /// <summary>
        /// Uploads the selected JSA, then downloads it again under the id UploadJSA returns. Any
        /// exception, including a parse failure, is caught and its message shown under the
        /// download-error title.
        /// </summary>
        async Task SyncJsa()
        {
            IsBusy = true;
            BusyMessage = ResourceStrings.BusyMessageSyncingJSA;

            // UploadJSA returns the id to use afterwards, and the local copy under that id is
            // replaced by a fresh download so the device holds the server's version; it stays when
            // the service has no JSA under that id.
            string error = null;
            try
            {
                int topicId = await _SyncService.UploadJSA(int.Parse(SelectedJSA.Value));
                await _SyncService.DownloadJSA(topicId);

                await LoadJSAs();
                SelectedJSA = null;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finally
            {
                // Resets the busy state before any alert, so the dialog does not appear over the
                // busy indicator.
                IsBusy = false;
                BusyMessage = ResourceStrings.BusyMessagePleaseWait;
            }

            if (error != null)
            {
                await _DialogService.DisplayAlert(ResourceStrings.TitleErrorDownloading, error, ResourceStrings.BtnOK);
                return;
            }
            await _DialogService.DisplayAlert(ResourceStrings.TitleSyncComplete, ResourceStrings.SyncCompleteMsg, ResourceStrings.BtnOK);
        }
     
        Task SelectJSAsForOffline()
        {
            // Navigates with the cached picker view model, so its lists reload on appearing but
            // its selection collections carry over.
            return Routing.SelectOfflineJSAs(_SelectJSAsViewModel);
        }

        //On Settings page
        Task DisplayLog()
        {
            string title = ResourceStrings.TitleDatabasesDownloaded;
            string message = string.Empty;

            // A clean run shows only a title with an empty message. After any error the whole log
            // is shown, successful steps included.
            if (_DownloadError)
            {
                title = ResourceStrings.TitleErrorDownloading;
                message = _Log.ToString();
            }

            return _DialogService.DisplayAlert(title, message, ResourceStrings.BtnOK);
        }      
        
        //Helper method for DownloadDatabases
        void Log(string message, bool isAnError = false)
        {
            _Log.AppendLine(message);
            BusyMessage = message;

            if (isAnError)
                _DownloadError = true;
        }

        //Helper method for DownloadDatabases
        async Task<List<T>> DownloadItems<T>(Func<Task<List<T>>> getItems, Func<List<T>, Task<bool>> saveItems, string itemName)
        {
            Log($"{ResourceStrings.LogDownloading} {itemName}...");
            List<T> items = await getItems();
            if (items == null || items.Count == 0)
            {
                Log($"{ResourceStrings.LogNo} {itemName} {ResourceStrings.LogWereDownloaded}!", true);
                return null;
            }

            Log($"{ResourceStrings.LogSaving} {items.Count} {itemName}...");
            if (!await saveItems(items))
            {
                Log($"{ResourceStrings.LogCouldNotSave} {itemName} {ResourceStrings.LogToTheDatabase}!", true);
                return null;
            }

            Log($"{itemName} {ResourceStrings.LogSaved}.");
            return items;
        }

        //Helper method for DownloadDatabases
        Task DownloadHazards() => DownloadItems(TryToGetHazardsFromService, TryToSaveHazardsToDatabase, ResourceStrings.LogDownloadHazards);
        Task DownloadControls() => DownloadItems(TryToGetControlsFromService, TryToSaveControlsToDatabase, ResourceStrings.LogDownloadControls);
        Task DownloadPPE() => DownloadItems(TryToGetPPEFromService, TryToSavePPEToDatabase, ResourceStrings.LogDownloadPPE);
        Task DownloadTraining() => DownloadItems(TryToGetTrainingsFromService, TryToSaveTrainingsToDatabase, ResourceStrings.LogDownloadTrainings);
        Task DownloadChemicals() => DownloadItems(TryToGetChemicalsFromService, TryToSaveChemicalsToDatabase, ResourceStrings.LogDownloadChemicals);

        Task DownloadUserGroups() => DownloadItems(TryToGetUserGroupsFromService, TryToSaveUserGroupsToDatabase, ResourceStrings.LogDownloadUserGroups);
        async Task DownloadUsers() {
            // The saved users are returned so the cross references can be built from them; if
            // fetching or saving users failed, this is null.
            List<JSAUser> users = await DownloadItems(TryToGetUsersFromService, TryToSaveUsersToDatabase, ResourceStrings.LogDownloadUsers);
            // Runs only after users are saved. With null users the builder yields an empty list,
            // which DownloadItems logs as a second error.
            await DownloadItems(() => { return TryToGetUserGroupCrossReferences(users); }, TryToSaveUserGroupCrossReferencesToDatabase, ResourceStrings.LogUserGroupXReferences);
        }

        /// <summary>
        /// Builds one reference per user and group. Example: UserId "12" with UserGroups "3,abc, 7"
        /// gives (12,3) and (12,7): "abc" is skipped, and int.TryParse accepts the leading space by
        /// default. Users with blank UserGroups or a non-numeric UserId add nothing. The work is
        /// synchronous, so a completed task is returned.
        /// </summary>
        Task<List<UserGroupCrossReference>> TryToGetUserGroupCrossReferences(List<JSAUser> users)
        {
            List<UserGroupCrossReference> references = new List<UserGroupCrossReference>();

            foreach (JSAUser user in users ?? new List<JSAUser>())
            {
                int userId;
                if (!string.IsNullOrWhiteSpace(user.UserGroups) && int.TryParse(user.UserId, out userId))
                {
                    foreach (string userGroupIdAsString in user.UserGroups.Split(','))
                    {
                        int userGroupId;
                        if(int.TryParse(userGroupIdAsString, out userGroupId))
                        {
                            references.Add(new UserGroupCrossReference { UserId = userId, GroupId = userGroupId });
                        }
                    }
                }
            }
            return Task.FromResult(references);
        }

        #region safe methods
        async Task<List<Hazard>> TryToGetHazardsFromService()
        {
            try { return await _Service.GetHazards(); }
            catch { return null; }
        }

        async Task<List<Control>> TryToGetControlsFromService()
        {
            try { return await _Service.GetControls(); }
            catch { return null; }
        }

        async Task<List<Models.PPE>> TryToGetPPEFromService()
        {
            try { return await _Service.GetPPE(); }
            catch { return null; }
        }

        async Task<List<Models.Training>> TryToGetTrainingsFromService()
        {
            try { return await _Service.GetTrainings(); }
            catch { return null; }
        }

        async Task<List<Models.Chemical>> TryToGetChemicalsFromService()
        {
            try { return await _Service.GetChemicals(0, string.Empty); }
            catch { return null; }
        }

        async Task<List<UserGroup>> TryToGetUserGroupsFromService()
        {
            try { return await _Service.GetUserGroups(); }
            catch { return null; }
        }

        async Task<List<JSAUser>> TryToGetUsersFromService()
        {
            try { return await _Service.GetUsers(0, new int[0]); }
            catch { return null; }
        }

        async Task<bool> TryToSaveHazardsToDatabase(List<Hazard> hazards)
        {
            // These save wrappers return false on any exception, so DownloadItems logs "could not
            // save" instead of failing the whole batch.
            try { return await _Database.Save(hazards); }
            catch { return false; }
        }

        async Task<bool> TryToSaveControlsToDatabase(List<Control> controls)
        {
            try { return await _Database.Save(controls); }
            catch { return false; }
        }

        async Task<bool> TryToSavePPEToDatabase(List<Models.PPE> ppe)
        {
            try { return await _Database.Save(ppe); }
            catch { return false; }
        }

        async Task<bool> TryToSaveTrainingsToDatabase(List<Models.Training> training)
        {
            try { return await _Database.Save(training); }
            catch { return false; }
        }

        async Task<bool> TryToSaveChemicalsToDatabase(List<Models.Chemical> chemicals)
        {
            try { return await _Database.Save(chemicals); }
            catch { return false; }
        }

        async Task<bool> TryToSaveUserGroupsToDatabase(List<UserGroup> userGroups)
        {
            try { return await _Database.Save(userGroups); }
            catch { return false; }
        }
      
        async Task<bool> TryToSaveUsersToDatabase(List<JSAUser> users)
        {
            try { return await _Database.Save(users); }
            catch { return false; }
        }

        async Task<bool> TryToSaveUserGroupCrossReferencesToDatabase(List<UserGroupCrossReference> crossReferences)
        {
            try { return await _Database.Save(crossReferences); }
            catch { return false; }
        }
        async Task<bool> TryToDeleteAllJSAsFromDatabase()
        {
            // Returns false on an exception, so DeleteTopics skips its success alert.
            try { return await _Database.DeleteAllJSAs(); }
            catch (Exception) { return false; }
        }

        async Task<List<Topic>> TryToGetAllModifiedJSAsFromDatabase()
        {
            // Returns null on an exception, so LoadJSAs leaves the dropdown empty.
            try { return await _Database.GetTopicsForSync(); }
            catch { return null;}
        }
        #endregion
    }
}
