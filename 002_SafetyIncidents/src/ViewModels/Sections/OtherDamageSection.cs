/*
 * Keeps the other-damage part of a vehicle incident: the property damage description and a set of
 * photos. Load copies the description from the incident and downloads the photos. Unload writes
 * the description back and sends both the incident and the photo changes to the rest service. The
 * view edits Photos, a list of image bytes, and each change event is mirrored onto _PhotoRecords,
 * which keeps removed photos flagged rather than dropped, so position n in Photos matches the n-th
 * unflagged record. Each change of CurrentPhotoIndex reloads CurrentPhotoDescription, and a new or
 * replaced photo takes the description current at that moment.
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
    public class OtherDamageSection: SectionBase
    {
        /// <summary>
        /// Holds one record per downloaded or added photo, in Photos order once flagged records are
        /// skipped. A removed photo stays here with ShouldDelete set until SavePhotos runs.
        /// </summary>
        private List<Photo> _PhotoRecords = new List<Photo>();
        private string _PropertyDamageDescription;
        /// <summary>
        /// True only while LoadPhotos fills Photos, so that Photos_CollectionChanged does not take
        /// those additions as new photos.
        /// </summary>
        private bool _IsLoadingPhotos;
        private readonly IDialogService _DialogService;
        private string _CurrentPhotoDescription;
        private int _CurrentPhotoIndex;

        public override int SortOrder { get { return 35; } }
        public override string Title { get { return AppResources.LblTitleOtherDamage; } }
        public string PropertyDamageDescription { get { return _PropertyDamageDescription; } set { SetProperty(ref _PropertyDamageDescription, value); } }

        public ObservableCollection<byte[]> Photos { get; }

        /// <summary>
        /// Exposes the yes/no delete dialog as a delegate that a bound view can call and await.
        /// </summary>
        public Func<Task<bool>> ConfirmPhotoDeleteFunc => ConfirmPhotoDelete;
        public string CurrentPhotoDescription { get => _CurrentPhotoDescription; set => SetProperty(ref _CurrentPhotoDescription, value); }
        public int CurrentPhotoIndex { get => _CurrentPhotoIndex; set => SetProperty(ref _CurrentPhotoIndex, value); }

        public OtherDamageSection(Incident incident, AccountSettings accountSettings, IRestService restService, IDialogService dialogService)
            : base(incident, accountSettings, restService)
        {
            Photos = new ObservableCollection<byte[]>();
            Photos.CollectionChanged += Photos_CollectionChanged;
            // With no dialog service passed in, one is taken from the Splat locator; the
            // three-argument constructor, which SectionFactory uses, always passes none.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }

        public OtherDamageSection(Incident incident, AccountSettings accountSettings, IRestService restService)
            : this(incident, accountSettings, restService, null)
        { }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            // Every change of the index, including the reset to -1, refreshes
            // CurrentPhotoDescription so that it follows the selected photo.
            if (propertyName == nameof(CurrentPhotoIndex))
                LoadCurrentPhotoDescription();
        }

        public override bool AppliesTo(IncidentType type)
        {
            return type == IncidentType.Vehicle;
        }

        public override async Task Load()
        {
            LoadValuesFromIncident();
            await LoadPhotos();
        }

        public override async Task Unload()
        {
            // The description is copied back before Save casts the incident, so the update carries
            // the edited text.
            SetValuesBackToIncident();
            // The incident update and the photo uploads run at the same time; each catches its own
            // failure, so one does not stop the other. A failed incident update or photo is shown in an alert.
            await Task.WhenAll(Save(), SavePhotos());
        }

        private void SetValuesBackToIncident()
        {
            Incident.PropertyDamageDescription = PropertyDamageDescription;
        }

        private void LoadValuesFromIncident()
        {
            PropertyDamageDescription = Incident.PropertyDamageDescription;
        }

        private async Task Save()
        {
            var message = (UpdateIncidentVehicleMessage)Incident;

            var error = await TryToUpdateIncidentInService(message);
            // A null reply means the call threw, and a non-blank reply is the service's error
            // text. Only an empty or blank reply counts as success; the alert shows that text.
            if (error == null || !string.IsNullOrWhiteSpace(error))
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, error, AppResources.DialogOK);
        }

        private async Task SavePhotos()
        {
            // With no records, nothing is sent and no alert can appear.
            if (_PhotoRecords.Count == 0) return;

            var saved = true;
            // Because &= evaluates its right side every time, each record is tried even after an
            // earlier failure. For example, if the second of three uploads fails, the third still
            // runs and saved ends false.
            foreach (var photo in _PhotoRecords)
            {
                // For a flagged record the service delete is always called; the "0" check only
                // decides whether its failure counts. A record that is neither flagged nor holding
                // bytes is not sent.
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
                return await RestService.UpdatePhoto(Incident.IncidentId, photo.PictureId, photo.Description, photo.PhotoBytes, PhotoType.OtherDamage);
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
            // Both lists are emptied first so that they start aligned. Clear raises a Reset event,
            // which matches no branch in Photos_CollectionChanged.
            _PhotoRecords.Clear();
            Photos.Clear();

            var photosFromService = await TryToGetPhotosFromTheService();

            // When the fetch throws or returns nothing, both lists stay empty and
            // CurrentPhotoIndex is not reset.
            if (photosFromService == null || photosFromService.Count == 0)
                return;

            _IsLoadingPhotos = true;

            foreach (var photo in photosFromService)
            {
                var bytes = await TryToGetBytesFromAPhoto(photo);
                
                // A photo whose bytes cannot be fetched is left out of both lists, which keeps
                // their positions matched.
                if (bytes == null) 
                    continue;
                
                _PhotoRecords.Add(photo);
                Photos.Add(bytes);
            }

            // -1 means no photo is selected; if the index actually changes, OnPropertyChanged
            // clears the description.
            ResetCurrentPhotoIndex();

            _IsLoadingPhotos = false;
        }

        private async Task<byte[]> TryToGetBytesFromAPhoto(Photo photo)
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
                return await RestService.GetPhotos(Incident.IncidentId, PhotoType.OtherDamage);
            }
            catch
            {
                return null;
            }
        }

        private void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made by LoadPhotos are ignored. Move and Reset fall through every branch and
            // change no record.
            if (_IsLoadingPhotos) return;
            
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AddPhotos(e.NewItems.Cast<byte[]>());
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The removed position counts only the photos still shown, which is why
                // DeletePhoto indexes the unflagged records.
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
            // Example: with records A, B (flagged) and C and an index of 1, the visible records
            // are A and C, so C's description is used. An index of -1 or 2 gives an empty string.
            if (CurrentPhotoIndex >= 0 && _PhotoRecords.Count(x => !x.ShouldDelete) > CurrentPhotoIndex)
                CurrentPhotoDescription = _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(CurrentPhotoIndex).Description;
            else CurrentPhotoDescription = string.Empty;
        }

        private void AddPhotos(IEnumerable<byte[]> enumerable)
        {
            // New records get PictureId "0", the id SavePhotos then passes to UpdatePhoto, and are
            // appended to the end of _PhotoRecords.
            enumerable.ForEach(x => _PhotoRecords.Add(new Photo { PictureId = "0", PhotoBytes = x, Description = CurrentPhotoDescription }));
            ResetCurrentPhotoIndex();
        }

        private void DeletePhoto(int indexOfRemove)
        {
            // The record is flagged rather than removed, so that SavePhotos can delete it on the
            // service. A position past the visible records is ignored.
            if (_PhotoRecords.Count(x => !x.ShouldDelete) > indexOfRemove)
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfRemove).ShouldDelete = true;

            ResetCurrentPhotoIndex();
        }

        private void UpdatePhoto(int indexOfExisting)
        {
            // When the Replace event arrives, Photos already holds the new image at this position,
            // so the image and the current description are copied to the matching record.
            if (_PhotoRecords.Count(x => !x.ShouldDelete) > indexOfExisting)
            {
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfExisting).Description = CurrentPhotoDescription;
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfExisting).PhotoBytes = Photos[indexOfExisting];
            }

            ResetCurrentPhotoIndex();
        }

        private Task<bool> ConfirmPhotoDelete()
        {
            return _DialogService.DisplayYesNoAlert(AppResources.AlertTitleDeletePhoto, AppResources.AlertMessageDeletePhoto, AppResources.DialogYes, AppResources.DialogNo);
        }

        private async Task<string> TryToUpdateIncidentInService(UpdateIncidentVehicleMessage message)
        {
            try
            {
                return await RestService.UpdateIncident(message);
            }
            catch
            {
                // A thrown call yields null, and Save reports that with an alert.
                return null;
            }
        }
    }
}
