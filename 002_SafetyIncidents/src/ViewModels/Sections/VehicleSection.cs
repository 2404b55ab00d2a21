/*
 * Holds the vehicle details of a vehicle incident: drop-down choices, speed, damage details and
 * photos, bound to a view and checked by rules registered in the constructor. Load fetches the
 * five option lists and the photo list from the REST service concurrently, then copies speed and
 * damage description from the incident; any option the service flags Selected becomes the current
 * choice. While the user edits, changes to Photos are mirrored into _PhotoRecords, which keeps
 * per-photo ids, descriptions, bytes and delete flags. Unload writes the fields back to the
 * incident, then sends the incident update and the photo changes together, alerting on failure.
 */
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace SafetyIncidents.ViewModels.Sections
{
    /// <summary>
    /// Passing itself as the base's type argument lets the validation rules be lambdas over a
    /// VehicleSection, as LoadValidationRules uses them.
    /// </summary>
    public class VehicleSection : ValidatingSectionBase<VehicleSection>
    {
        private readonly IVariables _Variables;
        private DropDownListItem _SelectedVehicleType;
        private DropDownListItem _SelectedDirection;
        private DropDownListItem _SelectedIntention;
        private string _Speed;
        private DropDownListItem _SelectedVehicleDamage;
        private string _DamageDescription;
        private DropDownListItem _SelectedDamageEstimate;
        /// <summary>
        /// True only while LoadPhotos adds server photos, so Photos_CollectionChanged does not
        /// record them as new uploads.
        /// </summary>
        private bool _IsLoadingPhotos;
        private readonly IDialogService _DialogService;
        private string _CurrentPhotoDescription;
        /// <summary>
        /// -1 means no photo is current; otherwise it indexes Photos, which is the same index into
        /// the records not flagged ShouldDelete.
        /// </summary>
        private int _CurrentPhotoIndex;

        /// <summary>
        /// Parallel to Photos: flagged records stay here until Unload so their deletion can be
        /// sent, and the unflagged records, in order, match Photos one to one. Example: records A,
        /// B (flagged), C with Photos holding the bytes of A and C, so Photos index 1 is C.
        /// </summary>
        private List<Photo> _PhotoRecords = new List<Photo>();

        public override int SortOrder => 30;

        public override string Title => AppResources.LblTitleYourVehicle;

        public override VehicleSection Section => this;

        public ObservableCollection<DropDownListItem> VehicleTypes { get; }

        public DropDownListItem SelectedVehicleType
        {
            get => _SelectedVehicleType;
            set => SetProperty(ref _SelectedVehicleType, value);
        }

        public ObservableCollection<DropDownListItem> Directions { get; }

        public DropDownListItem SelectedDirection
        {
            get => _SelectedDirection;
            set => SetProperty(ref _SelectedDirection, value);
        }

        public ObservableCollection<DropDownListItem> Intentions { get; }

        public DropDownListItem SelectedIntention
        {
            get => _SelectedIntention;
            set => SetProperty(ref _SelectedIntention, value);
        }

        public string Speed
        {
            get => _Speed;
            set => SetProperty(ref _Speed, value);
        }

        public ObservableCollection<DropDownListItem> VehicleDamages { get; }

        public DropDownListItem SelectedVehicleDamage
        {
            get => _SelectedVehicleDamage;
            set => SetProperty(ref _SelectedVehicleDamage, value);
        }

        public string DamageDescription
        {
            get => _DamageDescription;
            set => SetProperty(ref _DamageDescription, value);
        }

        public ObservableCollection<DropDownListItem> DamageEstimates { get; }

        public DropDownListItem SelectedDamageEstimate
        {
            get => _SelectedDamageEstimate;
            set => SetProperty(ref _SelectedDamageEstimate, value);
        }

        /// <summary>
        /// Image bytes shown to the user; every Add, Remove or Replace on it is mirrored into
        /// _PhotoRecords by Photos_CollectionChanged.
        /// </summary>
        public ObservableCollection<byte[]> Photos { get; }

        /// <summary>
        /// Exposes the delete prompt as a delegate; its task resolves to the user's Yes or No
        /// answer.
        /// </summary>
        public Func<Task<bool>> ConfirmPhotoDeleteFunc => ConfirmPhotoDelete;

        public string CurrentPhotoDescription
        {
            get => _CurrentPhotoDescription;
            set => SetProperty(ref _CurrentPhotoDescription, value);
        }

        public int CurrentPhotoIndex
        {
            get => _CurrentPhotoIndex;
            set => SetProperty(ref _CurrentPhotoIndex, value);
        }

        public VehicleSection(Incident incident, 
                              AccountSettings accountSettings, 
                              IRestService restService,
                              IDialogService dialogService)
            : base(incident, accountSettings, restService)
        {
            // Supplies SelectedApp, which decides whether option names are looked up in the
            // resources.
            _Variables = Locator.Current.GetService<IVariables>();
            
            VehicleTypes = new ObservableCollection<DropDownListItem>();
            Directions = new ObservableCollection<DropDownListItem>();
            Intentions = new ObservableCollection<DropDownListItem>();
            VehicleDamages = new ObservableCollection<DropDownListItem>();
            DamageEstimates = new ObservableCollection<DropDownListItem>();

            Photos = new ObservableCollection<byte[]>();
            // Subscribed before any load; LoadPhotos mutes the handler through _IsLoadingPhotos
            // while it fills the collection.
            Photos.CollectionChanged += Photos_CollectionChanged;

            LoadValidationRules();

            // A null dialog service, as the three-argument constructor passes, falls back to the
            // one registered with Splat's Locator.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }

        public VehicleSection(Incident incident,
                              AccountSettings accountSettings,
                              IRestService restService)
            : this(incident, accountSettings, restService, null)
        {
        }

        /// <summary>
        /// Moving to another photo refreshes the shown description from that photo's record.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(CurrentPhotoIndex))
                LoadCurrentPhotoDescription();
        }

        public override bool AppliesTo(IncidentType type) => type == IncidentType.Vehicle;

        public override async Task Load()
        {
            // The six loads run concurrently; each list loader returns early when its collection
            // is already filled, so a repeated Load keeps those lists and their selections, while
            // photos are always cleared and fetched again.
            await Task.WhenAll(
                LoadVehicleTypes(),
                LoadDirections(),
                LoadIntentions(),
                LoadVehicleDamages(),
                LoadDamageEstimates(),
                LoadPhotos());

            // Only speed and damage description come from the incident; the drop-down selections
            // come from the service's Selected flags.
            LoadValuesFromIncident();
        }

        public override async Task Unload()
        {
            // Must run before Save, whose update message is taken from Incident.
            SetValuesBackToIncident();

            // The incident update and the photo sync run concurrently. A failed incident update and a
            // failed photo are each shown in an alert.
            await Task.WhenAll(
                Save(),
                SavePhotos());
        }

        private async Task Save()
        {
            // Converted by the message type's explicit cast operator into what UpdateIncident
            // takes.
            var message = (UpdateIncidentVehicleMessage)Incident;

            var error = await TryToUpdateIncidentInService(message);
            // Null means the call threw; a non-blank string is the service's error text and
            // becomes the alert body; an empty or blank string counts as success.
            if (error == null || !string.IsNullOrWhiteSpace(error))
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, error, AppResources.DialogOK);
        }

        private void SetValuesBackToIncident()
        {
            Incident.VehicleSpeed = Speed.ToString();
            Incident.VehicleDamageDescription = DamageDescription;
            Incident.DriverHeadingId = SelectedDirection.Value;
            Incident.DriverIntentionId = SelectedIntention.Value;
            Incident.VehicleDamageEstimateId = SelectedDamageEstimate.Value;
            // Vehicle damage has no validation rule, so it may be unselected and is then stored as
            // an empty id; the other selections and Speed are covered by rules in
            // LoadValidationRules.
            Incident.VehicleDamageId = SelectedVehicleDamage?.Value ?? string.Empty;
            Incident.VehicleTypeId = SelectedVehicleType.Value;
        }

        private async Task SavePhotos()
        {
            // With no loaded or added photos there is nothing to sync and no call is made.
            if (_PhotoRecords.Count == 0)
                return;

            var saved = true;
            // The &= does not short-circuit, so every record is still attempted after an earlier
            // one fails.
            foreach (var picture in _PhotoRecords)
            {
                // A flagged record is deleted on the server even when it is new; its failure is
                // ignored when PictureId is "0". Records neither flagged nor carrying PhotoBytes
                // are left untouched.
                if (picture.ShouldDelete)
                    saved &= await TryToDeletePhotoInTheService(picture) || picture.PictureId == "0";
                else if (picture.PhotoBytes != null)
                    saved &= await TryToUpdatePhotoInTheService(picture);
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
                // Sent under the record's PictureId, so a photo added in this session goes with
                // "0".
                return await RestService.UpdatePhoto(Incident.IncidentId, photo.PictureId, 
                    photo.Description, photo.PhotoBytes, PhotoType.Vehicle);
            }
            catch
            {
                // Any exception counts as a failed upload, which SavePhotos folds into its single
                // alert.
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

        private async Task<string> TryToUpdateIncidentInService(UpdateIncidentVehicleMessage message)
        {
            try
            {
                return await RestService.UpdateIncident(message);
            }
            catch
            {
                // Null, unlike any string the service returns, tells Save the call threw; the
                // alert then has no message text.
                return null;
            }
        }

        private void LoadValidationRules()
        {
            // Vehicle damage and damage description get no rule, so both may be left empty.
            Rules.Add(nameof(SelectedVehicleType), AppResources.TxtValidationVehicleType,
                x => x.SelectedVehicleType != null);

            Rules.Add(nameof(SelectedDirection), AppResources.TxtValidationDirection,
                x => x.SelectedDirection != null);

            Rules.Add(nameof(SelectedIntention), AppResources.TxtValidationIntention,
                x => x.SelectedIntention != null);

            Rules.Add(nameof(Speed), AppResources.TxtValidationVehicleSpeed,
                x => int.TryParse(x.Speed, out int speed) && speed >= 0);

            Rules.Add(nameof(SelectedDamageEstimate), AppResources.TxtValidationDamageEstimate,
                x => x.SelectedDamageEstimate != null);
        }

        private void LoadValuesFromIncident()
        {
            // Speed is taken only if it parses as an int and is stored normalized, e.g. " 045"
            // becomes "45"; otherwise the current Speed stays as it is.
            if (int.TryParse(Incident?.VehicleSpeed, out int speed))
                Speed = speed.ToString();

            DamageDescription = Incident?.VehicleDamageDescription;
        }

        private async Task LoadVehicleTypes()
        {
            // Filled once per section instance; a later Load keeps the list and the selection made
            // on it.
            if (VehicleTypes.Count > 0)
                return;

            var vehicleTypes = await TryToGetVehicleTypesFromTheService();

            // A failed call or an empty result leaves the drop-down empty with nothing selected.
            if (vehicleTypes == null || vehicleTypes.Count == 0)
                return;

            foreach (var vehicleType in vehicleTypes)
            {
                // When SelectedApp is 2 the name is translated through the resources; damage
                // estimates are the only list that never is.
                var item = new DropDownListItem
                {
                    Value = vehicleType.VehicleTypeId,
                    Text = _Variables.SelectedApp == 2 ? GetKeyValueFromResource(vehicleType.Name) : vehicleType.Name,
                };

                VehicleTypes.Add(item);
                    
                // If several items are flagged, the last one flagged becomes the selection.
                if (vehicleType.Selected)
                    SelectedVehicleType = item;
            }
        }
        
        private string GetKeyValueFromResource(string text)
        {
            // The key is the name with whitespace, '+' and every character from '"' to '/' (quote,
            // '#', '$', '%', '&', apostrophe, parentheses, '*', ',', '-', '.', '/') removed, e.g.
            // "Pick-up Truck" becomes "PickupTruck"; each regex call has a 2 ms timeout. With no
            // non-empty resource for that key, the name is returned unchanged.
            if (!string.IsNullOrEmpty(AppResources.ResourceManager.GetString(Regex.Replace(text, @"[\""-/\s+]", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)))))
                return AppResources.ResourceManager.GetString(Regex.Replace(text,@"[\""-/\s+]", "",RegexOptions.None, TimeSpan.FromMilliseconds(2)));
            
            return text;
        }

        private async Task<List<VehicleType>> TryToGetVehicleTypesFromTheService()
        {
            try
            {
                return await RestService.GetVehicleTypes(Incident.IncidentId);
            }
            catch
            {
                // Null makes LoadVehicleTypes leave its list empty rather than fail the whole
                // Load.
                return null;
            }
        }

        private async Task LoadDirections()
        {
            // As with vehicle types, a filled list is not fetched again.
            if (Directions.Count > 0)
                return;

            var vehicleHeadings = await TryToGetVehicleHeadingsFromTheService();

            if (vehicleHeadings == null || vehicleHeadings.Count == 0)
                return;

            foreach (var vehicleHeading in vehicleHeadings)
            {
                var item = new DropDownListItem
                {
                    Value = vehicleHeading.VehicleHeadingId,
                    Text = _Variables.SelectedApp == 2 ? GetKeyValueFromResource(vehicleHeading.Name) : vehicleHeading.Name,
                };

                Directions.Add(item);

                if (vehicleHeading.Selected)
                    SelectedDirection = item;
            }
        }

        private async Task<List<VehicleHeading>> TryToGetVehicleHeadingsFromTheService()
        {
            try
            {
                return await RestService.GetVehicleHeadings(Incident.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        private async Task LoadIntentions()
        {
            if (Intentions.Count > 0)
                return;

            var vehicleIntentions = await TryToGetVehicleIntentionsFromTheService();

            if (vehicleIntentions == null || vehicleIntentions.Count == 0)
                return;

            foreach (var vehicleIntention in vehicleIntentions)
            {
                var item = new DropDownListItem
                {
                    Value = vehicleIntention.VehicleIntentionId,
                    Text = _Variables.SelectedApp == 2 ? GetKeyValueFromResource(vehicleIntention.Name) : vehicleIntention.Name,
                };

                Intentions.Add(item);

                if (vehicleIntention.Selected)
                    SelectedIntention = item;
            }
        }

        private async Task<List<VehicleIntention>> TryToGetVehicleIntentionsFromTheService()
        {
            try
            {
                return await RestService.GetVehicleIntentions(Incident.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        private async Task LoadVehicleDamages()
        {
            if (VehicleDamages.Count > 0)
                return;

            var vehicleDamages = await TryToGetVehicleDamagesFromTheService();

            if (vehicleDamages == null || vehicleDamages.Count == 0)
                return;

            foreach (var vehicleDamage in vehicleDamages)
            {
                var item = new DropDownListItem
                {
                    Value = vehicleDamage.VehicleDamageId,
                    Text = _Variables.SelectedApp == 2 ? GetKeyValueFromResource(vehicleDamage.Name) : vehicleDamage.Name
                };

                VehicleDamages.Add(item);

                if (vehicleDamage.Selected)
                    SelectedVehicleDamage = item;
            }
        }

        private async Task<List<VehicleDamage>> TryToGetVehicleDamagesFromTheService()
        {
            try
            {
                return await RestService.GetVehicleDamages(Incident.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        private async Task LoadDamageEstimates()
        {
            if (DamageEstimates.Count > 0)
                return;

            var damageEstimates = await TryToGetDamageEstimatesFromTheService();

            if (damageEstimates == null || damageEstimates.Count == 0)
                return;

            foreach (var damageEstimate in damageEstimates)
            {
                // Estimate names are shown as the service sends them, with no resource lookup.
                var item = new DropDownListItem
                {
                    Value = damageEstimate.DamageEstimateId,
                    Text = damageEstimate.Name
                };

                DamageEstimates.Add(item);

                if (damageEstimate.Selected)
                    SelectedDamageEstimate = item;
            }
        }

        private async Task<List<DamageEstimate>> TryToGetDamageEstimatesFromTheService()
        {
            try
            {
                return await RestService.GetDamageEstimates(Incident.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        private async Task LoadPhotos()
        {
            // Both lists are cleared first, so a failed fetch leaves no photos and no pending
            // changes; Clear raises a Reset event, which Photos_CollectionChanged ignores.
            _PhotoRecords.Clear();
            Photos.Clear();

            var photos = await TryToGetPhotosFromTheService();

            if (photos == null || photos.Count == 0)
                return;

            // Set only once there are photos to add, so the Add events below are not taken as new
            // photos.
            _IsLoadingPhotos = true;

            foreach (var photo in photos)
            {
                var bytes = await TryToGetPhotoBytes(photo);

                // A photo whose bytes cannot be fetched is left out of both lists, so their
                // indexes stay aligned.
                if (bytes != null)
                {
                    _PhotoRecords.Add(photo);
                    Photos.Add(bytes);
                }
            }

            // Index -1 means no photo is current, which clears the shown description.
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
                return await RestService.GetPhotos(Incident.IncidentId, PhotoType.Vehicle);
            }
            catch
            {
                return null;
            }
        }

        private void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_IsLoadingPhotos)
                return;

            // Only Add, Remove and Replace are mirrored; for Remove and Replace, OldStartingIndex
            // is a Photos index, which the handlers map onto the unflagged records.
            if (e.Action == NotifyCollectionChangedAction.Add)
                AddPhotos(e.NewItems.Cast<byte[]>());
            else if (e.Action == NotifyCollectionChangedAction.Remove)
                DeletePhoto(e.OldStartingIndex);
            else if (e.Action == NotifyCollectionChangedAction.Replace)
                UpdatePhoto(e.OldStartingIndex);
        }

        private void ResetCurrentPhotoIndex()
        {
            CurrentPhotoIndex = -1;
        }

        private void LoadCurrentPhotoDescription()
        {
            // The index counts only records not flagged for deletion, matching Photos; -1 or an
            // index past the end gives an empty description.
            if (CurrentPhotoIndex >= 0 &&
                _PhotoRecords.Where(x => !x.ShouldDelete).Count() > CurrentPhotoIndex)
            {
                CurrentPhotoDescription = _PhotoRecords
                    .Where(x => !x.ShouldDelete)
                    .ElementAt(CurrentPhotoIndex)
                    .Description;
            }
            else
            {
                CurrentPhotoDescription = string.Empty;
            }
        }

        private void AddPhotos(IEnumerable<byte[]> enumerable)
        {
            // Each new record gets PictureId "0", the value SavePhotos checks for photos never
            // sent, plus the description being typed at that moment.
            enumerable.ForEach(x => _PhotoRecords.Add(new Photo
            {
                PictureId = "0",
                PhotoBytes = x,
                Description = CurrentPhotoDescription
            }));

            ResetCurrentPhotoIndex();
        }

        private void DeletePhoto(int indexOfRemove)
        {
            // The record is flagged, not removed, so SavePhotos can delete it on the server.
            // Example: records A, B (flagged), C and Photos index 1 removed: the unflagged
            // sequence is A, C, so C is flagged.
            if (_PhotoRecords.Where(x => !x.ShouldDelete).Count() > indexOfRemove)
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfRemove).ShouldDelete = true;

            ResetCurrentPhotoIndex();
        }

        private void UpdatePhoto(int indexOfExisting)
        {
            if (_PhotoRecords.Where(x => !x.ShouldDelete).Count() > indexOfExisting)
            {
                // Replacing a photo stores the new bytes and the current description on its
                // record, so SavePhotos uploads it under the same PictureId.
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfExisting).Description = CurrentPhotoDescription;
                _PhotoRecords.Where(x => !x.ShouldDelete).ElementAt(indexOfExisting).PhotoBytes = Photos[indexOfExisting];
            }

            ResetCurrentPhotoIndex();
        }

        private Task<bool> ConfirmPhotoDelete()
        {
            // Resolves to true or false from the user's answer to the Yes/No prompt.
            return _DialogService.DisplayYesNoAlert(
                AppResources.AlertTitleDeletePhoto,
                AppResources.AlertMessageDeletePhoto,
                AppResources.DialogYes,
                AppResources.DialogNo);
        }
    }
}
