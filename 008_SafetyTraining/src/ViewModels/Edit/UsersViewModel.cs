/*
 * Each time the page appears, the meeting's attendance is reloaded from DataProvider into
 * _AllUsers with one CheckboxListItem per user, under the busy flag. ShowFilteredUsers rebuilds
 * DisplayedUsers and SelectedUsers from those items after each load or filter, and the select-all
 * command and its label follow what is shown. An item counts as checked when its IsChecked is set
 * or SelectedUsers holds it. SaveAttendance folds both into IsChecked and EventUser.Selected for
 * every loaded user before one Update call. A failed load shows an empty list, and a failed save
 * shows the server error without raising UsersSaved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SafetyTraining.LocalizationResources;
using SafetyTraining.Models;
using SafetyTraining.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyTraining.ViewModels.Edit
{
    /// <summary>
    /// The attendees tab: lists the meeting's employees (GetAttendance) as checkboxes, filters
    /// them by name, checks or unchecks all shown, and saves who attended. UsersSaved is raised
    /// after a save so the signatures tab can reload.
    /// </summary>
    public class UsersViewModel : BaseViewModel
    {
        private readonly TrainingEvent _Meeting;
        private readonly IDialogService _DialogService;
        private readonly List<EventUser> _AllUsers = new List<EventUser>();
        /// <summary>
        /// _AllUsers keeps the load order for display, and _Items maps each user to its checkbox so
        /// a save can write the state back onto the user.
        /// </summary>
        private readonly Dictionary<EventUser, CheckboxListItem> _Items = new Dictionary<EventUser, CheckboxListItem>();
        private string _UserSearchTerms;
        private string _SelectAllUsersCommandLabel;
        private string _DisplayedCountLabel;

        public event EventHandler UsersSaved;

        public ObservableCollection<CheckboxListItem> DisplayedUsers { get; } = new ObservableCollection<CheckboxListItem>();

        /// <summary>
        /// Any item in this collection counts as checked (see IsChecked), even when its own
        /// IsChecked is false.
        /// </summary>
        public ObservableCollection<object> SelectedUsers { get; } = new ObservableCollection<object>();

        public string UserSearchTerms
        {
            get => _UserSearchTerms;
            set => SetProperty(ref _UserSearchTerms, value);
        }

        public string SelectAllUsersCommandLabel
        {
            get => _SelectAllUsersCommandLabel;
            set => SetProperty(ref _SelectAllUsersCommandLabel, value);
        }

        public string DisplayedCountLabel
        {
            get => _DisplayedCountLabel;
            set => SetProperty(ref _DisplayedCountLabel, value);
        }

        public Command SelectAllUsersCommand { get; }

        public IAsyncCommand FilterUsersCommand { get; }

        public IAsyncCommand SaveAttendanceCommand { get; }

        public UsersViewModel(TrainingEvent meeting, IRoutingService routing, IVariables variables, IDialogService dialogService)
            : base(routing, variables)
        {
            _Meeting = meeting;
            _DialogService = dialogService;

            SelectAllUsersCommand = new Command(SelectAllUsers);
            FilterUsersCommand = new AsyncCommand(FilterUsers);
            // With multiple executions off, the save command cannot run again while a save is
            // still running.
            SaveAttendanceCommand = new AsyncCommand(SaveAttendance, allowsMultipleExecutions: false);
            SelectAllUsersCommandLabel = AppResources.LblSelectAll;
        }

        protected override async Task OnPageAppearing()
        {
            using (ShowBusyWhileExecuting())
            {
                await LoadUsers();
            }
        }

        private async Task LoadUsers()
        {
            // Clearing first makes a reload replace the list rather than append to it. After a
            // failed fetch both stay empty and the count reads 0 / 0.
            _AllUsers.Clear();
            _Items.Clear();

            var users = await TryToGetAttendanceFromDataProvider();
            if (users != null)
            {
                foreach (var user in users)
                {
                    _AllUsers.Add(user);
                    // Only Selected == 1 starts checked, and 0 or any other number starts
                    // unchecked. The "Last, First" label is the text the filter searches.
                    _Items[user] = new CheckboxListItem
                    {
                        Value = user.TrainingUserId.ToString(),
                        Label = user.LastName + ", " + user.FirstName,
                        IsChecked = user.Selected == 1
                    };
                }
            }

            ShowFilteredUsers();
        }

        private Task FilterUsers()
        {
            ShowFilteredUsers();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the users whose name holds the search terms (all users when there are none).
        /// Checked state lives on the items, so users hidden by a filter keep theirs.
        /// </summary>
        private void ShowFilteredUsers()
        {
            // Null terms count as empty. For example, " smi " trims to "smi" and matches "Smith,
            // Ann" ignoring case, but "Ann Smith" would not match, because the terms must appear
            // as one substring of the label.
            var terms = UserSearchTerms?.Trim() ?? string.Empty;

            DisplayedUsers.Clear();
            // Rebuilt to hold only the shown items whose IsChecked is set.
            SelectedUsers.Clear();
            foreach (var user in _AllUsers)
            {
                var item = _Items[user];
                if (terms.Length == 0 || item.Label.IndexOf(terms, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    DisplayedUsers.Add(item);
                    if (item.IsChecked)
                        SelectedUsers.Add(item);
                }
            }

            // For example, 3 matches out of 10 loaded users gives LblShowing followed by "3 / 10".
            DisplayedCountLabel = AppResources.LblShowing + " " + DisplayedUsers.Count + " / " + _AllUsers.Count;
            UpdateSelectAllLabel();
        }

        /// <summary>
        /// Checks every shown user, or unchecks them all when all are checked already.
        /// </summary>
        private void SelectAllUsers()
        {
            // check is true when any shown item is unchecked. With 2 of 3 checked, all 3 become
            // checked; with 3 of 3, all 3 become unchecked. With nothing shown, check is false and
            // nothing changes.
            var check = DisplayedUsers.Any(x => !IsChecked(x));

            // Only shown items are set, so users hidden by the filter keep their state.
            SelectedUsers.Clear();
            foreach (var item in DisplayedUsers)
            {
                item.IsChecked = check;
                if (check)
                    SelectedUsers.Add(item);
            }

            UpdateSelectAllLabel();
        }

        private void UpdateSelectAllLabel()
        {
            // The Count guard is needed because All is true on an empty list, which would
            // otherwise label an empty result Unselect all.
            SelectAllUsersCommandLabel = DisplayedUsers.Count > 0 && DisplayedUsers.All(IsChecked)
                ? AppResources.LblUnselectAll
                : AppResources.LblSelectAll;
        }

        private bool IsChecked(CheckboxListItem item) => item.IsChecked || SelectedUsers.Contains(item);

        private async Task SaveAttendance()
        {
            using (ShowBusyWhileExecuting())
            {
                foreach (var user in _AllUsers)
                {
                    var item = _Items[user];
                    // Users hidden by the filter are not in SelectedUsers, so for them only their
                    // own IsChecked counts.
                    item.IsChecked = IsChecked(item);
                    user.Selected = item.IsChecked ? 1 : 0;
                }

                // Every loaded user is sent, whether shown or not.
                if (!await TryToUpdateAttendanceInDataProvider())
                {
                    await _DialogService.DisplayAlert(string.Empty, AppResources.ServerErrorMsg, AppResources.BtnOK);
                    return;
                }

                await _DialogService.DisplayAlert(AppResources.TitleAttendanceSaved, string.Empty, AppResources.BtnOK);
                UsersSaved?.Invoke(this, EventArgs.Empty);
            }
        }

        private async Task<List<EventUser>> TryToGetAttendanceFromDataProvider()
        {
            try
            {
                // Any exception gives null, including a call made before a provider has been
                // pushed, and LoadUsers then shows an empty list.
                return await DataProvider.GetAttendance(_Meeting.TrainingEventId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> TryToUpdateAttendanceInDataProvider()
        {
            try
            {
                // Any exception counts as a failed save, the same as a false result.
                return await DataProvider.Update(_Meeting.TrainingEventId, _AllUsers);
            }
            catch
            {
                return false;
            }
        }
    }
}
