/*
 * Edits one inspection observation held in the static PassedSelectedItem: its negative or positive
 * type, text, severity, contributing factor, responsible parties and photos. OnPageAppearing fills
 * the pickers and copies the item into bound properties once, and the commands write the edits
 * back. Saves and deletes go to the server over HTTP when _Variables.JobStat is "online" and are
 * then written to the local database too; otherwise only local tables change, through SQL built
 * from strings with SqlText and SqlNumber. Image bytes added to Photos are saved one by one, and a
 * 3-second throttle on the same collection then reloads the photo list. The responsible-party
 * panels share AvailableSubContractorList, which ShowSelectedRPs fills and the add-new flow reads.
 */
using Newtonsoft.Json;
using Sri.Xamarin.Models.Enums;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyInspection.ViewModels {
    using System;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using Splat;
    using Models;
    using Services;
    using Services.Dialogs;
    using Services.Routing;
    using Sri.Xamarin.Models;
    using SafetyReports.Resources; //Needed for text translation

    public class InspectObservationViewModel : BaseViewModel {
        #region [  Private Fields  ]

        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        /// <summary>
        /// Set at the end of the first OnPageAppearing. Until then Collection_ItemAdded and
        /// UpdateFromDatabase ignore changes to Photos, and the one-time loading runs on each
        /// appearance.
        /// </summary>
        private bool _initialLoad;
        /// <summary>
        /// Read and cleared by OnPageAppearing, which then reloads the photo list. It is public and
        /// static, so it can be set without a reference to this instance.
        /// </summary>
        public static bool reloadPhotos;
        /// <summary>
        /// Snapshot of _Variables.CurrentSubContractors taken by ShowSelectedRPs, with entries
        /// split on "^" and each entry "id~name". LoadNewRPs and AddNewRPs read it, so they see the
        /// list as of the last ShowSelectedRPs call.
        /// </summary>
        private string AvailableSubContractorList = "";
        /// <summary>
        /// Copy of PassedSelectedItem.scl, a comma-separated list of party ids used to decide which
        /// rows start checked.
        /// </summary>
        private string SelectedSubContractorList = "";
        private bool _MainStackIsVisible = true;
        private bool _IsNegativeObservation = true;
        private RadioButtonListItem _SelectedObservationType;
        private string _DescribeObservation = "";
        private string _EnterRecommendation = "";
        private bool _ImmediatelyCorrectedCb;
        private string _SevertyRatingHeader = "";
        private DropDownListItem _SelectedSeverityRating;
        private string _ContributingFactorHeader = "";
        private DropDownListItem _SelectedContributingFactor;
        private bool _RPsIsVisible = true;
        private string _AddRPText = AppResources.LblResponsibleParty;
        private bool _AutoCropPhotos = false;
        private string _CurrentPhotoDescription;
        /// <summary>
        /// True while LoadPhotos clears and refills the lists, so Collection_ItemAdded and
        /// UpdateFromDatabase leave those changes alone.
        /// </summary>
        private bool _IsLoadingPhotos;
        private string _PhotoListHeight = "0";
        /// <summary>
        /// Set when added photos start saving and cleared by UpdateFromDatabase; the throttled
        /// reload does nothing unless it is set.
        /// </summary>
        private bool _IsSavingPhotos;
        /// <summary>
        /// 6 by default. OnPageAppearing lowers it to 1 for an item whose scid is "0" and ii is
        /// "-1", and the save methods restore 6 once those keys change.
        /// </summary>
        private int _MaxNumberOfImages = 6;
        private bool _IsCreatingObs;
        private ObservableCollection<byte[]> _Photos;
        /// <summary>
        /// Second subscription to Photos.CollectionChanged, throttled so that only the last change
        /// in a burst reaches UpdateFromDatabase, after 3 seconds without further changes.
        /// </summary>
        private IObservable<EventPattern<NotifyCollectionChangedEventArgs>> _ItemAddedObservable;
        private Photo _SelectedPhoto;
        private String _PhotoPickerErrorMessage = "";
        private bool _PhotoPickerEnabled = true;
        private bool _PhotoPickerLabel;
        private bool _RPStackOneIsVisible = false;
        private string _RPSearch = "";
        private bool _RPStackTwoIsVisible = false;
        private string _AddNewRPSearch;
        #endregion
        #region Public Properties

        /// <summary>
        /// Set before navigating here. Every load and save reads and writes its fields in place, so
        /// the edits stay on that object.
        /// </summary>
        public static jobobs PassedSelectedItem { get; set; }
        /// <summary>
        /// UpdateInspection refills it with only PassedSelectedItem so that TryToUpdateObs can send
        /// the item as a JSON array.
        /// </summary>
        public ObservableCollection<jobobs> Observations { get; }
        public Command AddRPCommand { get; }
        public Command UpdatCommand { get; }
        public Command DeleteCommand { get; }
        public Command CancelInspectionCommand { get; }
        public Command AddMoreRPsCommand { get; }
        public Command SearchRPsCommand { get; }
        public Command AcceptRPsCommand { get; }
        public Command CancelRPsCommand { get; }
        public Command AddNewRPSearchCommand { get; }
        public Command AddNewRPsCommand { get; }
        public ObservableCollection<CheckboxListItem> RPList { get; }
        public ObservableCollection<CheckboxListItem> AddNewRPList { get; }
        public ObservableCollection<RadioButtonListItem> ObservationType { get; }
        public ObservableCollection<DropDownListItem> SeverityRatingList { get; }
        public ObservableCollection<DropDownListItem> ContributingFactorList { get; }
        /// <summary>
        /// Replaced by TryToGetSubCatPhotos on each online load. LoadPhotos then changes each
        /// item's file and ii in place.
        /// </summary>
        public List<Photo> CurrentJobPhotos { get; set; } = new List<Photo>();
        /// <summary>
        /// The photo list the page shows. LoadPhotos clears and refills it in both modes.
        /// </summary>
        public ObservableCollection<Photo> PhotosForDisplay { get; }
        public CheckboxColor CheckboxColor { get; set; }
        /// <summary>
        /// One of three panels: the main form, the party picker (RPStackOneIsVisible) and the
        /// add-new-party list (RPStackTwoIsVisible). The party methods switch between them.
        /// </summary>
        public bool MainStackIsVisible {
            get => _MainStackIsVisible;
            set => this.SetProperty(ref _MainStackIsVisible, value);
        }
        public bool IsNegativeObservation {
            get => _IsNegativeObservation;
            set => this.SetProperty(ref _IsNegativeObservation, value);
        }

        public RadioButtonListItem SelectedObservationType {
            get => _SelectedObservationType;
            set => this.SetProperty(ref _SelectedObservationType, value);
        }

        public string DescribeObservation {
            get => _DescribeObservation;
            set => this.SetProperty(ref _DescribeObservation, value);
        }

        public string EnterRecommendation {
            get => _EnterRecommendation;
            set => this.SetProperty(ref _EnterRecommendation, value);
        }

        public bool ImmediatelyCorrectedCb {
            get => _ImmediatelyCorrectedCb;
            set => this.SetProperty(ref _ImmediatelyCorrectedCb, value);
        }

        public string SevertyRatingHeader {
            get => _SevertyRatingHeader;
            set => this.SetProperty(ref _SevertyRatingHeader, value);
        }

        public DropDownListItem SelectedSeverityRating {
            get => _SelectedSeverityRating;
            set => this.SetProperty(ref _SelectedSeverityRating, value);
        }

        public string ContributingFactorHeader {
            get => _ContributingFactorHeader;
            set => this.SetProperty(ref _ContributingFactorHeader, value);
        }

        public DropDownListItem SelectedContributingFactor {
            get => _SelectedContributingFactor;
            set => this.SetProperty(ref _SelectedContributingFactor, value);
        }

        public bool RPsIsVisible {
            get => _RPsIsVisible;
            set => this.SetProperty(ref _RPsIsVisible, value);
        }

        public string AddRPText {
            get => _AddRPText;
            set => this.SetProperty(ref _AddRPText, value);
        }

        public bool AutoCropPhotos {
            get => _AutoCropPhotos;
            set => this.SetProperty(ref _AutoCropPhotos, value);
        }

        public string CurrentPhotoDescription {
            get => _CurrentPhotoDescription;
            set => this.SetProperty(ref _CurrentPhotoDescription, value);
        }

        /// <summary>
        /// Height as a string, 50 per photo plus one extra row of 50, computed at the end of
        /// LoadPhotos.
        /// </summary>
        public string PhotoListHeight {
            get => _PhotoListHeight;
            set => this.SetProperty(ref _PhotoListHeight, value);
        }

        public int MaxNumberOfImages {
            get => _MaxNumberOfImages;
            set => this.SetProperty(ref _MaxNumberOfImages, value);
        }

        /// <summary>
        /// Byte arrays added to this collection are saved through Collection_ItemAdded. Both
        /// handlers are attached to the collection that the constructor creates.
        /// </summary>
        public ObservableCollection<byte[]> Photos {
            get => _Photos;
            set => this.SetProperty(ref _Photos, value);
        }

        public Photo SelectedPhoto {
            get => _SelectedPhoto;
            set => this.SetProperty(ref _SelectedPhoto, value);
        }

        public string PhotoPickerErrorMessage {
            get => _PhotoPickerErrorMessage;
            set => this.SetProperty(ref _PhotoPickerErrorMessage, value);
        }

        public bool PhotoPickerEnabled {
            get => _PhotoPickerEnabled;
            set => this.SetProperty(ref _PhotoPickerEnabled, value);
        }

        /// <summary>
        /// Set true together with disabling the picker when _Variables.PhotoGalleryEnabled is
        /// false.
        /// </summary>
        public bool PhotoPickerLabel {
            get => _PhotoPickerLabel;
            set => this.SetProperty(ref _PhotoPickerLabel, value);
        }


        public bool RPStackOneIsVisible {
            get => _RPStackOneIsVisible;
            set => this.SetProperty(ref _RPStackOneIsVisible, value);
        }

        public string RPSearch {
            get => _RPSearch;
            set => this.SetProperty(ref _RPSearch, value);
        }

        public bool RPStackTwoIsVisible {
            get => _RPStackTwoIsVisible;
            set => this.SetProperty(ref _RPStackTwoIsVisible, value);
        }

        public string AddNewRPSearch {
            get => _AddNewRPSearch;
            set => this.SetProperty(ref _AddNewRPSearch, value);
        }
        #endregion Public Properties

        #region [  Constructors  ]

        /// <summary>
        /// Null arguments are resolved through the Splat locator, and the variables and dialog
        /// services always come from it. Photos gets two CollectionChanged listeners: one saves
        /// each addition at once, and the throttled one reloads the list once the additions stop.
        /// </summary>
        public InspectObservationViewModel(IRestService service, IRoutingService routing) : base(routing) {
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            Observations = new ObservableCollection<jobobs>();
            ObservationType = new ObservableCollection<RadioButtonListItem>();
            SeverityRatingList = new ObservableCollection<DropDownListItem>();
            ContributingFactorList = new ObservableCollection<DropDownListItem>();
            AddRPCommand = new Command(async () => await ShowSelectedRPs(false));
            Photos = new ObservableCollection<byte[]>();
            Photos.CollectionChanged += Collection_ItemAdded;
            _ItemAddedObservable = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                handler => Photos.CollectionChanged += handler,
                handler => Photos.CollectionChanged -= handler)
                .Throttle(TimeSpan.FromMilliseconds(3000));
            // Throttle delivers on a timer thread, so UpdateFromDatabase is posted to the UI thread.
            _ItemAddedObservable.Subscribe(query => Device.BeginInvokeOnMainThread(UpdateFromDatabase));
            PhotosForDisplay = new ObservableCollection<Photo>();
            UpdatCommand = new Command(async () => await UpdateInspection(true));
            DeleteCommand = new Command(async () => await DeleteInspection());
            CancelInspectionCommand = new Command(async () => await CancelInspection());
            AddMoreRPsCommand = new Command(async () => await AddMoreRPs());
            SearchRPsCommand = new Command(async () => await SearchRPs());
            RPList = new ObservableCollection<CheckboxListItem>();
            AcceptRPsCommand = new Command(async () => await AcceptRPs());
            CancelRPsCommand = new Command(async () => await CancelRPs());
            AddNewRPList = new ObservableCollection<CheckboxListItem>();
            AddNewRPSearchCommand = new Command(async () => await SearchNewRPs());
            AddNewRPsCommand = new Command(async () => await AddNewRPs());

            CheckboxColor = _Variables.IsValvoToEHS ? CheckboxColor.Orange : CheckboxColor.Red;
        }
        #endregion [  Constructors  ]

        #region [  Parameterless Constructor  ]

        /// <summary>
        /// Passes nulls, so both services come from the locator.
        /// </summary>
        public InspectObservationViewModel() : this(null, null) { }
        #endregion [  Parameterless Constructor  ]

        #region [  Methods  ]
        /// <summary>
        /// The first appearance fills the pickers, copies PassedSelectedItem into the bound
        /// properties and loads photos. Later appearances reload photos only when reloadPhotos is
        /// set. The lists must be filled before the FirstOrDefault lookups, or those lookups find
        /// nothing.
        /// </summary>
        protected override async Task OnPageAppearing() {
            if (!_initialLoad) {
                // scid "0" with ii "-1" marks an item with no stored row yet, so only one photo is
                // allowed until a save gives it other keys.
                if (PassedSelectedItem.scid == "0" && PassedSelectedItem.ii == "-1")
                    MaxNumberOfImages = 1;
                else
                    MaxNumberOfImages = 6;

                LoadObservationTypes();
                await LoadSeverityRating();
                await LoadContributingFactors();
                DescribeObservation = PassedSelectedItem.obs;
                EnterRecommendation = PassedSelectedItem.rec;
                if (PassedSelectedItem.ic == "Y")
                    ImmediatelyCorrectedCb = true;
                else
                    ImmediatelyCorrectedCb = false;

                // A pf, sr or cf with no matching item leaves that selection null.
                // UpdateInspection rejects a null type, while a null severity or factor is saved
                // as an empty string.
                SelectedObservationType = ObservationType.FirstOrDefault(x => x.Value == PassedSelectedItem.pf);
                SelectedSeverityRating = SeverityRatingList.FirstOrDefault(x => x.Value == PassedSelectedItem.sr);
                SelectedContributingFactor = ContributingFactorList.FirstOrDefault(x => x.Value == PassedSelectedItem.cf);
                await LoadPhotos();
                if (_Variables.AutoCropPhotos == "Y")
                    AutoCropPhotos = true;
                else
                    AutoCropPhotos = false;

                CurrentPhotoDescription = "";
                // Set only after LoadPhotos, so the Clear calls during the first load are never
                // treated as added photos.
                _initialLoad = true;
            }
            // Clears both this class's flag and InspectSubCatDetailViewModel's flag before
            // reloading, so a single request leads to a single reload.
            if (reloadPhotos) {
                reloadPhotos = false;
                InspectSubCatDetailViewModel.reloadPhotos = false;
                IsBusy = true;
                await LoadPhotos();
                IsBusy = false;
            }

            // Checked on every appearance, not only the first one.
            if (!_Variables.PhotoGalleryEnabled) {
                PhotoPickerEnabled = false;
                PhotoPickerLabel = true;
            }
        }
        /// <summary>
        /// Runs after the base raises the change, for three properties. A type of "P" turns off
        /// IsNegativeObservation and RPsIsVisible. Any other type turns them on and rebuilds the
        /// party list without opening its panel. Tapping a photo opens its detail page only when
        /// the file is set and CheckFile returns an empty string.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "") {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "SelectedObservationType" && SelectedObservationType != null) {
                if (SelectedObservationType.Value == "P") {
                    IsNegativeObservation = false;
                    RPsIsVisible = false;
                }
                else {
                    IsNegativeObservation = true;
                    RPsIsVisible = true;
                    await ShowSelectedRPs(true);
                }
            }
            else if (propertyName == "SelectedPhoto" && SelectedPhoto != null) {
                // An empty file is what LoadPhotos sets for an offline row whose stored path was
                // empty.
                if (SelectedPhoto.file == "") {
                    await _DialogService.DisplayAlert(
                       AppResources.NotificationAlertTitle,
                       AppResources.PicUploadedOfflineValidateMsg,
                       AppResources.BtnOkay);
                }
                else {
                    string errorMessage = _Variables.CheckFile(SelectedPhoto.file);
                    if (errorMessage != "") {
                        await _DialogService.DisplayAlert(
                           AppResources.NotificationAlertTitle,
                           AppResources.SelectedPhotoValidateMsg,
                           AppResources.BtnOkay);
                    }
                    else {
                        // The photo is handed to the detail page through that page's static
                        // property before navigating.
                        InspectSubCatPhotoDetailViewModel.PassedSelectedItem = SelectedPhoto;
                        _Routing.NavigateTo("InspectSubCatPhotoDetail");
                    }
                }
            }
            // Shows any non-empty error, with the word "images" replaced by the localized photo
            // wording. Setting the message back to "" shows nothing.
            if (propertyName == "PhotoPickerErrorMessage" && PhotoPickerErrorMessage != "") {
                await _DialogService.DisplayAlert(
                    AppResources.PhotoUploadErrorTitle,
                    PhotoPickerErrorMessage.Replace("images", AppResources.SmlPhotosMsg),
                    AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Adds the negative ("F") and positive ("P") options the first time only. Later calls
        /// return at once because the list is no longer empty.
        /// </summary>
        private void LoadObservationTypes() {
            if (ObservationType.Count > 0) return;
            ObservationType.Add(new RadioButtonListItem {
                Value = "F",
                Color = RadioButtonColor.Red,
                Label = "Negative",
                IsChecked = true
            });
            ObservationType.Add(new RadioButtonListItem {
                Value = "P",
                Color = RadioButtonColor.Green,
                Label = "Positive"
            });

            // Defaults to the negative option. This raises OnPropertyChanged and builds the party
            // list, and OnPageAppearing then replaces the selection with the item matching pf.
            if (SelectedObservationType == null) {
                SelectedObservationType = ObservationType[0];
            }
        }

        /// <summary>
        ///     When a new image has been selected/added
        ///     Start the 3 second timer so that more images can be added before reloading the photos
        ///     For each added image
        ///     Call the service to upload the image
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Collection_ItemAdded(object sender, NotifyCollectionChangedEventArgs e) {
            // NewItems is null for a Clear, so reloading the lists saves nothing. IsBusy stays
            // true until UpdateFromDatabase finishes its reload.
            if (_initialLoad && !_IsLoadingPhotos && e.NewItems != null) {
                IsBusy = true;
                _IsSavingPhotos = true;
                await AddPhotosAsync(e.NewItems.Cast<byte[]>());
            }
        }
        /// <summary>
        /// Runs on the UI thread 3 seconds after the last change to Photos, and acts only when a
        /// save was started. It waits one more second, then clears _IsSavingPhotos before
        /// LoadPhotos. The Clear inside LoadPhotos starts another throttle window, and when that
        /// window ends it finds the flag false and does nothing.
        /// </summary>
        private async void UpdateFromDatabase() {
            if (_initialLoad && !_IsLoadingPhotos && _IsSavingPhotos) {
                IsBusy = true;
                await Task.Delay(1000);
                _IsSavingPhotos = false;
                await LoadPhotos();
                IsBusy = false;
            }
        }

        /// <summary>
        ///     Used to Load the photos in a specified subcategory for the selected inspection
        ///     If job status is online:
        ///     Load the supplied photos from server
        ///     Else
        ///     Load the saved photos from offline database
        /// </summary>
        private async Task LoadPhotos() {
            // The service call finishes before _IsLoadingPhotos is set, so both lists keep their
            // old items until the reply arrives.
            if (_Variables.JobStat == "online") {
                await TryToGetSubCatPhotos();
                _IsLoadingPhotos = true;
                Photos.Clear();
                PhotosForDisplay.Clear();
                foreach (Photo photo in CurrentJobPhotos) {
                    // Each file gets GetServerDomain in front of it. Items marked ShouldDelete
                    // stay in CurrentJobPhotos but are not shown.
                    photo.file = _Variables.GetServerDomain() + photo.file;
                    photo.ii = PassedSelectedItem.ii;
                    if (!photo.ShouldDelete)
                        PhotosForDisplay.Add(photo);
                }
                _IsLoadingPhotos = false;
            }
            else {
                _IsLoadingPhotos = true;
                Photos.Clear();
                PhotosForDisplay.Clear();
                // Offline rows come from jobpics for this user, job, scid and ii, with del equal
                // to "0". The values are passed as query parameters.
                List<jobpics> jobPhotos = await App.Database.QueryJobPicsTable(
                    "SELECT jobpics.r, jobpics.j, jobpics.u, jobpics.d, jobpics.p, jobpics.n, jobpics.f, jobpics.s, jobpics.del, jobpics.ii FROM jobpics WHERE jobpics.u = ? and jobpics.j = ? and jobpics.del = ? and jobpics.s = ? and jobpics.ii = ?",
                    _Variables.Userid, _Variables.CurrentJobId.ToString(), "0", PassedSelectedItem.scid, PassedSelectedItem.ii);
                int counter = 1;
                foreach (jobpics pic in jobPhotos) {
                    Photo photoObj = new Photo();
                    string cat = "0";
                    // For a nonzero s, the category is read from the first jobsubcat row with this
                    // job and s. An s of 0 keeps cat "0".
                    if (pic.s != 0) {
                        List<jobsubcat> jobSubCats = await App.Database.QueryJobSubCatTable("SELECT c FROM jobsubcat WHERE mj = ? and s = ?",
                            _Variables.CurrentJobId.ToString(), pic.s.ToString());
                        cat = jobSubCats[0].c.ToString();
                    }
                    photoObj.jobRecId = pic.r.ToString();
                    // A path that exists is used as stored, and an empty one stays empty.
                    // Otherwise the part from the last "/" onward is kept and put under
                    // GetFolderPath: "/old/dir/a.jpg" becomes GetFolderPath() + "/a.jpg".
                    if (File.Exists(pic.n)) {
                        photoObj.file = pic.n;
                    }
                    else if (pic.n == "") {
                        photoObj.file = "";
                    }
                    else {
                        int lastPos = pic.n.LastIndexOf("/");
                        string fileName = pic.n.Substring(lastPos, (pic.n.Length - lastPos));
                        photoObj.file = _Variables.GetFolderPath() + fileName;
                    }
                    photoObj.desc = pic.d;
                    // Names count from 1 in query order, for example "Photo #2 " followed by the
                    // description.
                    photoObj.displyName = "Photo #" + counter + " " + photoObj.desc;
                    photoObj.modified = pic.f;
                    photoObj.c = cat;
                    photoObj.s = pic.s.ToString();
                    photoObj.ii = pic.ii.ToString();
                    PhotosForDisplay.Add(photoObj);
                    counter += 1;
                }
                _IsLoadingPhotos = false;
            }
            // Three photos give (3 + 1) * 50 = "200"; none gives "50".
            if (PhotosForDisplay.Count > 0) {
                PhotoListHeight = ((PhotosForDisplay.Count + 1) * 50).ToString();
            }
            else {
                PhotoListHeight = "50";
            }
        }
        /// <summary>
        /// Saves each added image in turn, then clears the description, so a description applies to
        /// one batch. Online images go to the service. Offline images are written as files and
        /// recorded in jobpics, in one transaction per image.
        /// </summary>
        private async Task AddPhotosAsync(IEnumerable<byte[]> enumerable) {
            foreach (byte[] photo in enumerable) {
                // An item with no stored row is saved first without closing the page, so the photo
                // is attached to its keys. Once that save changes scid or ii, later images skip
                // this step.
                if (PassedSelectedItem.scid == "0" && PassedSelectedItem.ii == "-1")
                    await UpdateInspection(false);
                if (_Variables.JobStat == "online") {
                    await TryToUpdatePhoto(photo);
                }
                else {
                    // Looks for a free file name: if new_0.jpg exists, the loop tries new_0.jpg
                    // once more and then new_1.jpg, new_2.jpg and so on until one is free.
                    string tempFile = _Variables.GetFolderPath() + "new_0.jpg";
                    int counter = 0;
                    while (File.Exists(tempFile)) {
                        tempFile = _Variables.GetFolderPath() + "new_" + counter + ".jpg";
                        counter++;
                    }
                    File.WriteAllBytes(tempFile, photo);
                    ArrayList queries = new ArrayList();
                    queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + SqlNumber(_Variables.CurrentJobId));

                    int recordId = 0;
                    // MIN(r) - 2 lies below every existing id, and any result of 0 or more becomes
                    // -1, so the new id is negative. A lowest r of -5 gives -7, and a lowest r of
                    // 10 gives -1.
                    List<jobpics> existingJobPics = await App.Database.QueryJobPicsTable("Select MIN(r) - 2 as r from jobpics");
                    recordId = existingJobPics[0].r;
                    if (recordId >= 0) recordId = -1;
                    string description = CurrentPhotoDescription ?? "";
                    // The aggregate query returns one row, so one INSERT is added. It goes into
                    // the same transaction as the flag that marks the job changed.
                    foreach (jobpics existingPic in existingJobPics) {
                        queries.Add("INSERT INTO jobpics(r, j, u, d, p, n, f, s, del, ii) VALUES(" + recordId + ", " + SqlNumber(_Variables.CurrentJobId) + "," + SqlNumber(_Variables.Userid) + "," + SqlText(description) + ", 'na', " + SqlText(tempFile) + ",'Y', " + SqlNumber(PassedSelectedItem.scid) + ", 0, " + SqlNumber(PassedSelectedItem.ii) + ")");
                    }

                    if (queries.Count > 0) {
                        await App.Database.ExecuteTrans(queries);
                        queries = new ArrayList();
                    }
                }
            }
            CurrentPhotoDescription = "";
        }
        /// <summary>
        /// Copies the bound fields back into PassedSelectedItem, then saves. Online, it sends the
        /// item to the server and writes the server's reply locally; offline, it writes locally
        /// only. AddPhotosAsync passes closeScreen false so that a save made for a photo keeps the
        /// page open.
        /// </summary>
        private async Task UpdateInspection(bool closeScreen) {
            if (SelectedObservationType == null) {
                await _DialogService.DisplayAlert("Notification", "Please select the Observation Type.", "OK");
                return;
            }
            PassedSelectedItem.pf = SelectedObservationType.Value;
            PassedSelectedItem.obs = DescribeObservation;
            PassedSelectedItem.rec = EnterRecommendation;
            if (ImmediatelyCorrectedCb)
                PassedSelectedItem.ic = "Y";
            else
                PassedSelectedItem.ic = "N";

            // Severity and factor are kept only for a negative ("F") observation. A positive one
            // saves both as empty strings.
            if (SelectedObservationType.Value == "F") {
                if (SelectedSeverityRating != null)
                    PassedSelectedItem.sr = SelectedSeverityRating.Value;
                else
                    PassedSelectedItem.sr = "";
                if (SelectedContributingFactor != null)
                    PassedSelectedItem.cf = SelectedContributingFactor.Value;
                else
                    PassedSelectedItem.cf = "";
            }
            else {
                PassedSelectedItem.sr = "";
                PassedSelectedItem.cf = "";
            }
            if (_Variables.JobStat == "online") {
                Observations.Clear();
                Observations.Add(PassedSelectedItem);
                string jsonString = await TryToUpdateObs();

                // A null result means TryToUpdateObs has already shown an error, so nothing is
                // written locally and the page stays open.
                if (jsonString == null) {
                    return;
                }
                // The reply is read as a JSON array, and only its first element's cid, scid and ii
                // are used.
                var jobobsObj = JsonConvert.DeserializeObject<List<jobobs>>(jsonString);
                // cid "0" means the observation is new and is inserted locally; an existing one is
                // updated. Either way the server's keys are copied first, so the new row carries
                // them and the update's WHERE clause matches them.
                bool isNew = PassedSelectedItem.cid == "0";
                PassedSelectedItem.cid = jobobsObj[0].cid;
                PassedSelectedItem.scid = jobobsObj[0].scid;
                PassedSelectedItem.ii = jobobsObj[0].ii;
                await InsertUpdateObsOfflineAfterSave(isNew, closeScreen);
                // Lifts the one-photo limit once the keys are no longer "0" and "-1".
                if (PassedSelectedItem.scid != "0" && PassedSelectedItem.ii != "-1")
                    MaxNumberOfImages = 6;
            }
            else {
                await InsertUpdateObsOffline(closeScreen);
            }
        }
        /// <summary>
        /// Writes an observation the server accepted into jobsubcat. It inserts a row when
        /// insertObs is true; otherwise it updates the row matched by job, scid and ii. "P" sets yb
        /// "on", nb "off", p 1 and f 0, and any other type sets the reverse. An exception from the
        /// queries or the navigation is caught, and the method ends with no message.
        /// </summary>
        private async Task InsertUpdateObsOfflineAfterSave(bool insertObs, bool closeScreen) {
            try {
                ArrayList queries = new ArrayList();
                string yb = "off";
                string nb = "off";
                string pb = "0";
                string fb = "0";
                if (SelectedObservationType.Value == "P") {
                    yb = "on";
                    nb = "off";
                    pb = "1";
                    fb = "0";
                }
                else {
                    yb = "off";
                    nb = "on";
                    pb = "0";
                    fb = "1";
                }
                if (insertObs) {
                    // The observation and recommendation are stored as one string joined by "~",
                    // for example "Loose rail~Secure it". Null text counts as empty.
                    queries.Add("INSERT INTO jobsubcat(mj, s, c, n, i, pi, j, jc, yb, nb, p, f, op, of, m, t, u, ic, iv, ip, scl, udfOne, udfTwo, ii, im) VALUES(" +
                        SqlNumber(_Variables.CurrentJobId) + "," + SqlNumber(PassedSelectedItem.scid) + ", " + SqlNumber(PassedSelectedItem.cid) + ", '', " + SqlText(SelectedObservationType.Value) + ", " + SqlText(SelectedObservationType.Value) + ", " +
                        SqlNumber(_Variables.CurrentJobId) + ", " + SqlNumber(PassedSelectedItem.cid) + ", '" + yb + "', '" + nb + "', " + pb + ", " +
                        fb + ", " + pb + ", " + fb + ", 1, 0, 'N', " + SqlText((DescribeObservation ?? "") + "~" + (EnterRecommendation ?? "")) + ", " + SqlText(PassedSelectedItem.ic) + ", " +
                        SqlText(PassedSelectedItem.sr) + ", " + SqlText(PassedSelectedItem.scl) + ", " + SqlText(PassedSelectedItem.cf) + ", '', " + SqlNumber(PassedSelectedItem.ii) + ", 0)");
                }
                else {
                    // The update uses the values already copied into PassedSelectedItem and resets
                    // udfTwo and im on the matched row.
                    queries.Add("UPDATE jobsubcat SET i = " + SqlText(PassedSelectedItem.pf) + ", yb = '" + yb + "', nb = '" + nb + "', p = " + pb + ", f = " +
                    fb + ", ic = " + SqlText((PassedSelectedItem.obs ?? "") + "~" + (PassedSelectedItem.rec ?? "")) + ", iv = " + SqlText(PassedSelectedItem.ic) +
                    ", ip = " + SqlText(PassedSelectedItem.sr) + ", scl = " + SqlText(PassedSelectedItem.scl) + ", udfOne = " + SqlText(PassedSelectedItem.cf) +
                    ", udfTwo = '', im = '0' WHERE mj = " + SqlNumber(_Variables.CurrentJobId) + " and s = " + SqlNumber(PassedSelectedItem.scid) + " and ii = " + SqlNumber(PassedSelectedItem.ii));
                }
                if (queries.Count > 0) {
                    await App.Database.ExecuteTrans(queries);
                    queries = new ArrayList();
                }
                // Checked after the write, so an item that now has keys can take up to six photos.
                if (PassedSelectedItem.scid != "0" && PassedSelectedItem.ii != "-1")
                    MaxNumberOfImages = 6;
                // The screen closes only when closeScreen is set.
                if (closeScreen)
                    await Routing.GoBack();
            }
            catch {

            }
        }

        /// <summary>
        /// Saves while offline. A new item (cid "0", scid "0", ii "-1") takes its category,
        /// subcategory and instance from local tables and is inserted; any other item updates its
        /// jobsubcat row. Both paths also set u to 'Y' on the job row, in the same transaction.
        /// </summary>
        private async Task InsertUpdateObsOffline(bool closeScreen) {
            ArrayList queries = new ArrayList();
            int catId = 0;
            int subCatId = 0;
            int instance = 1;
            string yb = "off";
            string nb = "off";
            string pb = "0";
            string fb = "0";
            if (PassedSelectedItem.pf == "P") {
                yb = "on";
                nb = "off";
                pb = "1";
                fb = "0";
            }
            else {
                yb = "off";
                nb = "on";
                pb = "0";
                fb = "1";
            }
            if (PassedSelectedItem.cid == "0" && PassedSelectedItem.scid == "0" && PassedSelectedItem.ii == "-1") {
                // Among 'Adhoc' categories, s 1 is used for positive and s 2 for negative items.
                // If several match, the last one in name order wins; if none match, catId stays 0.
                List<cat> cats = await App.Database.QueryCatTable("SELECT c, n, r, i, s FROM cat WHERE r = 'Adhoc' ORDER BY n");
                foreach (cat c in cats) {
                    if (PassedSelectedItem.pf == "P" && c.s == 1) catId = c.c;
                    else if (PassedSelectedItem.pf == "F" && c.s == 2) catId = c.c;
                }
                // The last subcategory row of that category is used; with no rows, subCatId stays
                // 0.
                List<subcat> subCats = await App.Database.QuerySubCatTable("SELECT s FROM subcat WHERE c = " + catId);
                foreach (subcat sc in subCats) {
                    subCatId = sc.s;
                }
                // The instance is one more than the ii of the newest jobsubcat row for this
                // category, so 3 becomes 4. With no row it is 1.
                List<jobsubcat> jobSubCats = await App.Database.QueryJobSubCatTable("SELECT ii FROM jobsubcat WHERE mj = ? and c = ? ORDER BY rowid DESC LIMIT 1",
                    _Variables.CurrentJobId.ToString(), catId.ToString());
                foreach (jobsubcat jsc in jobSubCats) {
                    instance = jsc.ii + 1;
                }

                // The new keys are written back before the insert, so later photo saves and
                // updates match this row.
                PassedSelectedItem.cid = catId.ToString();
                PassedSelectedItem.scid = subCatId.ToString();
                PassedSelectedItem.ii = instance.ToString();

                // Quotes are doubled here because the comment goes between quotes directly rather
                // than through SqlText.
                string comment = PassedSelectedItem.obs.Replace("'", "''") + "~" + PassedSelectedItem.rec.Replace("'", "''");
                queries.Add("INSERT INTO jobsubcat(mj, s, c, n, i, pi, j, jc, yb, nb, p, f, op, of, m, t, u, ic, iv, ip, scl, udfOne, udfTwo, ii, im) VALUES(" +
                    SqlNumber(_Variables.CurrentJobId) + "," + subCatId + ", " + catId + ", '', " + SqlText(PassedSelectedItem.pf) + ", " + SqlText(PassedSelectedItem.pf) + ", " + SqlNumber(_Variables.CurrentJobId) + ", " + catId + ", '" +
                    yb + "', '" + nb + "', " + pb + ", " + fb + ", " + pb + ", " +
                    fb + ", 1, 0, 'N', '" + comment + "', " + SqlText(PassedSelectedItem.ic) + ", " +
                    SqlText(PassedSelectedItem.sr) + ", " + SqlText(PassedSelectedItem.scl) + ", " + SqlText(PassedSelectedItem.cf) + ", '', " + instance + ", 0)");
            }
            else {
                string comment = PassedSelectedItem.obs.Replace("'", "''") + "~" + PassedSelectedItem.rec.Replace("'", "''");
                queries.Add("UPDATE jobsubcat SET i = " + SqlText(PassedSelectedItem.pf) + ", yb = '" + yb + "', nb = '" + nb + "', p = " + pb + ", f = " +
                fb + ", ic = '" + comment + "', iv = " + SqlText(PassedSelectedItem.ic) +
                ", ip = " + SqlText(PassedSelectedItem.sr) + ", scl = " + SqlText(PassedSelectedItem.scl) + ", udfOne = " + SqlText(PassedSelectedItem.cf) +
                ", udfTwo = '', im = '0' WHERE mj = " + SqlNumber(_Variables.CurrentJobId) + " and s = " + SqlNumber(PassedSelectedItem.scid) + " and ii = " + SqlNumber(PassedSelectedItem.ii));
            }
            queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + SqlNumber(_Variables.CurrentJobId));
            if (queries.Count > 0) {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
            if (PassedSelectedItem.scid != "0" && PassedSelectedItem.ii != "-1")
                MaxNumberOfImages = 6;
            if (closeScreen)
                await Routing.GoBack();
        }
        /// <summary>
        /// After confirmation in online mode, the server is asked to delete first. The local row is
        /// then removed whatever the server did, because TryToDeleteObs catches its own errors.
        /// Both modes then go back.
        /// </summary>
        private async Task DeleteInspection() {
            bool answer = await Application.Current.MainPage.DisplayAlert(
                AppResources.DeleteInpsConfirmationTitle,
                AppResources.DeleteObservationConfirmMsg,
                AppResources.BtnDelete, AppResources.BtnCancel);
            if (answer) {
                if (_Variables.JobStat == "online") {
                    await TryToDeleteObs();
                    await DeleteObsOffline();
                }
                else {
                    await DeleteObsOffline();
                }
                await Routing.GoBack();
            }
        }
        /// <summary>
        /// Removes the jobsubcat row for this job, scid and ii; only that table is changed here.
        /// </summary>
        private async Task DeleteObsOffline() {
            ArrayList queries = new ArrayList();
            queries.Add("DELETE FROM jobsubcat WHERE mj = " + SqlNumber(_Variables.CurrentJobId) + " and s = " + SqlNumber(PassedSelectedItem.scid) + " and ii = " + SqlNumber(PassedSelectedItem.ii));
            if (queries.Count > 0) {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
        }
        /// <summary>
        /// Goes back without saving, and only when the user confirms.
        /// </summary>
        private async Task CancelInspection() {
            bool answer = await Application.Current.MainPage.DisplayAlert(
                AppResources.InspectionAlertTitle,
                AppResources.BtnCancelQuest,
                AppResources.BtnOkay, AppResources.BtnNo);
            if (answer) {
                await Routing.GoBack();
            }
        }
        /// <summary>
        /// Appends one item per severityRatings row, with Value from i and Text from n, and never
        /// clears the list, so it must run only once. The header comes from the first row's dn.
        /// Text containing "Severity Rating" becomes the localized optional label. Any other text
        /// gets the localized optional word in brackets, so "Risk" becomes "Risk (" plus that word
        /// plus ")". An empty table leaves the header "".
        /// </summary>
        private async Task LoadSeverityRating() {
            List<severityRatings> severityRatingsObj = await App.Database.QuerySeverityRatingsTable("SELECT i, dn, n FROM severityRatings");
            DropDownListItem ddlItem = new DropDownListItem();
            int counter = 0;

            foreach (severityRatings dbLine in severityRatingsObj) {
                if (counter == 0) {
                    string contains = dbLine.dn;
                    if (contains.Contains("Severity Rating")) {
                        SevertyRatingHeader = AppResources.DdlSeverityRatingOptional;
                    }
                    else {
                        SevertyRatingHeader = dbLine.dn + " (" + AppResources.LblOptional + ")";
                    }
                }
                ddlItem = new DropDownListItem();
                ddlItem.Value = dbLine.i;
                ddlItem.Text = dbLine.n;
                SeverityRatingList.Add(ddlItem);
                counter += 1;
            }
        }
        /// <summary>
        /// Same steps as LoadSeverityRating for contributingFactors. The first row's dn sets
        /// ContributingFactorHeader, with "Contributing Factor" as the text that is replaced.
        /// </summary>
        private async Task LoadContributingFactors() {
            List<SafetyInspection.Models.contributingFactors> contributingFactorsObj = await App.Database.QueryContributingFactorsTable("SELECT i, dn, n FROM contributingFactors");
            DropDownListItem ddlItem = new DropDownListItem();
            int counter = 0;
            foreach (SafetyInspection.Models.contributingFactors dbLine in contributingFactorsObj) {
                if (counter == 0) {
                    string contains = dbLine.dn;
                    if (contains.Contains("Contributing Factor")) {
                        ContributingFactorHeader = AppResources.DdlContributingFactorOptional;
                    }
                    else {
                        ContributingFactorHeader = dbLine.dn + " (" + AppResources.LblOptional + ")";
                    }
                }
                ddlItem = new DropDownListItem();
                ddlItem.Value = dbLine.i;
                ddlItem.Text = dbLine.n;
                ContributingFactorList.Add(ddlItem);
                counter += 1;
            }
        }
        /// <summary>
        /// Rebuilds RPList from the job's parties, checking those whose ids are in scl, and updates
        /// the count text. defaultLoad true keeps the main form in view; false opens the picker
        /// panel. The back button is hidden because the party panels are left through their own
        /// commands.
        /// </summary>
        private async Task ShowSelectedRPs(bool defaultLoad) {
            NavigationPage.SetHasBackButton(Application.Current.MainPage, false);
            RPList.Clear();
            AvailableSubContractorList = _Variables.CurrentSubContractors;
            SelectedSubContractorList = PassedSelectedItem.scl;
            if (AvailableSubContractorList != "") {
                string[] AvailableSubArray = AvailableSubContractorList.Split('^');
                string[] SelectedSubArray = SelectedSubContractorList.Split(',');
                int RPCount = 0;
                foreach (string sub in AvailableSubArray) {
                    if (sub != "") {
                        string[] stringSeparators = new string[] { "~" };
                        string[] arraySub = sub.Split(stringSeparators, StringSplitOptions.None);
                        // Rows are filtered by RPSearch, matched case-insensitively inside the
                        // name. An empty search keeps every row.
                        if (RPSearch == "" || (RPSearch != "" && arraySub[1].ToLower().Contains(RPSearch.ToLower()))) {
                            if (SelectedSubContractorList != "") {
                                bool isChecked = false;
                                // A row is checked when its id equals one of the ids in scl.
                                // RPCount counts only the checked rows that pass the search.
                                foreach (string selectedrp in SelectedSubArray) {
                                    if (selectedrp != "") {
                                        isChecked = false;
                                        if (arraySub[0] == selectedrp) {
                                            isChecked = true;
                                            RPCount += 1;
                                            break;
                                        }
                                    }
                                }
                                RPList.Add(new CheckboxListItem {
                                    Color = CheckboxColor.Green,
                                    Value = arraySub[0],
                                    Label = arraySub[1],
                                    IsChecked = isChecked
                                });
                            }
                            else {
                                RPList.Add(new CheckboxListItem {
                                    Color = CheckboxColor.Green,
                                    Value = arraySub[0],
                                    Label = arraySub[1],
                                    IsChecked = false
                                });
                            }
                        }
                    }
                }
                // For example, CurrentSubContractors "^12~North Crew^7~East Crew" with scl "7" and
                // no search gives two rows, with East Crew checked, and the text "1" before the
                // localized suffix.
                AddRPText = RPCount.ToString() + " " + AppResources.BtnRPsSelected;
                if (defaultLoad) {
                    RPStackOneIsVisible = false;
                }
                else {
                    MainStackIsVisible = false;
                    RPStackOneIsVisible = true;
                    RPStackTwoIsVisible = false;
                }
            }
            else {
                // With no parties on the job, the party section is hidden even for a negative
                // observation.
                RPsIsVisible = false;
            }
        }
        /// <summary>
        /// Switches to the add-new panel and fills it, with the navigation back button hidden.
        /// </summary>
        private async Task AddMoreRPs() {
            NavigationPage.SetHasBackButton(Application.Current.MainPage, false);
            MainStackIsVisible = false;
            RPStackOneIsVisible = false;
            RPStackTwoIsVisible = true;
            await LoadNewRPs();
        }
        /// <summary>
        /// Rebuilds the rows with the current RPSearch and opens the picker panel.
        /// </summary>
        private async Task SearchRPs() {
            await ShowSelectedRPs(false);
        }
        /// <summary>
        /// Rebuilds scl from two sources. First come ids already in scl that the current search
        /// hides, then each checked visible row. For example, scl "3,7" with a search showing only
        /// 7 and 9, where 9 is checked and 7 is not, gives "3,9" and a count of 2. Only
        /// PassedSelectedItem changes; nothing is stored until UpdateInspection.
        /// </summary>
        private async Task AcceptRPs() {
            MainStackIsVisible = true;
            RPStackOneIsVisible = false;
            string scl = "";
            int RPCount = 0;
            // Selected parties that the search does not show are kept.
            foreach (string prev in (PassedSelectedItem.scl ?? "").Split(',')) {
                if (prev != "" && !RPList.Any(x => x.Value == prev)) {
                    scl = scl == "" ? prev : scl + "," + prev;
                    RPCount += 1;
                }
            }
            foreach (CheckboxListItem item in RPList) {
                if (item.IsChecked) {
                    if (scl == "") scl = item.Value;
                    else {
                        // Skips an id that already occurs in scl. Whole ids are compared, so "1"
                        // is not taken as a match for "12".
                        if (!scl.Split(',').Contains(item.Value))
                            scl = scl + "," + item.Value;
                    }
                    RPCount += 1;
                }
            }
            AddRPText = RPCount.ToString() + " " + AppResources.BtnRPsSelected;
            PassedSelectedItem.scl = scl;
        }
        /// <summary>
        /// Returns to the main form without touching scl, so checkbox changes in the panel are
        /// dropped. The next ShowSelectedRPs rebuilds the rows from scl.
        /// </summary>
        private async Task CancelRPs() {
            MainStackIsVisible = true;
            RPStackOneIsVisible = false;
        }
        private async Task SearchNewRPs() {
            await LoadNewRPs();
        }
        /// <summary>
        /// Lists parties from responsibleParties that are not yet on the job. The sci value of the
        /// last accountSettings row picks the filter. "N" leaves out ids in
        /// responsiblePartiesCustomerExcludes for the current customer. Any other value keeps only
        /// ids in responsiblePartiesCustomerIncludes.
        /// </summary>
        private async Task LoadNewRPs() {
            List<accountSettings> accounts = await App.Database.QueryAccountSettingsTable("SELECT * FROM accountSettings");
            DropDownListItem ddlItem = new DropDownListItem();
            string incResponsibleParties = "";
            foreach (SafetyInspection.Models.accountSettings acc in accounts) {
                incResponsibleParties = acc.sci;
            }
            // An empty search caps the list at 50 rows and any other value at 1000. A null search
            // is not equal to "", so it gets 1000 and the pattern "%%".
            int limit = 1000;
            if (AddNewRPSearch == "") {
                limit = 50;
            }
            AddNewRPList.Clear();
            if (incResponsibleParties == "N") {
                string rpExcludeIDs = "SELECT i FROM responsiblePartiesCustomerExcludes WHERE c = ?";
                List<responsibleParties> RPs = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i NOT IN (" + rpExcludeIDs + ") LIMIT ?", "%" + AddNewRPSearch + "%", _Variables.CurrentCustomerId.ToString(), limit.ToString());
                foreach (responsibleParties rp in RPs) {
                    // A party is skipped when its "id~name" text already occurs in
                    // AvailableSubContractorList, so the snapshot from the last ShowSelectedRPs
                    // decides what counts as already added.
                    if (AvailableSubContractorList.IndexOf("^" + rp.i + "~" + rp.n) < 0 &&
                        AvailableSubContractorList.IndexOf(rp.i + "~" + rp.n) < 0) {
                        AddNewRPList.Add(new CheckboxListItem {
                            Color = CheckboxColor.Green,
                            Value = rp.i,
                            Label = rp.n,
                            IsChecked = false
                        });
                    }
                }
            }
            else {
                string rpIncludeIDs = "SELECT i FROM responsiblePartiesCustomerIncludes WHERE c = ?";
                List<responsibleParties> RPs = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i IN (" + rpIncludeIDs + ") LIMIT ?", "%" + AddNewRPSearch + "%", _Variables.CurrentCustomerId.ToString(), limit.ToString());
                foreach (responsibleParties rp in RPs) {
                    if (AvailableSubContractorList.IndexOf("^" + rp.i + "~" + rp.n) < 0 &&
                        AvailableSubContractorList.IndexOf(rp.i + "~" + rp.n) < 0) {
                        AddNewRPList.Add(new CheckboxListItem {
                            Color = CheckboxColor.Green,
                            Value = rp.i,
                            Label = rp.n,
                            IsChecked = false
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Builds the job's new party list: each party already on it, checked or not, followed by
        /// the newly checked ones. For example, "12~North Crew" plus a checked 7 East Crew gives
        /// scl "12~North Crew^7~East Crew" and sclIds "12,7".
        /// </summary>
        private async Task AddNewRPs() {
            string scl = "";
            string sclIds = "";
            // Every party already on the job is kept, checked or not, and the newly checked ones are
            // appended. The result is the full id~name^id~name list for the job and a
            // comma-separated list of ids.
            foreach (string sub in AvailableSubContractorList.Split('^')) {
                if (sub == "") continue;
                string subId = sub.Split('~')[0];
                if (scl == "") scl = sub;
                else scl = scl + "^" + sub;
                if (sclIds == "") sclIds = subId;
                else sclIds = sclIds + "," + subId;
            }
            foreach (CheckboxListItem item in AddNewRPList) {
                if (item.IsChecked) {
                    if (scl == "") scl = item.Value + "~" + item.Label;
                    else scl = scl + "^" + item.Value + "~" + item.Label;
                    if (sclIds == "") sclIds = item.Value;
                    else sclIds = sclIds + "," + item.Value;
                }
            }
            // Online, the id list is posted and the full list replaces
            // _Variables.CurrentSubContractors even if the post fails, because
            // TryToUpdateRespParty catches its errors. Offline, the full list is first stored on
            // the job row.
            if (_Variables.JobStat == "online") {
                await TryToUpdateRespParty(sclIds);
                _Variables.CurrentSubContractors = scl;
            }
            else {
                ArrayList queries = new ArrayList();
                queries.Add("UPDATE jobs SET scl = " + SqlText(scl) + " WHERE j = " + SqlNumber(_Variables.CurrentJobId));
                if (queries.Count > 0) {
                    await App.Database.ExecuteTrans(queries);
                    queries = new ArrayList();
                }
                _Variables.CurrentSubContractors = scl;
            }
            // Reopens the picker with the larger list. New parties show unchecked unless their ids
            // are already in scl.
            await ShowSelectedRPs(false);
        }
        /// <summary>
        /// Posts the form with its own HttpClient, which is disposed after the call. The response
        /// is not read, so only an exception shows the error dialog.
        /// </summary>
        private async Task TryToUpdateRespParty(string sclIds) {
            try {
                var form = new Dictionary<string, string> {
                    {"uuid", _Variables.UUID },
                    {"userid", _Variables.Userid},
                    {"jobid", _Variables.CurrentJobId},
                    {"rpList", sclIds}
                };
                using (var httpClient = new HttpClient()) {
                    var content = new FormUrlEncodedContent(form);
                    var response = await httpClient.PostAsync(
                        _Variables.GetServerDomain() + "/loginserv.asmx/updaterespparty",
                        content);
                }
            }
            catch {
                await _DialogService.DisplayAlert(
                    AppResources.ErrorAlertTitle,
                    AppResources.UpdateRespPartyProblemMsg,
                    AppResources.BtnOkay);
            }
        }
        /// <summary>
        /// On failure, shows an error and uses an empty list, so LoadPhotos shows no photos.
        /// </summary>
        private async Task TryToGetSubCatPhotos() {
            try {
                CurrentJobPhotos = await _Service.GetSubCatPhotosAsync(PassedSelectedItem.scid, PassedSelectedItem.ii);
            }
            catch {
                await _DialogService.DisplayAlert(
                    AppResources.ErrorAlertTitle,
                    AppResources.SubCatPhotosErrorMsg,
                    AppResources.BtnOkay);
                CurrentJobPhotos = new List<Photo>();
            }
        }
        /// <summary>
        /// The response is not read, so only an exception reaches the dialog; DeleteInspection
        /// removes the local row either way.
        /// </summary>
        private async Task TryToDeleteObs() {
            try {
                var form = new Dictionary<string, string> {
                    {"userid", _Variables.Userid},
                    {"jobid", _Variables.CurrentJobId},
                    {"uuid", _Variables.UUID },
                    {"cid", PassedSelectedItem.cid },
                    {"scid", PassedSelectedItem.scid },
                    {"ii", PassedSelectedItem.ii }
                };
                HttpResponseMessage response = await _Service.PostAsync(
                    _Variables.GetServerDomain() + "/loginserv.asmx/deleteobs",
                    new FormUrlEncodedContent(form));
            }
            catch {
                await _DialogService.DisplayAlert(
                    AppResources.ErrorAlertTitle,
                    AppResources.DeleteObsErrorMsg,
                    AppResources.BtnOkay);
            }
        }
        /// <summary>
        /// Returns the response body from GetJsonString. If anything throws, it shows an error and
        /// returns null, which UpdateInspection treats as "do not save locally".
        /// </summary>
        private async Task<string> TryToUpdateObs() {
            try {
                var form = new Dictionary<string, string> {
                    {"userid", _Variables.Userid},
                    {"jobid", _Variables.CurrentJobId},
                    {"uuid", _Variables.UUID },
                    {"obj", JsonConvert.SerializeObject(Observations)},
                };
                HttpResponseMessage response = await _Service.PostAsync(
                    _Variables.GetServerDomain() + "/loginserv.asmx/updateobs",
                    new FormUrlEncodedContent(form));
                string jsonString = await _Service.GetJsonString(response);
                return jsonString;
            }
            catch {
                await _DialogService.DisplayAlert(
                    AppResources.ErrorAlertTitle,
                    AppResources.UpdateObsErrorMsg,
                    AppResources.BtnOkay);
                return null;
            }
        }
        /// <summary>
        /// Reads CurrentPhotoDescription when called, before AddPhotosAsync clears it after the
        /// batch.
        /// </summary>
        private async Task TryToUpdatePhoto(byte[] b) {
            try {
                await _Service.UpdatePhotoAsync(_Variables.CurrentJobId, PassedSelectedItem.scid, "0", CurrentPhotoDescription, b, PassedSelectedItem.ii);
            }
            catch {
                await _DialogService.DisplayAlert(
                    AppResources.ErrorAlertTitle,
                    AppResources.UpdatePhotoErrorMsg,
                    AppResources.BtnOkay);
            }
        }
        /// <summary>
        /// Wraps the value in single quotes and doubles any quote inside it; null becomes ''.
        /// O'Neil becomes 'O''Neil'.
        /// </summary>
        private static string SqlText(string value) {
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }
        /// <summary>
        /// An integer string is written bare and anything else as quoted text. "42" and " 42 " give
        /// 42, "-1" gives -1, and "abc" gives 'abc'.
        /// </summary>
        private static string SqlNumber(string value) {
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number)
                ? number.ToString(CultureInfo.InvariantCulture)
                : SqlText(value);
        }
        #endregion [  Methods  ]
    }
}
