/*
 * Lists training users from the REST service and lets one be added, edited or deleted, with the
 * edit form shown inline on the same page. Setting SelectedUser is what starts editing: the
 * OnPropertyChanged override reacts by calling SetState(true), which loads the group checkboxes
 * and copies the user's names into editable fields. SetState(false) nulls SelectedUser and leaves
 * edit mode, so every page appearance, cancel, successful save and successful delete passes
 * through it. Save and Delete both reload the user list before leaving edit mode. The TryTo*
 * wrappers turn any service exception into null or false, so callers only see "no data" or
 * "failed".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using SafetyTraining.Models;
using SafetyTraining.Services;
using SafetyTraining.ViewModels;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SafetyTraining.ViewModels
{
    public class ManageUsersViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;

        private bool _IsEditing;
        private bool _IsGroupListShown;
        private string _SearchTerm;
        /// <summary>
        /// Setting this to a non-null user, from the list or from AddUser, opens the editor through
        /// OnPropertyChanged; SetState(false) resets it to null.
        /// </summary>
        private TrainingUser _SelectedUser;
        /// <summary>
        /// Editable copies of the selected user's names; they are written back to SelectedUser only
        /// in Save, so cancelling leaves the user object unchanged.
        /// </summary>
        private string _SelectedUserFirstName;
        private string _SelectedUserLastName;

        public bool IsEditing
        {
            get => _IsEditing;
            set => SetProperty(ref _IsEditing, value);
        }

        public bool IsGroupListShown
        {
            get => _IsGroupListShown;
            set => SetProperty(ref _IsGroupListShown, value);
        }

        public string SearchTerm
        {
            get => _SearchTerm;
            set => SetProperty(ref _SearchTerm, value);
        }

        public ObservableCollection<TrainingUser> Users { get; }

        public TrainingUser SelectedUser
        {
            get => _SelectedUser;
            set => SetProperty(ref _SelectedUser, value);
        }

        public IAsyncCommand SearchCommand { get; }

        public IAsyncCommand AddUserCommand { get; }

        public string SelectedUserFirstName
        {
            get => _SelectedUserFirstName;
            set => SetProperty(ref _SelectedUserFirstName, value);
        }

        public string SelectedUserLastName
        {
            get => _SelectedUserLastName;
            set => SetProperty(ref _SelectedUserLastName, value);
        }

        public ObservableCollection<CheckboxListItem> UserGroups { get; }

        public IAsyncCommand SaveCommand { get; }

        public ICommand CancelEditCommand { get; }

        public IAsyncCommand DeleteCommand { get; }

        private readonly IVariables _Variables;

        public ManageUsersViewModel(
            IRoutingService routing,
            IVariables variables,
            IRestService restService,
            IDialogService dialogService)
            : base(routing, variables)
        {
            // A null dependency falls back to the Splat locator, which is what lets the
            // parameterless constructor pass nulls for everything.
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();

            Users = new ObservableCollection<TrainingUser>();
            UserGroups = new ObservableCollection<CheckboxListItem>();

            SearchCommand = new AsyncCommand(Search);
            AddUserCommand = new AsyncCommand(AddUser);
            CancelEditCommand = new Command(CancelEdit);
            SaveCommand = new AsyncCommand(Save);
            DeleteCommand = new AsyncCommand(Delete);

            // Taken from the locator even when a variables argument is given; LoadUserGroups
            // null-checks it before use.
            _Variables = Locator.Current.GetService<IVariables>();
        }

        public ManageUsersViewModel()
            : this(null, null, null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            using (ShowBusyWhileExecuting())
            {
                // Drops any leftover selection and leaves edit mode before the list is refreshed.
                await SetState(false);
                await LoadUsers();
            }
        }

        protected override async void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            // The null check matters because SetState(false) assigns null to SelectedUser, which
            // raises this same handler; only a real selection enters edit mode.
            if (propertyName == nameof(SelectedUser) && SelectedUser != null)
            {
                await SetState(true);
            }

            // Emptying the search box, or leaving only whitespace in it, reloads the list without
            // the user pressing search.
            if (propertyName == nameof(SearchTerm) && string.IsNullOrWhiteSpace(SearchTerm))
            {
                SearchCommand.Execute(null);
            }
        }

        private async Task Search()
        {
            using (ShowBusyWhileExecuting())
            {
                await LoadUsers();
            }
        }

        private async Task LoadUsers()
        {
            // Fetched before clearing, so the old rows stay visible while the request runs; a
            // failed or empty fetch still ends with an empty list.
            var userList = await TryToGetUsersFromRestService();

            if (Users.Count > 0)
            {
                Users.Clear();
            }

            if (userList == null || userList.Count == 0)
            {
                return;
            }

            userList.ForEach(x => Users.Add(x));
        }

        private async Task LoadUserGroups()
        {
            // Cleared before the fetch, so a failed fetch leaves no checkboxes rather than stale
            // ones.
            if (UserGroups.Count > 0)
            {
                UserGroups.Clear();
            }

            var userGroupList = await TryToGetUserGroupsFromDataProvider();
            if (userGroupList == null || userGroupList.Count == 0)
            {
                return;
            }

            // Each group becomes a checkbox whose Value is the group id as a string, the same form
            // stored in the user's comma-separated UserGroups.
            userGroupList.ForEach(x => UserGroups.Add(new CheckboxListItem
            {
                Color = _Variables != null && _Variables.IsValvoToEHS ? CheckboxColor.ValvoToEHS : CheckboxColor.Default,
                Label = x.Name == "All Users" && this.Variables.IsSpanish() ? LocalizationResources.AppResources.ChkAllUsers : (x.Name == "All Field" && this.Variables.IsSpanish() ? LocalizationResources.AppResources.ChkAllField : x.Name),
                Value = x.GroupId.ToString()
            }));

            // A new user, marked by id "0", gets the first group pre-checked so IsValid's group
            // requirement is met by default; the list cannot be empty here because empty results
            // returned above.
            if (SelectedUser == null || SelectedUser.TrainingUserId == "0")
            {
                UserGroups.First().IsChecked = true;
            }
            else
            {
                UserGroups.ForEach(x =>
                {
                    // Ids are matched as exact strings against the comma-separated list; for
                    // example UserGroups "3,7" checks the items with Value "3" and "7" and
                    // unchecks one with Value "12".
                    x.IsChecked = SelectedUser
                      .UserGroups
                      .Split(',')
                      .Contains(x.Value);
                });
            }
        }

        private async void CancelEdit()
        {
            await SetState(false);
        }

        private Task AddUser()
        {
            using (ShowBusyWhileExecuting())
            {
                // The "0" id marks an unsaved user; assigning it raises OnPropertyChanged, which
                // opens the editor with empty names and the first group checked.
                SelectedUser = new TrainingUser { TrainingUserId = "0" };
                // The work is synchronous, so a completed task is returned from inside the using
                // block.
                return Task.CompletedTask;
            }
        }

        private async Task Save()
        {
            // IsValid shows its own alert listing what is missing, so nothing more is shown here.
            if (!await IsValid() || SelectedUser == null)
            {
                return;
            }

            using (ShowBusyWhileExecuting())
            {
                // The edits are written onto the selected object only at this point; if saving
                // fails the object keeps them and the editor stays open.
                SelectedUser.FirstName = SelectedUserFirstName;
                SelectedUser.LastName = SelectedUserLastName;

                SelectedUser.UserGroups = CreateSelectedUserGroupsList();

                // Exceptions from the service arrive here as false through the wrapper, so every
                // failure shows the same alert.
                if (!await TryToSaveUserInRestService())
                {
                    await _DialogService.DisplayAlert(
                        LocalizationResources.AppResources.TitleErrorSaving,
                        string.Empty,
                        LocalizationResources.AppResources.BtnOK);
                    return;
                }

                await _DialogService.DisplayAlert(
                    LocalizationResources.AppResources.TitleUserSaved,
                    string.Empty,
                    LocalizationResources.AppResources.BtnOK);

                // The list is reloaded from the service so it reflects the saved values, then
                // SetState(false) clears the selection and closes the editor.
                await LoadUsers();
                await SetState(false);
            }
        }

        private async Task Delete()
        {
            if (SelectedUser == null)
            {
                return;
            }

            using (ShowBusyWhileExecuting())
            {
                // Declining the confirmation returns early; the using block still ends the busy
                // state.
                if (!await _DialogService.DisplayYesNoAlert(
                    LocalizationResources.AppResources.TitleDeleteEmployee,
                    LocalizationResources.AppResources.DeleteEmployeeConfirmMsg,
                    LocalizationResources.AppResources.BtnDelete,
                    LocalizationResources.AppResources.BtnCancel))
                {
                    return;
                }

                if (!await TryToDeleteUserFromRestService())
                {
                    await _DialogService.DisplayAlert(
                        LocalizationResources.AppResources.TitleErrorDeleting,
                        string.Empty,
                        LocalizationResources.AppResources.BtnOK);
                    return;
                }

                await _DialogService.DisplayAlert(
                    LocalizationResources.AppResources.DeleteEmployeeSuccessMsg,
                    string.Empty,
                    LocalizationResources.AppResources.BtnOK);

                await LoadUsers();
                await SetState(false);
            }
        }

        private string CreateSelectedUserGroupsList()
        {
            // For example, checked items with Values "3" and "7" produce "3,7", the format
            // LoadUserGroups later splits.
            var stringArray = UserGroups
                .Where(x => x.IsChecked)
                .Select(x => x.Value)
                .ToArray();

            return string.Join(",", stringArray);
        }

        private async Task<bool> IsValid()
        {
            // Messages are collected one per line so all missing fields are reported together in a
            // single alert.
            var stringBuilder = new System.Text.StringBuilder();

            if (string.IsNullOrWhiteSpace(SelectedUserFirstName))
            {
                stringBuilder.AppendLine(LocalizationResources.AppResources.RequiredFirstNameMsg);
            }

            if (string.IsNullOrWhiteSpace(SelectedUserLastName))
            {
                stringBuilder.AppendLine(LocalizationResources.AppResources.RequiredLastNameMsg);
            }

            //Group will only be required when a new user is selected
            if (SelectedUser.TrainingUserId == "0")
            {
                // Existing users may be saved with no group checked; only an id of "0" triggers
                // this check.
                if (!UserGroups.Any(x => x.IsChecked))
                {
                    stringBuilder.AppendLine(LocalizationResources.AppResources.RequiredLeastGroupMsg);
                }
            }

            if (stringBuilder.Length > 0)
            {
                await _DialogService.DisplayAlert(
                    LocalizationResources.AppResources.TitleMissingInformation,
                    stringBuilder.ToString(),
                    LocalizationResources.AppResources.BtnOK);
                return false;
            }

            return true;
        }

        private async Task SetState(bool enableEditing)
        {
            // Groups load before the names are copied and the list is shown, so the checkboxes
            // already match SelectedUser when the editor appears.
            if (enableEditing && SelectedUser != null)
            {
                await LoadUserGroups();

                SelectedUserFirstName = SelectedUser.FirstName;
                SelectedUserLastName = SelectedUser.LastName;
                IsGroupListShown = true;
            }

            // Leaving edit mode always drops the selection, which the OnPropertyChanged override
            // ignores because the value is null.
            if (!enableEditing)
            {
                SelectedUser = null;
            }

            IsEditing = enableEditing;
        }

        private async Task<List<TrainingUser>> TryToGetUsersFromRestService()
        {
            try
            {
                // A null search term is sent as an empty string.
                return await _RestService.GetUsers(SearchTerm ?? string.Empty);
            }
            catch
            {
                // Any exception becomes null, which LoadUsers treats like an empty result.
                return null;
            }
        }

        private async Task<bool> TryToSaveUserInRestService()
        {
            try
            {
                return await _RestService.Save(SelectedUser);
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> TryToDeleteUserFromRestService()
        {
            try
            {
                return await _RestService.Delete(SelectedUser);
            }
            catch
            {
                return false;
            }
        }

        private async Task<List<UserGroup>> TryToGetUserGroupsFromDataProvider()
        {
            try
            {
                // Any exception becomes null, which leaves the checkbox list empty.
                return await DataProvider.GetUserGroups(0);
            }
            catch
            {
                return null;
            }
        }
    }
}
