/*
 * Backs the page that links safety controls to one task hazard. Shell fills the four ids from the
 * navigation query. When the page appears, the hazard and its candidate controls load at the same
 * time. Each control starts checked if it already has a link id. Text typed into NewControl can be
 * saved as a new control, which reloads the list. UpdateCommand then saves checked controls and
 * deletes unchecked ones that were linked. The data-provider wrappers turn exceptions into 0,
 * false or null, so callers branch on return values instead of catching.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

using Sri.Xamarin.Services;

using SafetyJSA.Models;
using SafetyJSA.Services;
using SafetyJSA.LocalizationResources;

namespace SafetyJSA.ViewModels.Tasks
{
    /// <summary>
    /// Shell sets these properties from the navigation query before the page appears. Every
    /// data-provider call below reads them, so a missing key leaves that id at its default of 0.
    /// </summary>
    [QueryProperty(nameof(TopicId), NavKeys.Id)]
    [QueryProperty(nameof(TaskId), NavKeys.TaskId)]
    [QueryProperty(nameof(HazardId), NavKeys.HazardId)]
    [QueryProperty(nameof(TaskHazardId), NavKeys.TaskHazardId)]
    public class AddEditControlsViewModel : BaseViewModel
    {
        readonly IDialogService _DialogService;
        readonly IVariables _Variables;

        public int TopicId { get; set; }
        public int TaskId { get; set; }
        public int HazardId { get; set; }
        public int TaskHazardId { get; set; }

        public ObservableCollection<TaskHazardControl> Controls { get; }

        bool _CanAddControls;
        public bool CanAddControls
        {
            get { return _CanAddControls; }
            set { SetProperty(ref _CanAddControls, value); }
        }

        string _NewControl;
        public string NewControl
        {
            get { return _NewControl; }
            set { SetProperty(ref _NewControl, value); }
        }
        public IAsyncCommand SaveNewControlCommand { get; }

        TaskHazard _Hazard;
        public TaskHazard Hazard
        {
            get { return _Hazard; }
            set { SetProperty(ref _Hazard, value); }
        }

        public IAsyncCommand UpdateCommand { get; }

        public AddEditControlsViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService)
            : base(routing, variables)
        {
            // When dialogService is null, the service comes from Splat's Locator instead; the
            // parameterless constructor always takes this path.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _Variables = Locator.Current.GetService<IVariables>();
           // Multiple executions are not allowed, so a second tap cannot start another save before
           // the first finishes.
           SaveNewControlCommand = new AsyncCommand(SaveNewControl, allowsMultipleExecutions: false);
            // Controls is created once and afterwards only cleared and refilled, so views bound to
            // this collection instance keep seeing its changes.
            Controls = new ObservableCollection<TaskHazardControl>();
            UpdateCommand = new AsyncCommand(Update, allowsMultipleExecutions: false);
        }

        // Default constructor for runtime instantiation
        public AddEditControlsViewModel()
            : this(null, null, null) { }

        // 
        // Page loading
        // 
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            // Adding is enabled only when AddControls equals exactly 1 and IsOnline is true;
            // values such as 0 or 2 disable it.
            if (_Variables.AddControls ==1 && IsOnline)
            {
                CanAddControls = true;
            }
            else
            {
                CanAddControls = false;
            }
          

            // Both loads run at the same time and IsBusy stays true until the slower one finishes.
            // They write different properties (Hazard and Controls), so neither overwrites the
            // other.
            await Task.WhenAll(
                LoadHazard(),
                LoadControls()
               
                );

            IsBusy = false;
        }


        // 
        // Activities
        // 
        private async Task SaveNewControl()
        {
            // Null or empty text does nothing, but whitespace-only text is still sent to the
            // provider.
            if (!string.IsNullOrEmpty(NewControl))
            {
                IsBusy = true;
                int result = await TryToSaveNewControlToDataProvider();
                // 0 means failure, including a provider exception. 1 means success, after which
                // the text box is cleared and the list reloads to show the new control. Any other
                // value shows no alert and skips the reload.
                if (result == 0)
                {
                    await _DialogService.DisplayAlert(AppResources.TitleErrorSavingControl, string.Empty, AppResources.BtnOK);
                    IsBusy = false;
                    return;
                }
                else if (result == 1)
                {
                    await _DialogService.DisplayAlert(AppResources.TitleSuccessSavedControl, string.Empty, AppResources.BtnOK);
                    NewControl = "";
                    // on adding it will be nice to see it appear at the end of the screen
                    await LoadControls();

                }

                IsBusy = false;
            }
        }

        // 
        // Loading
        // 
        private async Task LoadControls()
        {
            // Clearing first stops a reload after a save from adding duplicate rows.
            if (Controls.Count > 0)
            { Controls.Clear(); }

            var controls = await TryToGetControlsFromDataProvider();

            // A provider failure (null) or an empty result leaves the list empty.
            if (controls == null || controls.Count == 0)
                return;

            foreach (var control in controls)
            {
                // A nonzero TaskHazardControlId marks a control already linked to this hazard, so
                // id 0 starts unchecked and id 42 starts checked. Update uses the same id to
                // decide which unchecked rows to delete.
                control.IsSelected = (control.TaskHazardControlId != 0);
                Controls.Add(control);
            } // For each

        }      

        private async Task LoadHazard()
        {
            Hazard = await TryToGetHazardFromDataProvider();
        }

        // 
        // Updating
        // 
        private async Task Update()
        {
            IsBusy = true;

            var result = true;
            // `&=` on bool does not short-circuit, so every control is still processed after a
            // failure. For example, calls returning true, false and true all run, and result ends
            // false. Unchecked rows with id 0 were never linked and are skipped.
            foreach (var control in Controls)
            {
                if (control.IsSelected)
                {
                    result &= await TryToSaveControlToDataProvider(control);
                }
                else if (control.TaskHazardControlId != 0)
                {
                    var r = await TryToDeleteControlFromDataProvider(control);
                    result &= r;
                } // If selected
            } // For each

            // If any save or delete failed, the page stays open with an error alert. It navigates
            // back only when every call succeeded.
            if (!result)
            {
                await _DialogService.DisplayAlert(AppResources.TitleErrorUpdatingControl, string.Empty, AppResources.BtnOK);
                IsBusy = false;
                return;
            }

            await Routing.GoBack();

            IsBusy = false;
        }

        // 
        // Data provider
        // 
        private async Task<int> TryToSaveNewControlToDataProvider()
        {
            // An exception becomes 0, so SaveNewControl reports it as the failure case.
            try { return await DataProvider.SaveNewControl(NewControl); }
            catch { return 0; }
        }

        private async Task<bool> TryToSaveControlToDataProvider(TaskHazardControl control)
        {
            try { return await DataProvider.Save(TopicId, control); }
            catch { return false; }
        }

        private async Task<bool> TryToDeleteControlFromDataProvider(TaskHazardControl control)
        {
            try { return await DataProvider.Delete(TopicId, control); }
            catch { return false; }
        }

      

        private async Task<TaskHazard> TryToGetHazardFromDataProvider()
        {
            try
            {
                var hazards = await DataProvider.GetTaskHazards(TopicId, TaskId);
                // FirstOrDefault gives null when no hazard has this TaskHazardId. A provider
                // exception is caught and also gives null.
                return hazards.FirstOrDefault(x => x.TaskHazardId == TaskHazardId);
            }
            catch { return null; }
        }

        private async Task<List<TaskHazardControl>> TryToGetControlsFromDataProvider()
        {
            try { return await DataProvider.GetTaskHazardControls(TopicId, TaskId, HazardId, TaskHazardId); }
            catch { return null; }
        }
    }
}
