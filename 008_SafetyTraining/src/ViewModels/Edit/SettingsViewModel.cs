/*
 * Edits one training event's details and its employee-group assignments. When the page appears, it
 * loads the groups from the data provider, sets the SSP section flags, and then copies the event's
 * fields into the bindable New* properties. Update copies those properties back into the same
 * TrainingEvent object, marks it modified and saves it with the checked group IDs. Delete asks the
 * user to confirm before removing the event. Data-provider failures become null, false or nothing,
 * never exceptions that reach the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SafetyTraining.Models;
using SafetyTraining.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Splat;

namespace SafetyTraining.ViewModels.Edit
{
    public class SettingsViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// The event being edited. Update writes the edited values straight into this instance, so
        /// any holder of the same object sees them even when the save fails.
        /// </summary>
        private readonly TrainingEvent _Meeting;
        private readonly IDialogService _DialogService;
        /// <summary>
        /// Resolved from the Splat locator in the constructor, not taken from the variables
        /// argument. It is used for the language and color choices of the group checkboxes.
        /// </summary>
        private readonly IVariables _Variables;

        private string _NewTitle;
        public string NewTitle
        {
            get => _NewTitle;
            set => SetProperty(ref _NewTitle, value);
        }

        private string _NewDescription;
        public string NewDescription
        {
            get => _NewDescription;
            set => SetProperty(ref _NewDescription, value);
        }

        /// <summary>
        /// The event stores this date as text in MM-dd-yyyy form. It is converted from that text on
        /// load and back to it on save.
        /// </summary>
        private DateTime _NewDate;
        public DateTime NewDate
        {
            get => _NewDate;
            set => SetProperty(ref _NewDate, value);
        }

        private string _NewLocation;
        public string NewLocation
        {
            get => _NewLocation;
            set => SetProperty(ref _NewLocation, value);
        }

        private string _NewProject;
        public string NewProject
        {
            get => _NewProject;
            set => SetProperty(ref _NewProject, value);
        }

        private string _NewDivision;
        public string NewDivision
        {
            get => _NewDivision;
            set => SetProperty(ref _NewDivision, value);
        }

        private string _NewCommunity;
        public string NewCommunity
        {
            get => _NewCommunity;
            set => SetProperty(ref _NewCommunity, value);
        }

        private string _NewNotes;
        public string NewNotes
        {
            get => _NewNotes;
            set => SetProperty(ref _NewNotes, value);
        }

        /// <summary>
        /// Holds one checkbox per user group. Value holds the group ID as text, and the values of
        /// the checked items are what Update sends.
        /// </summary>
        public ObservableCollection<CheckboxListItem> EmployeeGroups { get; } = [];

        #region SSP

        private string _SSPlanName;
        public string SSPlanName
        {
            get => _SSPlanName;
            set => SetProperty(ref _SSPlanName, value);
        }

        private bool _IsSSPVisible;
        public bool IsSSPVisible
        {
            get => _IsSSPVisible;
            set => SetProperty(ref _IsSSPVisible, value);
        }

        private bool _IsSSPEditable;
        public bool IsSSPEditable
        {
            get => _IsSSPEditable;
            set => SetProperty(ref _IsSSPEditable, value);
        }

        private bool _IsSSPDisabled;
        public bool IsSSPDisabled
        {
            get => _IsSSPDisabled;
            set => SetProperty(ref _IsSSPDisabled, value);
        }

        #endregion

        #endregion

        #region Commands

        public IAsyncCommand UpdateCommand { get; }

        public IAsyncCommand DeleteCommand { get; }

        #endregion

        #region Constructors

        public SettingsViewModel(
            TrainingEvent meeting,
            IRoutingService routing,
            IVariables variables,
            IDialogService dialogService)
            : base(routing, variables)
        {
            _Meeting = meeting;
            _DialogService = dialogService;

            // Delete is enabled only while an event is present and IsOnline is true. Update has no
            // can-execute check.
            DeleteCommand = new AsyncCommand(Delete, CanDelete);
            UpdateCommand = new AsyncCommand(Update);

            _Variables = Locator.Current.GetService<IVariables>();
        }

        #endregion

        #region Overriden Methods

        protected override async Task OnPageAppearing()
        {
            // The busy indicator stays on until the method returns, covering the group load, the
            // SSP flags and the field copy.
            using var busy = ShowBusyWhileExecuting();

            // Groups are awaited first, so the SSP flags and field values are set only after that
            // load finishes.
            await LoadEmployeeGroups();

            this.IsSSPlanRecord();
            LoadPropertiesFromMeeting();
        }

        #endregion

        #region Private Helpers

        private void LoadPropertiesFromMeeting()
        {
            NewTitle = _Meeting.Title;
            NewDescription = _Meeting.Description;
            // If the stored text is missing or not exactly in MM-dd-yyyy order, TryParseExact
            // fails. The out value then stays DateTime.MinValue, and that is what NewDate shows.
            DateTime.TryParseExact(_Meeting.MeetingDate, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date);
            NewDate = date;
            NewLocation = _Meeting.Location;
            NewProject = _Meeting.Project;
            NewDivision = _Meeting.Division;
            NewCommunity = _Meeting.Community;
            NewNotes = _Meeting.Notes;

            SSPlanName = _Meeting.SSPlanName;
        }

        private async Task LoadEmployeeGroups()
        {
            // The list is cleared first so that a repeat appearance does not duplicate items.
            // After a failed or empty load, the list stays empty.
            EmployeeGroups.Clear();

            var groups = await TryToGetUserGroupsFromDataProvider();
            if (groups == null || groups.Count == 0)
            {
                return;
            }
            // A group is pre-checked only when Selected is exactly "1". The two names compared
            // here get localized labels only when IsSpanish is true, and every other group keeps
            // its own name.
            groups.ForEach(x => EmployeeGroups.Add(new CheckboxListItem
            {
                IsChecked = x.Selected == "1",
                Label = x.Name == "All Users" && _Variables.IsSpanish() ? LocalizationResources.AppResources.ChkAllUsers :
                        x.Name == "All Field" && _Variables.IsSpanish() ? LocalizationResources.AppResources.ChkAllField : x.Name,

                Value = x.GroupId.ToString(),
                Color = _Variables != null && _Variables.IsValvoToEHS ? Sri.Xamarin.Models.Enums.CheckboxColor.Green : Sri.Xamarin.Models.Enums.CheckboxColor.Primary

            }));
        }

        /// <summary>
        /// Checked by DeleteCommand before Delete runs, as its can-execute condition.
        /// </summary>
        private bool CanDelete() => _Meeting != null && IsOnline;

        /// <summary>
        /// Only a Yes answer leads to the delete. Any exception from the provider is discarded, so
        /// no message follows either way and this method does not navigate.
        /// </summary>
        private async Task Delete()
        {
            using var busy = ShowBusyWhileExecuting();

            var response = await _DialogService.DisplayYesNoAlert(
                LocalizationResources.AppResources.TitleDeleteMeeting,
                LocalizationResources.AppResources.DeleteMeetingConfirmMsg,
                LocalizationResources.AppResources.BtnDelete,
                LocalizationResources.AppResources.BtnCancel);

            if (!response)
            {
                return;
            }

            await TryToDeleteFromDataProvider();
        }

        private async Task Update()
        {
            using var busy = ShowBusyWhileExecuting();

            // Edits are copied into the shared event before saving. The event object therefore
            // holds them even if the save fails.
            LoadMeetingFromProperties();

            // Example: if the checked items have values "3" and "7", the list is ["3","7"].
            // Unchecked groups are left out.
            var employedGroupIds = EmployeeGroups
                .Where(x => x.IsChecked == true)
                .Select(x => x.Value)
                .ToList();

            // The event is flagged as modified before it is handed to the save.
            _Meeting.Modified = 1;

            // False covers both a refusal from the provider and any thrown exception. Both cases
            // show the same error alert.
            var saved = await TryToSaveEventInDataProvider(employedGroupIds);

            if (!saved)
            {
                await _DialogService.DisplayAlert(
                    LocalizationResources.AppResources.TitleErrorMeetingSaving,
                    LocalizationResources.AppResources.ErrorMeetingSavingMsg,
                    LocalizationResources.AppResources.BtnOK);

                return;
            }

            await _DialogService.DisplayAlert(
                LocalizationResources.AppResources.TitleMeetingSaved,
                LocalizationResources.AppResources.MeetingSavedMsg,
                LocalizationResources.AppResources.BtnOK);
        }

        private void LoadMeetingFromProperties()
        {
            _Meeting.Title = NewTitle;
            _Meeting.Description = NewDescription;
            // Uses the same MM-dd-yyyy pattern that LoadPropertiesFromMeeting parses, so a saved
            // value reads back to the same date.
            _Meeting.MeetingDate = NewDate.ToString("MM-dd-yyyy");
            _Meeting.Location = NewLocation;
            _Meeting.Project = NewProject;
            _Meeting.Division = NewDivision;
            _Meeting.Community = NewCommunity;
            _Meeting.Notes = NewNotes;
        }

        private async Task<List<UserGroup>> TryToGetUserGroupsFromDataProvider()
        {
            try
            {
                // Any exception becomes null, which LoadEmployeeGroups treats the same as an empty
                // result.
                return await DataProvider.GetUserGroups(_Meeting.TrainingEventId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> TryToSaveEventInDataProvider(List<string> selectedEmployeeGroupIds)
        {
            try
            {
                // Returns the provider's own result; a thrown exception is turned into false.
                return await DataProvider.SaveEvent(_Meeting, selectedEmployeeGroupIds);
            }
            catch
            {
                return false;
            }
        }

        private async Task TryToDeleteFromDataProvider()
        {
            try
            {
                // Exceptions are discarded, so the caller cannot tell a success from a failure.
                await DataProvider.DeleteEvent(_Meeting.TrainingEventId);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Safety-plan meetings are read-only for SSP when IsValvoToEHS is set. When it is not set,
        /// the section is hidden and IsSSPDisabled keeps whatever value it had.
        /// </summary>
        public void IsSSPlanRecord()
        {
            // Example with the flag set: a safety-plan event gets IsSSPEditable false and
            // IsSSPDisabled true, and any other event gets the reverse.
            if (this.Variables.IsValvoToEHS)
            {
                this.IsSSPVisible = true;
                if (_Meeting.IsSafetyPlan)
                {
                    this.IsSSPEditable = false;
                    this.IsSSPDisabled = true;
                }
                else
                {
                    this.IsSSPEditable = true;
                    this.IsSSPDisabled = false;
                }
            }
            else
            {
                this.IsSSPEditable = true;
                this.IsSSPVisible = false;
            }
        }

        #endregion
    }
}
