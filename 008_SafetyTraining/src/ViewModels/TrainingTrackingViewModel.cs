/*
 * Searches training events by free text, employee and employee group, and lists the matches. When
 * the page appears it fills the employee and group pickers concurrently, and each list starts with
 * an "all" entry whose value is "0". Search turns the selected entries into ids, asks the REST
 * service for events and fills SearchResults. From a result row the user can show that event's
 * employee list in a dialog or open its attachment URL. Each fetch is wrapped so that a failure
 * becomes null, and the affected list keeps only what was already added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Sri.Xamarin.Extensions;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;

using SafetyTraining.LocalizationResources;
using SafetyTraining.Models;
using SafetyTraining.Services;

namespace SafetyTraining.ViewModels
{
    public class TrainingTrackingViewModel : BaseViewModel
    {
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;

        private string _SearchTerms;
        private DropDownListItem _SelectedEmployee;
        private DropDownListItem _SelectedEmployeeGroup;
        private bool _trainingEventHasAttachment;
        private TrainingEvent _SelectedSearchResult;

        public string SearchTerms { get { return _SearchTerms; } set { SetProperty(ref _SearchTerms, value); } }
        public ObservableCollection<DropDownListItem> Employees { get; }
        public DropDownListItem SelectedEmployee { get { return _SelectedEmployee; } set { SetProperty(ref _SelectedEmployee, value); } }
        public ObservableCollection<DropDownListItem> EmployeeGroups { get; }
        public DropDownListItem SelectedEmployeeGroup { get { return _SelectedEmployeeGroup; } set { SetProperty(ref _SelectedEmployeeGroup, value); } }
        public IAsyncCommand SearchCommand { get; }
        public IAsyncCommand<TrainingEvent> ShowEmployeeListCommand { get; }
        public IAsyncCommand<TrainingEvent> OpenAttachmentUrlCommand { get; }
        public bool TrainingEventHasAttachment { get { return _trainingEventHasAttachment; } }

        public ObservableCollection<TrainingEvent> SearchResults { get; }
        public TrainingEvent SelectedSearchResult { get { return _SelectedSearchResult; } set { SetProperty(ref _SelectedSearchResult, value); } }

        public TrainingTrackingViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService, IRestService restService) : base(routing, variables)
        {
            // Null services fall back to Splat's Locator, which is how the parameterless
            // constructor obtains them.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();

            Employees = new ObservableCollection<DropDownListItem>();
            EmployeeGroups = new ObservableCollection<DropDownListItem>();

            SearchResults = new ObservableCollection<TrainingEvent>();

            SearchCommand = new AsyncCommand(Search);
            ShowEmployeeListCommand = new AsyncCommand<TrainingEvent>(ShowEmployeeList);
            OpenAttachmentUrlCommand = new AsyncCommand<TrainingEvent>(OpenAttachmentUrl);
        }

        /// <summary>
        /// Passes null for all four dependencies; only the dialog and REST services get a fallback
        /// in this class.
        /// </summary>
        public TrainingTrackingViewModel() : this(null, null, null, null)
        { }

        protected override async Task OnPageAppearing()
        {
            using (ShowBusyWhileExecuting())
            {
                // Both loads run concurrently under one busy indicator, and each fills only its
                // own collection.
                await Task.WhenAll(LoadEmployees(), LoadEmployeeGroups());
            }
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
        }

        private async Task ShowEmployeeList(TrainingEvent trainingEvent)
        {
            // Rows with no employee text do nothing; otherwise the raw Employees string is shown
            // as the alert message.
            if (trainingEvent == null || string.IsNullOrWhiteSpace(trainingEvent.Employees))
                return;

            await _DialogService.DisplayAlert(AppResources.TitleEmployees, trainingEvent.Employees, AppResources.BtnOK);
        }

        private async Task OpenAttachmentUrl(TrainingEvent trainingEvent)
        {
            // Only a non-blank ReportFileOrAttachment is passed to OpenUrl.
            if (trainingEvent == null || string.IsNullOrWhiteSpace(trainingEvent.ReportFileOrAttachment))
                return;

            await _DialogService.OpenUrl(trainingEvent.ReportFileOrAttachment);
        }

        private async Task LoadEmployees()
        {
            // The list is rebuilt on every appearance, so clearing it first keeps entries from
            // being duplicated.
            Employees.Clear();

            // The value "0" equals the id that Search sends when nothing parses, so picking this
            // entry and picking nothing produce the same request. The English text is used unless
            // Variables.IsSpanish() is true.
            Employees.Add(new DropDownListItem()
            {
                Text = Variables.IsSpanish() ? AppResources.DdlOptionAllEmployees : "All Employees", Value = "0"
            });

            var results = await TryToGetAllUsersFromRestService();

            if (results == null || results.Count == 0) // either a problem occurred retrieving the employees or none were returned
                return;

            results.ForEach(x =>
            {
                // Each user is shown as LastName, a comma and space, then FirstName, with the
                // TrainingUserId as its value.
                Employees.Add(new DropDownListItem() { Value = x.TrainingUserId, Text = x.LastName + ", " + x.FirstName });
            });
        }


        private async Task LoadEmployeeGroups()
        {
            EmployeeGroups.Clear();

            EmployeeGroups.Add(new DropDownListItem()
            {
                Text = Variables.IsSpanish() ? AppResources.DdlOptionAllGroups : "All Groups", Value = "0"
            });

            // GetUserGroups is called with 0, and any failure becomes null, which leaves only the
            // "All Groups" entry.
            var results = await TryToGetEmployeeGroupsFromDataProvider();

            if (results == null || results.Count == 0) // either a problem occurred retrieving the employee groups or none were returned
                return;

            results.ForEach(x =>
            {
                // Only the names "All Users" and "All Field" are replaced with localized text, and
                // only in Spanish; every other name is shown as returned. The numeric GroupId
                // becomes the string value that Search parses back.
                EmployeeGroups.Add(new DropDownListItem() { Value = x.GroupId.ToString(), Text = x.Name == "All Users" && Variables.IsSpanish() 
                    ? AppResources.ChkAllUsers : x.Name == "All Field" && Variables.IsSpanish() ? AppResources.ChkAllField : x.Name});
            });
        }

        private async Task Search()
        {
            using (ShowBusyWhileExecuting())
            {
                SearchResults.Clear();

                var employeeid = 0;
                // A null selection or a non-numeric Value makes TryParse fail and set the id to 0;
                // for example, no employee picked gives employeeid 0.
                int.TryParse(SelectedEmployee?.Value, out employeeid);

               var groupid = 0;
                int.TryParse(SelectedEmployeeGroup?.Value, out groupid);

                // SearchTerms is passed as is, even when it is null or blank.
                var results = await TryToGetTrainingEventsFromRestService(employeeid, groupid);

                // Results were cleared above, so a failed or empty search leaves an empty list.
                if (results == null || results.Count == 0) // either a problem occurred retrieving the training events or none were returned
                    return;

                results.ForEach(x =>
                {
                    if (!string.IsNullOrWhiteSpace(x.ReportFileOrAttachment))
                        _trainingEventHasAttachment = true;
                    else
                        _trainingEventHasAttachment = false;
                    SearchResults.Add(x);

                });
            }
        }

        /// <summary>
        /// Exceptions become null so that Search treats a failure the same as no matches.
        /// </summary>
        private async Task<List<TrainingEvent>> TryToGetTrainingEventsFromRestService(int employeeId, int groupId)
        {
            try
            {
                return await _RestService.GetTrainingEvents(SearchTerms, employeeId, groupId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<UserGroup>> TryToGetEmployeeGroupsFromDataProvider()
        {
            try
            {
                return await DataProvider.GetUserGroups(0);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Exceptions become null, so LoadEmployees keeps only its "All Employees" entry.
        /// </summary>
        private async Task<List<TrainingUser>> TryToGetAllUsersFromRestService()
        {
            try
            {
                return await _RestService.GetAllUsers();
            }
            catch
            {
                return null;
            }
        }
    }
}
