/*
 * Shows the list of training meetings, reloading it each time the page appears and whenever the
 * scheduled/in-progress filter flag changes. Picking a meeting routes to its edit page and then
 * clears the selection, and the new-meeting command routes to "createnew". Meetings come from one
 * of two data providers, chosen per load from the app settings in _Variables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Sri.Xamarin.Models.Enums;
using SafetyTraining.Models;
using SafetyTraining.Services;
using SafetyTraining.ViewModels;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using SafetyTraining;

namespace SafetyTraining.ViewModels
{
    public class MeetingsListViewModel : BaseViewModel
    {
        private readonly IVariables _Variables;

        private TrainingEvent _SelectedMeeting;
        private bool _OnlyShowScheduledAndInProgress;
        private bool _CanShowOnlyScheduledAndInProgress;
        private bool _CanStartNewMeetings;

        public ObservableCollection<TrainingEvent> Meetings { get; }

        public TrainingEvent SelectedMeeting
        {
            get => _SelectedMeeting;
            set => SetProperty(ref _SelectedMeeting, value);
        }

        public bool OnlyShowScheduledAndInProgress
        {
            get => _OnlyShowScheduledAndInProgress;
            set => SetProperty(ref _OnlyShowScheduledAndInProgress, value);
        }

        public bool CanShowOnlyScheduledAndInProgress
        {
            get => _CanShowOnlyScheduledAndInProgress;
            set => SetProperty(ref _CanShowOnlyScheduledAndInProgress, value);
        }

        public bool CanStartNewMeetings
        {
            get => _CanStartNewMeetings;
            set => SetProperty(ref _CanStartNewMeetings, value);
        }

        public IAsyncCommand NewMeetingCommand { get; }

        public CheckboxColor CheckboxColor { get; set; }

        public MeetingsListViewModel(IRoutingService routing, IVariables variables)
            : base(routing, variables)
        {
            Meetings = new ObservableCollection<TrainingEvent>();

            NewMeetingCommand = new AsyncCommand(NewMeeting);

            // Computed once at construction from the base Variables and the IsOnline value at that
            // moment; later updates to IsOnline in TryToGetMeetingsFromDataProvider do not
            // recompute it.
            CanShowOnlyScheduledAndInProgress = Variables.AccountID < 100000 && IsOnline; 

            // Only the exact value "N" disables starting meetings; any other value, null included,
            // enables it.
            if (Variables.CanStartNewTrainings == "N")
            {
                CanStartNewMeetings = false;
            }
            else
            {
                CanStartNewMeetings = true;
            }

            // A null variables argument falls back to the Splat locator.
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            CheckboxColor = _Variables != null && _Variables.IsValvoToEHS ? CheckboxColor.ValvoToEHS : CheckboxColor.Default;
        }

        public MeetingsListViewModel()
            : this(null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            using (ShowBusyWhileExecuting())
            {
                await LoadMeetings();
            }
        }

        protected override async void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            // Fires on every change, including the reset to null in EditSelectedMeeting, which
            // returns at its null check.
            if (propertyName == nameof(SelectedMeeting))
            {
                await EditSelectedMeeting();
            }

            if (propertyName == nameof(OnlyShowScheduledAndInProgress))
            {
                using (ShowBusyWhileExecuting())
                {
                    await LoadMeetings();
                }
            }
        }

        private async Task LoadMeetings()
        {
            // Cleared before the fetch, so a failed or empty fetch leaves the list empty.
            Meetings.Clear();

            var meetings = await TryToGetMeetingsFromDataProvider();
            if (meetings == null || meetings.Count == 0)
            {
                return;
            }

           // Safety-plan meetings get a fixed suffix in PlanNameValMsg when IsValvoToEHS is set;
           // every meeting is added either way.
           meetings.ForEach(x => { if (x.IsSafetyPlan && _Variables.IsValvoToEHS) { x.PlanNameValMsg = "  -  Site Plan Requirement"; } Meetings.Add(x); });
        }

        private async Task NewMeeting()
        {
            await Routing.NavigateTo("createnew");
        }

        private async Task EditSelectedMeeting()
        {
            if (SelectedMeeting == null)
            {
                return;
            }

            using (ShowBusyWhileExecuting())
            {
                await Routing.Edit(SelectedMeeting);
                // Resetting to null lets the same meeting be chosen again when the user returns to
                // the list.
                SelectedMeeting = null;
            }
        }

        private async Task<List<TrainingEvent>> TryToGetMeetingsFromDataProvider()
        {
            try
            {
                // With SelectedApp 2 or IsValvoToEHS set, the observable provider's current data
                // provider is used; otherwise the base DataProvider is.
                if (_Variables.SelectedApp == 2 || _Variables.IsValvoToEHS)
                {
                    var _Data = Locator.Current.GetService<IDataProviderObservable>();
                    // IsOnline is refreshed from OnlineStatus only on this branch, and only an
                    // exact "online" counts as online.
                    IsOnline = Variables.OnlineStatus == "online";
                    return await _Data.CurrentDataProvider.GetTrainingEvents(OnlyShowScheduledAndInProgress);
                }
                else
                {
                    return await DataProvider.GetTrainingEvents(OnlyShowScheduledAndInProgress);
                }
            }
            catch
            {
                // Any exception becomes null, which LoadMeetings treats like an empty result.
                return null;
            }
        }
    }
}
