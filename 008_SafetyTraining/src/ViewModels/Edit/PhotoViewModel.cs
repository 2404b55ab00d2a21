/*
 * Manages a single photo for a training event: it loads the photo when the page appears, uploads a
 * changed one and deletes the stored one. Photo and IsSaved work as a small state machine.
 * Assigning Photo marks it unsaved, a load or a successful upload or delete marks it saved, and
 * each IsSaved change re-evaluates both commands on the main thread. Upload is enabled only for an
 * unsaved photo and Delete only for a saved one, and both need a meeting and a non-null Photo.
 * After an upload or delete, the shared TrainingEvent's PictureFile is updated to match.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Sri.Xamarin.Services;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

using SafetyTraining.LocalizationResources;
using SafetyTraining.Models;
using SafetyTraining.Services;

namespace SafetyTraining.ViewModels.Edit
{
    public class PhotoViewModel : BaseViewModel
    {
        private readonly TrainingEvent _Meeting;
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;

        private byte[] _Photo;
        private bool _IsSaved;

        public byte[] Photo { get { return _Photo; } set { SetProperty(ref _Photo, value); } }
        public bool IsSaved { get { return _IsSaved; } set { SetProperty(ref _IsSaved, value); } }

        public IAsyncCommand UploadCommand { get; }
        public IAsyncCommand DeleteCommand { get; }

        public PhotoViewModel(TrainingEvent meeting, IRoutingService routing, IVariables variables, IDialogService dialogService, IRestService restService)
            : base(routing, variables)
        {
            _Meeting = meeting;
            _DialogService = dialogService;
            _RestService = restService;

            UploadCommand = new AsyncCommand(Upload, CanUpload);
            DeleteCommand = new AsyncCommand(Delete, CanDelete);
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            // Any new photo, including one set by loading, starts as unsaved. LoadPhoto and Delete
            // set IsSaved back to true after assigning Photo, so that order must be kept.
            if (propertyName == nameof(Photo))
                IsSaved = false;

            if (propertyName == nameof(IsSaved))
                EvaluateIfCommandsCanExecute();
        }

        protected override Task OnPageAppearing()
        {
            return LoadPhoto();
        }

        private async Task LoadPhoto()
        {
            if (Photo != null) // we don't want to load the photo again, assumes it did not change out from under us
                return;

            // A load failure yields null, so Photo stays null and the next appearance tries to
            // load it again.
            if (!string.IsNullOrWhiteSpace(_Meeting.PictureFile))
                Photo = await TryToLoadPhotoBytesFromDataProvider();
            // else a new meeting/event ... no photo to load

            IsSaved = true; // by definition - the chg notification will trigger the cmds to evaluate if they can execute
        }

        /// <summary>
        /// True only for a photo that was set after the last load, upload or delete.
        /// </summary>
        private bool CanUpload()
        {
            return _Meeting != null && !IsSaved && Photo != null;
        }

        private async Task Upload()
        {
            // The save is started on the main thread, and its awaited result decides the outcome.
            // A false result or an exception leaves IsSaved false, so Upload stays available for a
            // retry.
            if (!(await Device.InvokeOnMainThreadAsync(TryToUploadPhotoToDataProvider)))
            {
                await _DialogService.DisplayAlert(AppResources.TitlePhotoUploadFailed, AppResources.PhotoUploadFailedMsg, AppResources.BtnOK);
                return;
            }

            // Marking the photo saved before the refetch turns Upload off and Delete on as soon as
            // the upload succeeds.
            IsSaved = true;
            // The shared meeting takes the stored photo, so a later details save keeps it.
            _Meeting.PictureFile = (await DataProvider.GetTrainingEvents(true)).FirstOrDefault(x => x.TrainingEventId == _Meeting.TrainingEventId)?.PictureFile ?? _Meeting.PictureFile;
            await _DialogService.DisplayAlert(AppResources.TitlePhotoUploaded, AppResources.PhotoUploadedMsg, AppResources.BtnOK);
        }

        private bool CanDelete()
        {
            // Delete targets the stored photo, so it needs a saved, non-null Photo.
            return _Meeting != null && IsSaved && Photo != null;
        }

        private async Task Delete()
        {
            var shouldDelete = await _DialogService.DisplayYesNoAlert(AppResources.TitleDeletePhotoConfirm, AppResources.DeletePhotoConfirmMsg,
                AppResources.BtnDelete, AppResources.BtnCancel);
            if (!shouldDelete)
                return;

            // A refused or throwing delete leaves Photo and PictureFile unchanged and shows no
            // message.
            if (await TryToDeletePhotoInDataProvider())
            {
                await _DialogService.DisplayAlert(AppResources.TitlePhotoDeleted, AppResources.PhotoDeletedSuccessMsg, AppResources.BtnOK);
                _Meeting.PictureFile = string.Empty;
                // Clearing Photo first flips IsSaved to false through OnPropertyChanged. The next
                // line restores true, which leaves both commands disabled because Photo is now
                // null.
                Photo = null;
                IsSaved = true;
            }
        }

        /// <summary>
        /// Posted to the main thread so the bound buttons refresh there, whichever thread changed
        /// IsSaved.
        /// </summary>
        private void EvaluateIfCommandsCanExecute()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UploadCommand.RaiseCanExecuteChanged();
                DeleteCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Returns null on any failure, which LoadPhoto treats the same as having no photo.
        /// </summary>
        private async Task<byte[]> TryToLoadPhotoBytesFromDataProvider()
        {
            try
            {
                return await DataProvider.GetPhotoBytes(_Meeting.PictureFile);
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> TryToDeletePhotoInDataProvider()
        {
            try
            {
                return await DataProvider.DeletePhoto(_Meeting.TrainingEventId);
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> TryToUploadPhotoToDataProvider()
        {
            try
            {
                return await DataProvider.SavePhoto(_Meeting.TrainingEventId, Photo);
            }
            catch
            {
                return false;
            }
        }
    }
}
