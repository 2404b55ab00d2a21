/*
 * Lets the user pick JSAs from two lists, ordinary topics from the service and bank topics
 * filtered by a chosen bank group, and downloads the checked ones through a SynchronizingService.
 * When the page appears, topics and bank groups load concurrently, and bank JSAs load after both
 * finish; changing SelectedBankGroup reloads only the bank list. Both selection collections share
 * one change handler: for each newly added item it asks the local database whether that topic is
 * already stored, unchecks it if the user answers No, and then refreshes whether the download
 * command can run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyJSA.Models;
using SafetyJSA.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using ResourceStrings = SafetyJSA.LocalizationResources.AppResources;
namespace SafetyJSA.ViewModels {
    public class SelectOfflineJSAsViewModel : BaseViewModel {
        readonly IDataProvider _Service;
        readonly IDataProvider _Database;
        readonly SynchronizingService _SyncService;
        readonly IDialogService _DialogService;
        readonly IVariables _Variables;

        string _BusyMessage;
        DropDownListItem _SelectedBankGroup;

        public string BusyMessage { get { return _BusyMessage; } set { SetProperty(ref _BusyMessage, value); } }
        public ObservableCollection<CheckboxListItem> JSAs { get; }
        public ObservableCollection<object> SelectedJSAs { get; set; }
        public ObservableCollection<CheckboxListItem> BankJSAs { get; }
        public ObservableCollection<object> SelectedBankJSAs { get; set; }
        public ObservableCollection<DropDownListItem> BankGroups { get; }
        public DropDownListItem SelectedBankGroup { get { return _SelectedBankGroup; } set { SetProperty(ref _SelectedBankGroup, value); } }
        public IAsyncCommand DownloadSelectedCommand { get; }


        public SelectOfflineJSAsViewModel(IRoutingService routing, IVariables variables, IDataProvider service, IDataProvider database, IDialogService dialogService) : base(routing, variables) {
            // Taken from the Splat locator rather than from the variables argument passed to the
            // base constructor; only its IsValvoToEHS flag is read here, to colour list items.
            _Variables = Locator.Current.GetService<IVariables>();
            _Service = service;
            _Database = database;
            _DialogService = dialogService;
            _SyncService = new SynchronizingService(_Database, _Service);
            // Each progress event overwrites BusyMessage, so the text shows the latest step the
            // sync service reported.
            _SyncService.Progress += (s, e) => BusyMessage = e.Message;

            JSAs = new ObservableCollection<CheckboxListItem>();
            SelectedJSAs = new ObservableCollection<object>();
            SelectedJSAs.CollectionChanged += SelectedJSAs_CollectionChanged;

            BankJSAs = new ObservableCollection<CheckboxListItem>();
            SelectedBankJSAs = new ObservableCollection<object>();
            // Both selections use the same handler, so a change in either list re-evaluates
            // CanDownloadSelected.
            SelectedBankJSAs.CollectionChanged += SelectedJSAs_CollectionChanged;

            BankGroups = new ObservableCollection<DropDownListItem>();
            DownloadSelectedCommand = new AsyncCommand(DownloadSelected, CanDownloadSelected);

        }

        /// <summary>
        /// Only Add actions are checked, and the items are awaited one at a time so at most one
        /// prompt is open. Removals skip straight to the command refresh.
        /// </summary>
        async void SelectedJSAs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add) {
                foreach (CheckboxListItem item in e.NewItems) {
                    if (await IsAlreadyDownloaded(item)) {
                        if (!await _DialogService.DisplayYesNoAlert(ResourceStrings.TitleAlreadyDownloaded, ResourceStrings.MsgThe + " '" + item.Label + "' " + ResourceStrings.MsgAlreadyDownloaded, "Yes", "No")) {
                            item.IsChecked = false;
                        }
                    }
                }
            }

            // Dispatched to the main thread because the command's state drives bound UI and this
            // runs after awaits.
            Device.BeginInvokeOnMainThread(() => {
                DownloadSelectedCommand.RaiseCanExecuteChanged();
            });
        }

        protected override async void OnPropertyChanged([CallerMemberName]string propertyName = "") {
            base.OnPropertyChanged(propertyName);

            //The bank group changed, so we need to load the bank JSAs for the selected bank group
            if (propertyName == nameof(SelectedBankGroup)) {
                // The empty catch keeps a failed bank load from escaping this async void override;
                // the list is simply left cleared.
                try { await LoadBankJSAs(); }
                catch { }
            }
        }

        protected override async Task OnPageAppearing() {
            IsBusy = true;

            // Bank JSAs load only after both tasks finish. With no group chosen yet they are
            // requested under group "0".
            await Task.WhenAll(LoadJSAs(), LoadBankGroups());
            await LoadBankJSAs();

            IsBusy = false;
        }

        /// <summary>
        /// True when at least one item is selected in either list.
        /// </summary>
        bool CanDownloadSelected() {
            return SelectedJSAs.Count > 0 || SelectedBankJSAs.Count > 0;
        }

        async Task DownloadSelected() {
            bool confirm = await _DialogService.DisplayYesNoAlert(ResourceStrings.TitleConfirmDownloadJSAs, ResourceStrings.MsgConfirmDownloadJSAs, ResourceStrings.BtnDownload, ResourceStrings.BtnCancel);

            if (!confirm) return;

            IsBusy = true;

            try {
                // Ids come from the items' IsChecked flags, not from the selection collections.
                // The query is lazy and runs in the foreach; int.Parse throws on a non-numeric
                // Value, and the finally still clears IsBusy.
                IEnumerable<int> ids = JSAs.Where(x => x.IsChecked).Select(x => int.Parse(x.Value));

                //Adding any bank JSAs that may also be selected
                ids = ids.Union(BankJSAs.Where(x => x.IsChecked).Select(x => int.Parse(x.Value)));

                // The download replaces the stored copy, which stays when the service gives none.
                foreach (int id in ids) {
                    // Downloads run one after another. An exception stops the remaining ids and
                    // skips navigation and the toast.
                    await _SyncService.DownloadJSA(id);
                }

                await Routing.GoBack();
                await _DialogService.DisplayToast(ResourceStrings.MsgDownloadComplete, 3.5);
            }
            finally {
                IsBusy = false;
            }
        }

        /// <summary>
        /// An item counts as downloaded when the database returns a topic for its parsed id.
        /// </summary>
        async Task<bool> IsAlreadyDownloaded(CheckboxListItem item) {
            int id = int.Parse(item.Value);
            return (await _Database.GetTopic(id) != null);
        }

        async Task LoadJSAs() {
            JSAs.Clear();

            // A service failure arrives as null and leaves the list empty without an error.
            List<Topic> topics = await TryToGetJSAsFromService();
            if (topics == null || topics.Count == 0)
                return;

            topics.ForEach(x => {
                JSAs.Add(new CheckboxListItem { Label = x.Name, Value = x.TopicId.ToString(), Color = _Variables.IsValvoToEHS ? CheckboxColor.Teal : CheckboxColor.Red });
            });
        }

        async Task LoadBankGroups() {
            BankGroups.Clear();

            // Unlike topics, this call has no catch, so a service exception propagates through
            // Task.WhenAll in OnPageAppearing.
            List<BankGroup> bankGroups = await _Service.GetBankGroups();
            if (bankGroups == null || bankGroups.Count == 0)
                return;

            bankGroups.ForEach(x => {
                BankGroups.Add(new DropDownListItem { Value = x.GroupId.ToString(), Text = x.Name });
            });
        }

        async Task LoadBankJSAs() {
            BankJSAs.Clear();

            // Falls back to group "0" when no bank group is selected.
            List<Topic> bankJSAs = await _Service.GetBanks(string.Empty, SelectedBankGroup?.Value ?? "0");
            if (bankJSAs == null || bankJSAs.Count == 0)
                return;

            bankJSAs.ForEach(x => {
                BankJSAs.Add(new CheckboxListItem { Value = x.TopicId.ToString(), Label = x.Name, Color = _Variables.IsValvoToEHS ? CheckboxColor.Teal : CheckboxColor.Red });
            });
        }

        #region safe methods
        async Task<List<Topic>> TryToGetJSAsFromService() {
            // Any exception becomes null, so LoadJSAs treats a failed call like an empty result.
            try { return await _Service.GetTopics(string.Empty, 1); }
            catch { return null; }
        }

        #endregion
    }
}
