/*
 * The view model edits a topic's single photo: it loads the stored picture when the page appears,
 * then lets the user upload a replacement or delete the stored one. IsSaved records whether Photo
 * matches what the service holds. Any change to Photo clears it, and every change to it
 * re-evaluates both commands on the main thread. Upload is enabled only for an unsaved photo and
 * Delete only for a saved one, so the two are never enabled at once.
 */
using Sri.Xamarin.Services;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyJSA.LocalizationResources;
using SafetyJSA.Services;

namespace SafetyJSA.ViewModels
{
    public class EditPhotoViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private byte[] _Photo;
        private bool _IsSaved;

        public Models.Topic Topic { get; set; }
        public byte[] Photo
        {
            get => _Photo;
            set
            {
                SetProperty(ref _Photo, value);
            }
        }

        public bool IsSaved
        {
            get => _IsSaved;
            set
            {
                SetProperty(ref _IsSaved, value);
            }
        }

        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand UploadCommand { get; }
        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand DeleteCommand { get; }

        public EditPhotoViewModel(
            IRoutingService routing,
            IVariables variables,
            IRestService restService,
            IDialogService dialogService)
            : base(routing, variables)
        {
            UploadCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(Upload, CanUpload);
            DeleteCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(Delete, CanDelete);
            _RestService = restService;
            _DialogService = dialogService;
        }

        /// <summary>
        /// The order of events matters. Assigning Photo first drops IsSaved to false, so callers
        /// that load or clear a stored photo must set IsSaved back to true afterwards, as LoadPhoto
        /// and Delete do.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "Photo")
            {
                IsSaved = false;
            }
            if (propertyName == "IsSaved")
            {
                EvaluateIfCommandsCanExecute();
            }
        }

        protected override Task OnPageAppearing()
        {
            return LoadPhoto();
        }

        private async Task LoadPhoto()
        {
            // A photo already in memory, including an unsaved one, is kept when the page reappears
            // instead of being reloaded.
            if (Photo != null) return;
            if (!string.IsNullOrWhiteSpace(Topic?.PictureFile))
            {
                // On failure this is null, so Photo stays empty. IsSaved is still set to true,
                // which leaves both commands disabled.
                Photo = await TryToLoadPhotoBytesFromService();
            }

            IsSaved = true;
        }

        private bool CanUpload()
        {
            return Topic != null && !IsSaved && Photo != null;
        }

        private async Task Upload()
        {
            var success = await TryToUploadPhotoToService();
            if (!success)
            {
                await _DialogService.DisplayAlert(AppResources.TitleUploadFailed, AppResources.MsgUploadFailed, AppResources.BtnOK);
                return;
            }
            IsSaved = true;
            await _DialogService.DisplayAlert(AppResources.TitleUploadPhoto, AppResources.MsgUploadPhoto, AppResources.BtnOK);
        }

        private bool CanDelete()
        {
            return Topic != null && IsSaved && Photo != null;
        }

        /// <summary>
        /// Asks for confirmation first. A failed delete shows no message and leaves everything
        /// unchanged.
        /// </summary>
        private async Task Delete()
        {
            var isOK = await _DialogService.DisplayYesNoAlert(AppResources.TitleDeletePhoto, AppResources.MsgDeletePhoto, AppResources.BtnDelete, AppResources.BtnCancel);
            if (!isOK)
            {
                return;
            }

            var success = await TryToDeletePhotoInService();
            if (success)
            {
                await _DialogService.DisplayAlert(AppResources.TitleDeletedPhoto, AppResources.MsgDeletedPhoto, AppResources.BtnOK);
                // Clearing PictureFile stops a later LoadPhoto from fetching the deleted picture
                // again. Setting Photo to null flips IsSaved to false, and the next line restores
                // it to true.
                Topic.PictureFile = string.Empty;
                Photo = null;
                IsSaved = true;
            }
        }

        private void EvaluateIfCommandsCanExecute()
        {
            // The can-execute updates are marshalled to the UI thread because this can be reached
            // from async continuations.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                UploadCommand.RaiseCanExecuteChanged();
                DeleteCommand.RaiseCanExecuteChanged();
            });
        }

        private async Task<byte[]> TryToLoadPhotoBytesFromService()
        {
            try
            {
                // The URL is built from the topic's picture file name. Any failure yields null
                // rather than an exception.
                return await _RestService.GetBytes(_RestService.GetPhotoUrl(Topic.PictureFile));
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> TryToDeletePhotoInService()
        {
            try
            {
                return await _RestService.DeletePhoto(Topic.TopicId);
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> TryToUploadPhotoToService()
        {
            try
            {
                return await _RestService.UploadPhoto(Topic.TopicId, Photo);
            }
            catch
            {
                return false;
            }
        }

    }
}
