/*
 * Backs the screen for choosing which users belong to a topic. It loads user groups once, then
 * loads users filtered by the checked groups and the search term, and shows them as checkbox rows.
 * The owner must set Topic before loading, because both the user query and the save use its
 * TopicId. _UserList holds the fetched records and Users holds the rows built from them. Saving
 * copies each row's check state back into its record, hands the whole list to the data provider,
 * and raises UsersSaved only when the save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;

using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyJSA.ViewModels
{
    public class EditUsersViewModel : BaseViewModel
    {
        #region Private Members

        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private readonly IVariables _Variables;
        /// <summary>
        /// Records from the last user fetch, or null when that fetch failed. CanSaveUsers and
        /// SaveUsers read it, and the parent screen reads it through UserList when it builds a PDF.
        /// </summary>
        private List<JSAUser> _UserList;
        /// <summary>
        /// Drives SelectAll: true means the next call checks every row, and false means it unchecks
        /// them.
        /// </summary>
        private bool _IsSelectAllShown;
        private string _SearchTerm;

        #endregion

        #region Read-Only Properties

        public List<JSAUser> UserList => _UserList;

        #endregion

        #region Properties

        public Topic Topic { get; set; }
        public ObservableCollection<CheckboxListItem> UserGroups { get; }
        public ObservableCollection<object> SelectedUserGroups { get; }
        public ObservableCollection<CheckboxListItem> Users { get; }
        public bool IsSelectAllShown
        {
            get { return _IsSelectAllShown; }
            set { SetProperty(ref _IsSelectAllShown, value); }
        }
        public string SearchTerm
        {
            get { return _SearchTerm; }
            set { SetProperty(ref _SearchTerm, value); }
        }

        #endregion

        #region Commands

        public ICommand SelectAllCommand { get; }
        public IAsyncCommand SaveUsersCommand { get; }
        public IAsyncCommand SearchCommand { get; }

        #endregion

        #region Events

        public event EventHandler<System.EventArgs> UsersSaved;

        #endregion

        #region Constructor

        public EditUsersViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService, IRestService restService)
            : base(routing, variables)
        {
            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();

            UserGroups = new ObservableCollection<CheckboxListItem>();

            // Any add or remove here triggers a user reload, but the filter itself comes from the
            // IsChecked flags on UserGroups.
            SelectedUserGroups = new ObservableCollection<object>();
            SelectedUserGroups.CollectionChanged += SelectedUserGroups_CollectionChanged;

            Users = new ObservableCollection<CheckboxListItem>();

            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();

            IsSelectAllShown = true;

            SelectAllCommand = new Command(SelectAll);
            SaveUsersCommand = new AsyncCommand(SaveUsers, CanSaveUsers);
            SearchCommand = new AsyncCommand(Search);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Groups load before users because LoadUsers builds its filter from the checked groups.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            await LoadUserGroups();
            await LoadUsers();

            IsBusy = false;
        }

        #endregion
        #region Extra Methods

        public EditUsersViewModel()
            : this(null, null, null, null)
        {

        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            // Clearing the search text reloads the unfiltered list at once. A non-empty term
            // reloads only when SearchCommand runs.
            if (propertyName == nameof(SearchTerm))
            {
                if (string.IsNullOrWhiteSpace(SearchTerm))
                {
                    SearchCommand.Execute(null);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This is a toggle, not a plain select. With IsSelectAllShown true, every row is checked
        /// and the flag flips to false, so the next call unchecks every row and flips it back.
        /// </summary>
        private void SelectAll()
        {
            foreach (var cb in Users)
            {
                cb.IsChecked = IsSelectAllShown;
            }

            IsSelectAllShown = !IsSelectAllShown;
        }

        private bool CanSaveUsers()
        {
            // Saving needs a topic and at least one loaded user, so an empty or failed fetch
            // disables the command.
            return ((Topic != null) && (_UserList != null) && (_UserList.Count > 0));
        }

        private async Task Search()
        {
            IsBusy = true;

            await LoadUsers();

            IsBusy = false;
        }

        private async Task SaveUsers()
        {
            IsBusy = true;

            foreach (var cb in Users)
            {
                // Each row was built from _UserList in LoadUsers, so its Value maps back to one
                // record by UserId. A checked row stores "1" and an unchecked one stores "0".
                _UserList.First(x => x.UserId.ToString() == cb.Value).Selected = cb.IsChecked ? "1" : "0";
            }

            if (!await TryToSaveToDataProvider())
            {
                await _DialogService.DisplayAlert(AppResources.TitleErrorSaving, string.Empty, AppResources.BtnOK);
                IsBusy = false;
                return;
            }

            await _DialogService.DisplayAlert(
                AppResources.TitleSaveUser,
                AppResources.MsgSaveUser,
                AppResources.BtnOK);

            IsBusy = false;

            OnUsersSaved();
        }

        private void OnUsersSaved()
        {
            UsersSaved?.Invoke(this, new EventArgs());
        }

        private async void SelectedUserGroups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsBusy = true;

            await LoadUsers();

            IsBusy = false;
        }

        private async Task LoadUserGroups()
        {
            // Groups are fetched only once per instance. A failed or empty fetch leaves the list
            // empty, so the next page appearance tries again.
            if (UserGroups.Count > 0)
            {
                return;
            }

            var queryResult = await TryToGetUserGroupsFromDataProvider();
            if ((queryResult == null) || queryResult.Count == 0)
            {
                return;
            }

            queryResult.ForEach(x =>
            {
                // A group named "All Users" gets the localized label, and every other group keeps
                // its own name. Value holds the group id as text, which LoadUsers parses back to
                // int.
                UserGroups.Add(new CheckboxListItem
                {
                    Label = x.Name == "All Users" ? AppResources.ChkAllUsers : x.Name,
                    Value = x.GroupId.ToString(),
                    Color = _Variables.IsValvoToEHS ? CheckboxColor.Black : CheckboxColor.Blue
                });
            });
        }

        private void CheckCanSaveUsers()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SaveUsersCommand.RaiseCanExecuteChanged();
            });
        }

        private async Task LoadUsers()
        {
            // The save command is re-evaluated before the fetch and again once the rows are built.
            // The call is dispatched to the main thread because this method can run after awaits.
            CheckCanSaveUsers();

            // Only checked groups go into the filter, so with none checked an empty array is sent.
            var selectedGroupIds = UserGroups
                .Where(x => x.IsChecked)
                .Select(x => int.Parse(x.Value)).ToArray();

            _UserList = await TryToGetUsersFromRestService(selectedGroupIds);
            // Cleared after the fetch, so two loads running at once each replace the list rather
            // than add to it.
            Users.Clear();
            // A failed fetch (null) and an empty result both leave Users empty and skip the second
            // can-save check.
            if ((_UserList == null) || (_UserList.Count == 0))
            {
                return;
            }

            _UserList.ForEach(x =>
            {
                // Rows read as "LastName, FirstName". Any Selected value other than "0", null
                // included, starts checked.
                Users.Add(new CheckboxListItem
                {
                    Label = $"{x.LastName}, {x.FirstName}",
                    Value = x.UserId,
                    Color = _Variables.IsValvoToEHS ? CheckboxColor.Black : CheckboxColor.Blue,
                    IsChecked = x.Selected != "0"
                });
            });

            CheckCanSaveUsers();
        }

        private async Task<List<JSAUser>> TryToGetUsersFromRestService(int[] selectedGroupIds)
        {
            try
            {
                // A null SearchTerm is sent as an empty string. Any exception yields null,
                // including one raised because Topic is not set yet, since that dereference sits
                // inside the try.
                return await _RestService.GetUsersBySearch(Topic.TopicId, selectedGroupIds, SearchTerm ?? string.Empty);
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<UserGroup>> TryToGetUserGroupsFromDataProvider()
        {
            try
            {
                return await DataProvider.GetUserGroups();
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> TryToSaveToDataProvider()
        {
            try
            {
                // The whole fetched list is saved, not only the rows that changed. A false return
                // or any exception counts as failure, which SaveUsers reports with an error alert.
                return await DataProvider.Save(_UserList, Topic.TopicId);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
