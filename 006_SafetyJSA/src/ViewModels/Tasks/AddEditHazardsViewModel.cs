/*
 * Backs the page that chooses which hazards apply to one task of a topic. Shell supplies TopicId
 * and TaskId. When the page appears, the task and the hazard list load at the same time, and each
 * hazard is stamped with this TaskId and checked if it already has a link id. Typing into
 * NewHazard can create a new hazard, which reloads the list. UpdateAllCommand saves checked
 * hazards and deletes unchecked ones that were linked, then goes back only if all calls succeeded.
 * IsEditing also changes how the back button behaves.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

using Sri.Xamarin.Models;
using Sri.Xamarin.Services;

using SafetyJSA.Models;
using SafetyJSA.Services;
using SafetyJSA.LocalizationResources;

namespace SafetyJSA.ViewModels.Tasks
{
    /// <summary>
    /// Shell fills these from the navigation query. Every load, save and delete below depends on
    /// them.
    /// </summary>
    [QueryProperty(nameof(TopicId), NavKeys.Id)]
    [QueryProperty(nameof(TaskId), NavKeys.TaskId)]
    public class AddEditHazardsViewModel : BaseViewModel
    {
        readonly IDialogService _DialogService;
        readonly IVariables _Variables;

        public int TopicId { get; set; }
        public int TaskId { get; set; }

        public ObservableCollection<TaskHazard> Hazards { get; }

        TopicTask _CurrentTask;
        public TopicTask CurrentTask
        {
            get { return _CurrentTask; }
            set { SetProperty(ref _CurrentTask, value); }
        }

        bool _CanAddHazards;
        public bool CanAddHazards
        {
            get { return _CanAddHazards; }
            set { SetProperty(ref _CanAddHazards, value); }
        }

        string _NewHazard;
        public string NewHazard
        {
            get { return _NewHazard; }
            set { SetProperty(ref _NewHazard, value); }
        }
        public IAsyncCommand SaveNewHazardCommand { get; }

        public ICommand EditHazardCommand { get; }

        TaskHazard _CurrentHazard;
        public TaskHazard CurrentHazard
        {
            get { return _CurrentHazard; }
            set { SetProperty(ref _CurrentHazard, value); }
        }

        string _CurrentHazardNotes;
        public string CurrentHazardNotes
        {
            get { return _CurrentHazardNotes; }
            set { SetProperty(ref _CurrentHazardNotes, value); }
        }

        public ObservableCollection<DropDownListItem> RiskLevels { get; }

        DropDownListItem _CurrentHazardSelectedRiskLevel;
        public DropDownListItem CurrentHazardSelectedRiskLevel
        {
            get { return _CurrentHazardSelectedRiskLevel; }
            set { SetProperty(ref _CurrentHazardSelectedRiskLevel, value); }
        }

        bool _IsEditing;
        public bool IsEditing
        {
            get { return _IsEditing; }
            set { SetProperty(ref _IsEditing, value); }
        }

        public IAsyncCommand SaveCurrentHazardCommand { get; }
        public IAsyncCommand UpdateAllCommand { get; }

        public AddEditHazardsViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService)
            : base(routing, variables)
        {
            // When dialogService is null, the service comes from Splat's Locator; the
            // parameterless constructor always passes null.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _Variables = Locator.Current.GetService<IVariables>();

            // Multiple executions are not allowed, so a second tap cannot start another save before
            // the first finishes.
            SaveNewHazardCommand = new AsyncCommand(SaveNewHazard, allowsMultipleExecutions: false);

            Hazards = new ObservableCollection<TaskHazard>();

            RiskLevels = new ObservableCollection<DropDownListItem>();
            

            UpdateAllCommand = new AsyncCommand(UpdateAll, allowsMultipleExecutions: false);

            // The page starts outside edit mode. OnPageAppearing resets this again, so returning
            // to the page never resumes an earlier edit.
            SetEditModeTo(false);
        }

        // Default constructor for runtime instantiation
        public AddEditHazardsViewModel()
            : this(null, null, null) { }

        // 
        // Page loading
        // 
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            SetEditModeTo(false);

            // Adding is enabled only when AddHazards equals exactly 1 and IsOnline is true.
            if (_Variables.AddHazards ==1 && IsOnline)
            {
                CanAddHazards = true;
            }
            else
            {
                CanAddHazards = false;
            }
           

            // The task and hazard loads run at the same time and write separate properties. IsBusy
            // stays true until both finish.
            await Task.WhenAll(

                LoadHazards(),
                LoadTask()

                );

            IsBusy = false;
        }

        protected override async Task OnBackButton(object source)
        {
            // While editing, back only leaves edit mode and the user stays on the page. Otherwise
            // the base back handling runs.
            if (IsEditing)
            {
                SetEditModeTo(false);
                return;
            }

            await base.OnBackButton(source);
        }

        private async Task LoadTask()
        {
            CurrentTask = await TryToGetTaskFromDataProvider();
        }

        // 
        // Loading
        // 
        private async Task LoadHazards()
        {
            if (Hazards.Count > 0)
            { Hazards.Clear(); }

            var hazards = await TryToGetTaskHazardsFromDataProvider();

            if (hazards == null || hazards.Count == 0)
                return;

            foreach (var hazard in hazards)
            {
                // Each hazard gets the page's TaskId before it is listed, so the object later
                // passed to Save carries this task whatever the provider returned.
                hazard.TaskId = TaskId;
                // A nonzero TaskHazardId marks a hazard already linked to this task, so it starts
                // checked. UpdateAll uses the same id to pick unchecked rows to delete.
                hazard.IsSelected = (hazard.TaskHazardId != 0);
                Hazards.Add(hazard);
            } // For each

        }

        private async Task SaveNewHazard()
        {
            if (!string.IsNullOrEmpty(NewHazard))
            {
                IsBusy = true;
                int result = await TryToSaveNewHazardToDataProvider();
                // 0 covers provider failures and exceptions. 1 clears the text box and reloads the
                // list so the new hazard appears. Other values show no alert and skip the reload.
                if (result == 0)
                {
                    await _DialogService.DisplayAlert(AppResources.TitleErrorSavingHazard, string.Empty, AppResources.BtnOK);
                    IsBusy = false;
                    return;
                }
                else if(result ==1)
                {
                    await _DialogService.DisplayAlert(AppResources.TitleSuccessSavedHazard, string.Empty, AppResources.BtnOK);
                    NewHazard = "";
                    // on adding it will be nice to see it appear at the end of the screen
                    await LoadHazards();
                  
                }
                
                IsBusy = false;
            }
        }

        // 
        // Updating
        // 
        private async Task UpdateAll()
        {
            IsBusy = true;

            var result = true;
            // Save returns an int, and any nonzero value counts as success. `&=` does not
            // short-circuit, so saves returning 5 and then 0 both run and leave result false.
            foreach (var hazard in Hazards)
            {
                if (hazard.IsSelected)
                {
                    var t = await TryToSaveHazardToDataProvider(hazard);
                    result &= (t != 0);
                }
                else if(!hazard.IsSelected && hazard.TaskHazardId !=0)
                {
                    var t = await TryToDeleteHazardFromDataProvider(hazard);
                    result &= t;
                } 
            } // For each

            // Any failure keeps the page open with an error alert instead of navigating back.
            if (!result)
            {
                await _DialogService.DisplayAlert(AppResources.TitleErrorUpdatingHazard, string.Empty, AppResources.BtnOK);
                IsBusy = false;
                return;
            }

            await Routing.GoBack();

            IsBusy = false;
        }

        private void SetEditModeTo(bool editing)
        {
            IsEditing = editing;
        }

        // 
        // Data provider
        // 
        private async Task<List<TaskHazard>> TryToGetTaskHazardsFromDataProvider()
        {
            try { return await DataProvider.GetTaskHazards(TopicId, TaskId); }
            catch { return null; }
        }

        private async Task<TopicTask> TryToGetTaskFromDataProvider()
        {
            try
            {
                var tasks = await DataProvider.GetTasks(TopicId);
                // First throws when no task matches TaskId. The catch turns that into null, so
                // CurrentTask is null rather than the load failing.
                return tasks.First(x => x.TaskId == TaskId);
            }
            catch { return null; }
        }

        private async Task<int> TryToSaveNewHazardToDataProvider()
        {
            try { return await DataProvider.SaveNewHazard(NewHazard); }
            catch { return 0; }
        }

        private async Task<int> TryToSaveHazardToDataProvider(TaskHazard hazard)
        {
            // An exception becomes 0, which UpdateAll counts as a failed save.
            try { return await DataProvider.Save(TopicId, hazard); }
            catch { return 0; }
        }

        private async Task<bool> TryToDeleteHazardFromDataProvider(TaskHazard hazard)
        {
            try { return await DataProvider.Delete(TopicId, hazard); }
            catch { return false; }
        }
    }
}
