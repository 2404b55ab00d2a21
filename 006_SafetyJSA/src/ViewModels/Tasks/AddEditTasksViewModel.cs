/*
 * Manages the numbered task list of one topic whose id arrives as a Shell query value: the page
 * can add, rename, move up or down, or delete a task, and each change is followed by a reload from
 * DataProvider. One text entry serves both adding and renaming; SetEditModeTo switches IsEditing
 * and the entry and button labels, while CurrentTask holds the task being renamed. While editing,
 * the back button leaves edit mode instead of navigating. The move commands' availability depends
 * on each task's Number and is re-evaluated after each non-empty reload.
 */
using SafetyJSA.LocalizationResources;
using SafetyJSA.Services;
using Sri.Xamarin.Services;
using Splat;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyJSA.ViewModels.Tasks
{
    /// <summary>
    /// Shell sets TopicId from the "id" query value; every load, save, move and delete uses it.
    /// </summary>
    [QueryProperty("TopicId", "id")]
    public class AddEditTasksViewModel : BaseViewModel
    {
        #region Private Variables
        private readonly IDialogService _DialogService;

        private string _NewTaskText;
        private bool _IsEditing;
        private string _TaskTextLabel;
        private string _SaveButtonLabel;
        /// <summary>
        /// Set by Edit and cleared only after a successful rename; Save in edit mode writes the new
        /// name straight into this object.
        /// </summary>
        private Models.TopicTask _CurrentTask;

        #endregion Private Variables

        #region Public Properies

        public int TopicId { get; set; }

        public string NewTaskText
        {
            get { return _NewTaskText; }
            set { SetProperty(ref _NewTaskText, value); }
        }

        public ObservableCollection<Models.TopicTask> Tasks { get; }

        public IAsyncCommand SaveCommand { get; }

        public IAsyncCommand<Models.TopicTask> MoveUpCommand { get; }

        public IAsyncCommand<Models.TopicTask> MoveDownCommand { get; }

        public IAsyncCommand<Models.TopicTask> EditCommand { get; }

        public IAsyncCommand<Models.TopicTask> DeleteCommand { get; }

        public IAsyncCommand CloseCommand { get; }

        public bool IsEditing
        {
            get { return _IsEditing; }
            set { SetProperty(ref _IsEditing, value); }
        }

        public string TaskTextLabel
        {
            get { return _TaskTextLabel; }
            set { SetProperty(ref _TaskTextLabel, value); }

        }

        public string SaveButtonLabel
        {
            get { return _SaveButtonLabel; }
            set { SetProperty(ref _SaveButtonLabel, value); }
        }

        public Models.TopicTask CurrentTask
        {
            get { return _CurrentTask; }
            set { SetProperty(ref _CurrentTask, value); }
        }

        #endregion Public Properies

        #region Constructors

        public AddEditTasksViewModel(
            IRoutingService routing,
            IVariables variables,
            IDialogService dialogService)
            : base(routing, variables)
        {

            Tasks = new ObservableCollection<Models.TopicTask>();
            SaveCommand = new AsyncCommand(Save);
            EditCommand = new AsyncCommand<Models.TopicTask>(Edit);
            // The can-execute checks receive the row's task as parameter and are raised again from
            // RefreshIfCommandCanExecute after a reload.
            MoveUpCommand = new AsyncCommand<Models.TopicTask>(MoveUp, CanMoveUp);
            MoveDownCommand = new AsyncCommand<Models.TopicTask>(MoveDown, CanMoveDown);
            DeleteCommand = new AsyncCommand<Models.TopicTask>(Delete);
            CloseCommand = new AsyncCommand(Close);
            _DialogService = dialogService == null
                ? Locator.Current.GetService<IDialogService>()
                : dialogService;

            // Starts in add mode so both labels have text before the page binds.
            SetEditModeTo(false);

        }

        public AddEditTasksViewModel() : this (null, null, null) { }

        #endregion Constructors

        #region Base Overrides
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            await LoadTasks();
            IsBusy = false;
        }

        protected override async Task OnBackButton(object source)
        {
            if (IsEditing)
            {
                // Back while editing only cancels the edit; a second back navigates.
                CloseCommand.Execute(null);
            }
            else
            {
                await base.OnBackButton(source);
            }
        }

        #endregion Base Overrides

        #region Private Functions

        private async Task LoadTasks()
        {
            // Cleared first; a failed or empty load leaves the list empty and returns before the
            // move commands are refreshed.
            Tasks.Clear();
            var loadedTasks = await TryToGetTasksFromDataProvider();
            if (loadedTasks == null || loadedTasks.Count == 0)
            {
                return;
            }
            foreach (var task in loadedTasks)
            {
                //Edge case check for items saved before model task id matched data
                if (!(Tasks.Any(x => x.TaskId == task.TaskId)))
                {
                    Tasks.Add(task);
                }
            }
            // Numbers may have changed, so after a move the task that was last may no longer be
            // last and its move-down state must be rechecked.
            RefreshIfCommandCanExecute();
        }

        private async Task Save()
        {
            // Blank or whitespace text is ignored in both modes, with no message.
            if (string.IsNullOrWhiteSpace(NewTaskText))
            {
                return;
            }
            IsBusy = true;
            if (!IsEditing)
            {
                var newTask = CreateTask();
                // The result is not checked: the entry is cleared and the list reloaded whether or
                // not the insert worked.
                await TryToSaveTaskToDataProvider(newTask);
            }
            else
            {
                //Editing the task, which updates in the data provider
                UpdateCurrentTask();
                var rows = await TryToSaveToDataProvider();
                // Zero rows, including a caught exception, keep edit mode and CurrentTask,
                // although CurrentTask.Name already holds the new text and the entry is still
                // cleared below.
                if (rows != 0)
                {
                    CurrentTask = null;
                    SetEditModeTo(false);
                }
            }
            NewTaskText = string.Empty;
            await LoadTasks();
            IsBusy = false;
        }

        /// <summary>
        /// Awaits nothing, so it runs synchronously.
        /// </summary>
        private async Task Edit(Models.TopicTask arg)
        {
            SetEditModeTo(true);
            CurrentTask = arg;
            NewTaskText = arg.Name;
        }

        /// <summary>
        /// Only the mode and text are reset; CurrentTask stays set until a successful rename or the
        /// next Edit.
        /// </summary>
        private async Task Close()
        {
            SetEditModeTo(false);
            NewTaskText = string.Empty;
        }

        private void SetEditModeTo(bool editing)
        {
            IsEditing = editing;
            if (editing)
            {
                TaskTextLabel = $"{AppResources.LblEditTask}";
                SaveButtonLabel = $"{AppResources.BtnUpdate}";
            }
            else
            {
                TaskTextLabel = $"{AppResources.LblNewTask}";
                SaveButtonLabel = $"{AppResources.BtnAdd}";
            }
        }

        /// <summary>
        /// Number 1 is the lowest number, so only a task numbered above 1 can move up.
        /// </summary>
        private bool CanMoveUp(object arg)
        {
            if (!(arg is Models.TopicTask task))
            {
                return false;
            }
            else
            {
                return task.Number > 1;
            }
        }

        private async Task MoveUp(Models.TopicTask arg)
        {
            IsBusy = true;
            // Asks for the number one lower; task 3 is given number 2.
            var result = await TryToMoveTaskUpInDataProvider(arg);
            // On failure nothing is shown and the list is not reloaded.
            if (result == true)
            {
                await _DialogService.DisplayAlert(AppResources.TitleMoveTask, string.Empty, AppResources.BtnOK);
                await LoadTasks();
            }
            IsBusy = false;
        }

        private bool CanMoveDown(object arg)
        {
            if (!(arg is Models.TopicTask task))
            {
                return false;
            }
            else
            {
                // Compared with the highest Number in the current list; with numbers 1 to 4, only
                // tasks numbered below 4 can move down.
                return task.Number < Tasks.Max(x => x.Number);
            }
        }

        private async Task MoveDown(Models.TopicTask arg)
        {
            IsBusy = true;
            // Asks for the number one higher; task 3 is given number 4.
            var result = await TryToMoveTaskDownInDataProvider(arg);
            if (result == true)
            {
                await _DialogService.DisplayAlert(AppResources.TitleMoveDownTask, string.Empty, AppResources.BtnOK);
                await LoadTasks();
            }
            IsBusy = false;
        }

        private async Task Delete(Models.TopicTask arg)
        {
            // If the user declines, the method returns before IsBusy is set.
            var confirmed = await _DialogService.DisplayYesNoAlert(
                AppResources.TitleDeleteTask,
                AppResources.MsgDeleteTask,
                AppResources.BtnDelete,
                AppResources.BtnCancel);

            if (!confirmed)
            {
                return;
            }

            IsBusy = true;
            // Success shows an alert and reloads; failure leaves the list unchanged with no
            // message.
            if (await TryToDeleteTaskFromDataProvider(arg))
            {
                await _DialogService.DisplayAlert(AppResources.MsgDeleteSuccessTask, string.Empty, AppResources.BtnOK);
                await LoadTasks();
            }
            IsBusy = false;
        }

        private Models.TopicTask CreateTask()
        {
            // TaskId and Number are left at 0; the reload after Save shows whatever values the
            // data provider stored.
            return new Models.TopicTask()
            {
                TopicId = TopicId,
                TaskId = 0,
                Name = NewTaskText,
                Number = 0,
            };
        }

        private void UpdateCurrentTask()
        {
            CurrentTask.Name = NewTaskText;
        }

        /// <summary>
        /// Returns Save's row count, or 0 on exception, which Save treats as a failed rename.
        /// </summary>
        private async Task<int> TryToSaveToDataProvider()
        {
            try
            {
                return await DataProvider.Save(TopicId, CurrentTask);
            }
            catch
            {
                return 0;
            }
        }

        private async Task<System.Collections.Generic.List<Models.TopicTask>> TryToGetTasksFromDataProvider()
        {
            try
            {
                return await DataProvider.GetTasks(TopicId);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Both commands are raised together because either move changes the first and last
        /// numbers.
        /// </summary>
        private void RefreshIfCommandCanExecute()
        {
            MoveUpCommand.RaiseCanExecuteChanged();
            MoveDownCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Any exception becomes 0; Save ignores this result.
        /// </summary>
        private async Task<int> TryToSaveTaskToDataProvider(Models.TopicTask newTask)
        {
            try
            {
                return await DataProvider.Save(TopicId, newTask);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        private async Task<bool> TryToDeleteTaskFromDataProvider(Models.TopicTask arg)
        {
            try
            {
                return await DataProvider.Delete(TopicId, arg);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The target number is computed here from the task's current Number, so the task must be
        /// the reloaded object.
        /// </summary>
        private async Task<bool> TryToMoveTaskUpInDataProvider(Models.TopicTask arg)
        {
            try
            {
                return await DataProvider.UpdateTaskNumber(TopicId, arg.TaskId, arg.Number - 1);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private async Task<bool> TryToMoveTaskDownInDataProvider(Models.TopicTask arg)
        {
            try
            {
                return await DataProvider.UpdateTaskNumber(TopicId, arg.TaskId, arg.Number + 1);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion Private Functions
    }
}
