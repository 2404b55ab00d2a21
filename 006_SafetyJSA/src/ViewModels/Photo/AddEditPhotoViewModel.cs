/*
 * Edits one photo record handed over through the static PassedPhoto property. When the page
 * appears it loads the photo bytes and the topic's task list in parallel, and setting PhotoBytes
 * rebuilds the displayed image through OnPropertyChanged. Update copies the edited description and
 * task onto PassedPhoto and its PhotoRecord, saves them with the bytes and goes back on success;
 * Delete asks for confirmation first. PassedPhoto must be set before the page appears, since
 * loading, saving and deleting all read it.
 */
using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Splat;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyJSA.ViewModels.Photo
{
    public class AddEditPhotoViewModel : BaseViewModel
    {
        /// <summary>
        /// Static, so the caller sets it before navigating and every instance shares it; it stays
        /// set after the page closes.
        /// </summary>
        public static DisplayPhotoViewModel PassedPhoto
        {
            get; set;
        }

        #region Private Variables
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        /// <summary>
        /// Also passed to Save, so the bytes saved are the ones loaded here.
        /// </summary>
        private byte[] _PhotoBytes;
        private ImageSource _PhotoImageSource;
        private string _Description;
        private DropDownListItem _SelectedTask;

        #endregion Private Variables

        #region Public Properies

        public byte[] PhotoBytes
        {
            get { return _PhotoBytes; }
            set { SetProperty(ref _PhotoBytes, value); }
        }

        public ImageSource PhotoImageSource
        {
            get { return _PhotoImageSource; }
            set { SetProperty(ref _PhotoImageSource, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }

        /// <summary>
        /// Holds at most one entry per TaskId, keyed by the id as text.
        /// </summary>
        public ObservableCollection<DropDownListItem> TaskList { get; }

        public DropDownListItem SelectedTask
        {
            get { return _SelectedTask; }
            set { SetProperty(ref _SelectedTask, value); }
        }

        public IAsyncCommand DeleteCommand { get; }

        public IAsyncCommand UpdateCommand { get; }

        #endregion Public Properies

        #region Constructors
        public AddEditPhotoViewModel(
            IRoutingService routing,
            IVariables variables,
            IRestService restService,
            IDialogService dialogService)
            : base(routing, variables)
        {

            TaskList = new ObservableCollection<DropDownListItem>();

            // An injected service is used when given; the locator is used only for null, as the
            // parameterless constructor passes.
            _RestService = restService == null
                ? Locator.Current.GetService<IRestService>()
                : restService;
            _DialogService = dialogService == null
                ? Splat.Locator.Current.GetService<IDialogService>()
                : dialogService;
            DeleteCommand = new AsyncCommand(Delete);
            UpdateCommand = new AsyncCommand(Update);

        }

        public AddEditPhotoViewModel() : this(null, null, null, null) { }
        #endregion Constructors

        #region Base Overrides

        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            // Both loads run at once and touch different properties: the photo sets PhotoBytes and
            // Description, the tasks fill TaskList and SelectedTask.
            await Task.WhenAll(
                LoadPhoto(),
                LoadTasks());
            IsBusy = false;
        }

        protected override void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            // Null bytes, such as after a failed load, leave the previous image source in place.
            if(propertyName == "PhotoBytes" && PhotoBytes != null )
            {
                LoadImageSourceFromBytes();
            }
        }

        #endregion Base Overrides

        #region Private Functions

        private async Task Delete()
        {
            // If the user declines, nothing happens and IsBusy is never set.
            var confirmed = await _DialogService.DisplayYesNoAlert(
                AppResources.TitleConfirmDelete,
                AppResources.MsgSuccessDeletePhoto,
                AppResources.BtnDeletePhoto,
                AppResources.BtnCancel);
            if (!confirmed)
            {
                return;
            }
            IsBusy = true;
            // A failed delete leaves the page open with no message, unlike Update.
            if(await TryToDeletePhotoFromDataProvider())
            {
                await Routing.GoBack();
            }
            IsBusy = false;
        }

        private async Task Update()
        {
            IsBusy = true;
            // Values are copied before saving, so PassedPhoto keeps the edits even when the save
            // fails.
            SetValuesBackToPassedPhoto();
            if (await TryToSavePhotoToDataProvider())
            {
                await Routing.GoBack();
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.TitleErrorSavingPhoto, string.Empty, AppResources.BtnOK);
            }
            IsBusy = false;
        }

        private void SetValuesBackToPassedPhoto()
        {
            // Task fields change only when a task is selected; int.Parse reads back the Value
            // built in LoadTasks, so TaskId 12 becomes "12" and then 12 again.
            if(SelectedTask != null)
            {
                PassedPhoto.TaskId = int.Parse(SelectedTask.Value);
                PassedPhoto.PhotoRecord.TaskId = PassedPhoto.TaskId;
                PassedPhoto.Task = SelectedTask.Text;
            }
            PassedPhoto.Description = Description;
            PassedPhoto.PhotoRecord.Description = Description;
            // Set to 1 on every update, even when no value changed.
            PassedPhoto.PhotoRecord.Modified = 1;
        }

        private async Task LoadPhoto()
        {
            // Bytes already present, as on a reappearing page, are kept, and Description is not
            // reloaded either, so unsaved description edits survive.
            if(PhotoBytes != null)
            {
                return;
            }
            // Assigning the bytes also rebuilds PhotoImageSource through OnPropertyChanged.
            PhotoBytes = await TryToGetBytesFromDataProvider();
            Description = PassedPhoto.Description;
        }

        /// <summary>
        /// A new stream over the same bytes is returned on every call, so each read starts at
        /// the beginning.
        /// </summary>
        private void LoadImageSourceFromBytes()
        {
            // Captured in a local so the stream factory keeps using these bytes even if PhotoBytes
            // is later replaced.
            var imageBytes = PhotoBytes;
            PhotoImageSource = ImageSource.FromStream(() =>
            {
                return new MemoryStream(imageBytes);
            });
        }

        private async Task LoadTasks()
        {
            // TaskList is not cleared, so on reappearance existing entries stay and only new ids
            // are added.
            var loadedTasks = await TryToGetTasksFromDataProvider();
            if(loadedTasks == null || loadedTasks.Count == 0)
            {
                return;
            }

            foreach (var task in loadedTasks)
            {
                // Rows repeating a TaskId add a single entry whose text comes from the first such
                // row; Number 3 and Name "Lift" give "3. Lift".
                if (!(TaskList.Any(x => x.Value == task.TaskId.ToString())))
                {
                    DropDownListItem newItem = new DropDownListItem()
                    {
                        Value = task.TaskId.ToString(),
                        Text = $"{task.Number}. {task.Name}"
                    };
                    TaskList.Add(newItem);
                    // Preselects the passed photo's task; if its id is not in the list,
                    // SelectedTask keeps its current value.
                    if(PassedPhoto.TaskId == task.TaskId)
                    {
                        SelectedTask = newItem;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null on exception, which LoadTasks treats like an empty list.
        /// </summary>
        private async Task<System.Collections.Generic.List<TopicTask>> TryToGetTasksFromDataProvider()
        {
            try
            {
                return await DataProvider.GetTasks(PassedPhoto.TopicId);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Null on exception, so no image source is built.
        /// </summary>
        private async Task<byte[]> TryToGetBytesFromDataProvider()
        {
            try
            {
                return await DataProvider.GetPhotoBytes(PassedPhoto.File);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception becomes false, so Delete stays on the page.
        /// </summary>
        private async Task<bool> TryToDeletePhotoFromDataProvider()
        {
            try
            {
                return await DataProvider.Delete(PassedPhoto.TopicId, PassedPhoto.PhotoRecord);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception becomes false, which Update reports with the error alert.
        /// </summary>
        private async Task<bool> TryToSavePhotoToDataProvider()
        {
            try
            {
                return await DataProvider.Save(PassedPhoto.TopicId, PassedPhoto.PhotoRecord, PhotoBytes);
            }
            catch
            {
                return false;
            }
        }
        #endregion Private Functions

    }
}
