/*
 * Holds the general incident photos, a section that applies to every incident type. Load downloads
 * the incident's photos. Unload sends each added, replaced or removed photo to the rest service
 * and shows a single alert if any of them fails. The view edits Photos, a list of image bytes, and
 * Photos_CollectionChanged mirrors each change onto _PhotoRecords. Removed photos stay there
 * flagged, so position n in Photos is the n-th unflagged record. Selecting a photo through
 * CurrentPhotoIndex loads its description, and that text is given to a photo when it is added or
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;
using Sri.Xamarin.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SafetyIncidents.ViewModels.Sections
{
    public class PhotosSection: SectionBase
    {
        /// <summary>
        /// Parallel to Photos once flagged records are skipped. A record leaves this list only when
        /// LoadPhotos clears it.
        /// </summary>
        private List<Photo> _PhotoRecords = new List<Photo>();
        /// <summary>
        /// Set while LoadPhotos fills Photos, so that those additions are not recorded as new
        /// uploads.
        /// </summary>
        private bool _IsLoadingPhotos;
        private readonly IDialogService _DialogService;
        private string _CurrentPhotoDescription;
        private int _CurrentPhotoIndex;

        public override int SortOrder { get { return 50; } }
        public override string Title { get { return AppResources.LblTitleIncidentPhotos; } }

        public ObservableCollection<byte[]> Photos { get; }

        /// <summary>
        /// Lets a bound view call and await the yes/no delete dialog.
        /// </summary>
        public Func<Task<bool>> ConfirmPhotoDeleteFunc => ConfirmPhotoDelete;
        public string CurrentPhotoDescription { get => _CurrentPhotoDescription; set => SetProperty(ref _CurrentPhotoDescription, value); }
        public int CurrentPhotoIndex { get => _CurrentPhotoIndex; set => SetProperty(ref _CurrentPhotoIndex, value); }

        public PhotosSection(Incident incident, AccountSettings accountSettings, IRestService restService, IDialogService dialogService)
            : base(incident, accountSettings, restService)
        {
            Photos = new ObservableCollection<byte[]>();
            Photos.CollectionChanged += Photos_CollectionChanged;
            // A missing dialog service is taken from the Splat locator.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }

        public PhotosSection(Incident incident, AccountSettings accountSettings, IRestService restService)
            : this(incident, accountSettings, restService, null)
        { }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            // Keeps CurrentPhotoDescription in step with the selected photo; the reset to -1
            // clears it.
            if (propertyName == nameof(CurrentPhotoIndex))
                LoadCurrentPhotoDescription();
        }

        public override bool AppliesTo(IncidentType type)
        {
            return true;
        }

        public override async Task Load()
        {
            await LoadPhotos();
        }

        public override async Task Unload()
        {
            // Only photo changes are sent here; there is no incident update.
            await SavePhotos();
        }

        private async Task SavePhotos()
        {
            if (_PhotoRecords.Count == 0) return;

            var saved = true;
            // Because &= evaluates its right side each time, every record is sent even after an
            // earlier failure. With one failure among five, the other four are still tried and
            // saved ends false.
            foreach (var photo in _PhotoRecords)
            {
                // A flagged photo is deleted on the service even when its id is "0"; the id check
                // only keeps that failure from counting. An unflagged record with no bytes is
                // skipped.
                if (photo.ShouldDelete)
                    saved &= await TryToDeletePhotoInTheService(photo) || photo.PictureId == "0";
                else if (photo.PhotoBytes != null)
                    saved &= await TryToUpdatePhotoInTheService(photo);
            }

            // A photo the service refused or could not be reached for is reported, as a failed save is;
            // a new photo (PictureId "0") removed before it was sent is on no server.
            if (!saved)
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, AppResources.AlertMessageErrorOccured, AppResources.DialogOK);
        }

        private async Task<bool> TryToUpdatePhotoInTheService(Photo photo)
        {
            try
            {
                // PhotoType.Incident keeps these photos apart from the other-damage photos of the
                // same incident.
                return await RestService.UpdatePhoto(Incident.IncidentId, photo.PictureId, photo.Description, photo.PhotoBytes, PhotoType.Incident);
            }
            catch
            {
                return false;
            }
        }
        private async Task<bool> TryToDeletePhotoInTheService(Photo photo)
        {
            try
            {
                return await RestService.DeletePhoto(photo.PictureId);
            }
            catch
            {
                return false;
            }
        }

        private async Task LoadPhotos()
        {
            // Clearing both lists first keeps them aligned. The Reset event raised by Clear
            // matches no branch in the handler.
            _PhotoRecords.Clear();
            Photos.Clear();

            var photosFromService = await TryToGetPhotosFromTheService();

            // When the fetch throws or returns nothing, both lists stay empty and the selected
            // index is left as it was.
            if (photosFromService == null || photosFromService.Count == 0)
                return;

            _IsLoadingPhotos = true;

            foreach (var photo in photosFromService)
            {
                var bytes = await TryToGetPhotoBytes(photo);

                // Skipping a photo whose bytes fail to download keeps the two lists the same
                // length.
                if (bytes == null) continue;
                
                _PhotoRecords.Add(photo);
                Photos.Add(bytes);
            }

            ResetCurrentPhotoIndex();

            _IsLoadingPhotos = false;
        }

        private async Task<byte[]> TryToGetPhotoBytes(Photo photo)
        {
            try
            {
                return await RestService.GetBytes(photo.File);
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<Photo>> TryToGetPhotosFromTheService()
        {
            try
            {
                return await RestService.GetPhotos(Incident.IncidentId, PhotoType.Incident);
            }
            catch
            {
                return null;
            }
        }

        private void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move and Reset match no branch below, so they change no record.
            if (_IsLoadingPhotos) return;
            
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AddPhotos(e.NewItems.Cast<byte[]>());
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The position is in Photos, which shows only unflagged records, so DeletePhoto
                // counts only those.
                var indexOfRemove = e.OldStartingIndex;
                DeletePhoto(indexOfRemove);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                var indexOfExisting = e.OldStartingIndex;
                UpdatePhoto(indexOfExisting);
            }
        }

        private void ResetCurrentPhotoIndex()
        {
            CurrentPhotoIndex = -1;
        }

        private void LoadCurrentPhotoDescription()
        {
            // Example: with records A, B (flagged) and C and an index of 1, the unflagged records
            // are A and C, so C's description is used. An index of 2 or -1 makes the description
            // empty.
            if (CurrentPhotoIndex >= 0 && _PhotoRecords.Count(x => !x.ShouldDelete) > CurrentPhotoIndex)
                CurrentPhotoDescription = _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(CurrentPhotoIndex).Description;
            else CurrentPhotoDescription = string.Empty;
        }

        private void AddPhotos(IEnumerable<byte[]> enumerable)
        {
            // Each new image gets id "0" and the current description, and goes at the end of
            // _PhotoRecords.
            enumerable.ForEach(x => _PhotoRecords.Add(new Photo { PictureId = "0", PhotoBytes = x, Description = CurrentPhotoDescription }));
            ResetCurrentPhotoIndex();
        }

        private void DeletePhoto(int indexOfRemove)
        {
            // Flagging keeps the record so that SavePhotos can delete it on the service. An index
            // beyond the unflagged records is ignored.
            if (_PhotoRecords.Count(x => !x.ShouldDelete) > indexOfRemove)
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfRemove).ShouldDelete = true;

            ResetCurrentPhotoIndex();
        }

        private void UpdatePhoto(int indexOfExisting)
        {
            if (_PhotoRecords.Count(x => !x.ShouldDelete) > indexOfExisting)
            {
                // When the Replace event arrives, Photos already holds the new image at this
                // position, so the image and the current description are copied to the record.
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfExisting).Description = CurrentPhotoDescription;
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfExisting).PhotoBytes = Photos[indexOfExisting];
            }

            ResetCurrentPhotoIndex();
        }

        private Task<bool> ConfirmPhotoDelete()
        {
            return _DialogService.DisplayYesNoAlert(AppResources.AlertTitleDeletePhoto, AppResources.AlertMessageDeletePhoto, AppResources.DialogYes, AppResources.DialogNo);
        }
    }
}
