/*
 * Drives the detail page for one inspection subcategory, working on the shared static
 * PassedSelectedItem. On first appearance it copies that item's fields into bindable properties,
 * fills the two dropdowns from the local database, builds the responsible-party checklist and
 * loads photos, either from the REST service when the job is online or from the jobpics table when
 * offline. Each photo added to Photos is saved at once (uploaded, or written to disk with a
 * jobpics row), and a throttled second listener on the same collection reloads the photo list once
 * the saves settle. Three visibility flags switch the page between the main form and two
 * responsible-party panels, which edit the comma-separated id list on the item and the '^'/'~'
 * delimited list of available parties. Saving writes the edits back to the item and hands it to
 * InspectSubCatViewModel before going back, and leaving either way resets _initialLoad so the next
 * appearance loads from scratch.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.IO;
using Xamarin.Forms;
using Xamarin.Essentials;
using Splat;
using Services = SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyInspection.Models;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Globalization;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using resx = SafetyReports.Resources;
using SafetyInspection.Services;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// Callers must set the static PassedSelectedItem before the page appears, because
    /// OnPageAppearing and almost every command read it without a null check.
    /// </summary>
    public class InspectSubCatDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// These services come from the constructor arguments, or from the Splat locator when the
        /// arguments are null, as they always are through the parameterless constructor.
        /// </summary>
        private readonly Services.IRestService _Service;
        private readonly Services.Routing.IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly Services.Dialogs.IDialogService _DialogService;

        /// <summary>
        /// Copied from _Variables.CurrentSubContractors by ShowSelectedRPs. Entries are separated
        /// by '^' and each is "id~label", e.g. "^12~North^15~South". LoadNewRPs and AddNewRPs read
        /// it afterwards.
        /// </summary>
        private string AvailableSubContractorList = "";
        /// <summary>
        /// Comma-separated ids of the checked parties, copied from PassedSelectedItem.scl, e.g.
        /// "15" or "12,20".
        /// </summary>
        private string SelectedSubContractorList = "";

        /// <summary>
        /// Checked on every appearance, including after the first load. When true, the photo list
        /// reloads once and the flag is cleared.
        /// </summary>
        public static bool reloadPhotos;
        /// <summary>
        /// Stays false until the first-appearance block has filled the form. While it is false,
        /// Collection_ItemAdded and UpdateFromDatabase do nothing. UpdateInspection and
        /// CancelInspection reset it so the next appearance reloads everything.
        /// </summary>
        private bool _initialLoad;

        /// <summary>
        /// The single item this page edits. It is shared through a static property and changed in
        /// place: LoadPhotos replaces its Photos, AcceptRPs its scl, and UpdateInspection its
        /// remaining fields.
        /// </summary>
        public static subCatDisplay PassedSelectedItem { get; set; }

        /// <summary>
        /// This flag, together with RPStackOneIsVisible and RPStackTwoIsVisible, chooses which of
        /// the main form, the selected-party panel or the add-new-party panel is shown.
        /// </summary>
        private bool _MainStackIsVisible = true;

        public CheckboxColor CheckboxColor { get; set; }

        private byte[] _ImageSource;
        public byte[] ImageSource
        {
            get => _ImageSource;
            set => SetProperty(ref _ImageSource, value);
        }

        public bool MainStackIsVisible
        {
            get => _MainStackIsVisible;
            set
            {
                SetProperty(ref _MainStackIsVisible, value);
            }
        }

        private string _SubCatName = "";
        public string SubCatName
        {
            get => _SubCatName;
            set
            {
                SetProperty(ref _SubCatName, value);
            }
        }

        private string _refText = "";
        public string refText
        {
            get => _refText;
            set
            {
                SetProperty(ref _refText, value);
            }
        }

        private bool _ShowRec = true;
        public bool ShowRec
        {
            get => _ShowRec;
            set
            {
                SetProperty(ref _ShowRec, value);
            }
        }

        /// <summary>
        /// Holds raw image bytes as they arrive. Each addition is saved right away by
        /// Collection_ItemAdded. The collection is cleared on every load, so the saved photos are
        /// shown through PhotosForDisplay, not here.
        /// </summary>
        private ObservableCollection<byte[]> _Photos;
        public ObservableCollection<byte[]> Photos
        {
            get => _Photos;
            set
            {
                SetProperty(ref _Photos, value);
            }
        }

        /// <summary>
        /// Rebuilt from scratch by each LoadPhotos call, from server data when online or from
        /// jobpics rows when offline.
        /// </summary>
        public ObservableCollection<SafetyInspection.Models.Photo> PhotosForDisplay { get; }

        /// <summary>
        /// True while LoadPhotos clears and refills the collections, so collection events raised
        /// during a load are not treated as new photos.
        /// </summary>
        bool _IsLoadingPhotos;
        /// <summary>
        /// Set by Collection_ItemAdded after it starts a save. UpdateFromDatabase reloads only when
        /// this is set, then clears it.
        /// </summary>
        bool _IsSavingPhotos;
        /// <summary>
        /// The throttled view of Photos.CollectionChanged that the constructor subscribes to
        /// UpdateFromDatabase.
        /// </summary>
        IObservable<EventPattern<NotifyCollectionChangedEventArgs>> _ItemAddedObservable;

        /// <summary>
        /// Setting this triggers the check-then-navigate logic in OnPropertyChanged.
        /// </summary>
        private SafetyInspection.Models.Photo _SelectedPhoto;
        public SafetyInspection.Models.Photo SelectedPhoto
        {
            get => _SelectedPhoto;
            set
            {
                SetProperty(ref _SelectedPhoto, value);
            }
        }

        /// <summary>
        /// Any non-empty value raises an alert from OnPropertyChanged. The word "images" in the
        /// message is replaced with a localized word first.
        /// </summary>
        private string _PhotoPickerErrorMessage = "";
        public string PhotoPickerErrorMessage
        {
            get { return _PhotoPickerErrorMessage; }
            set { SetProperty(ref _PhotoPickerErrorMessage, value); }
        }

        private bool _ImportantCb;
        public bool ImportantCb
        {
            get { return _ImportantCb; }
            set { SetProperty(ref _ImportantCb, value); }
        }

        private string _Comments = "";
        public string Comments
        {
            get { return _Comments; }
            set { SetProperty(ref _Comments, value); }
        }

        private bool _ImmediatelyCorrectedCb;
        public bool ImmediatelyCorrectedCb
        {
            get { return _ImmediatelyCorrectedCb; }
            set { SetProperty(ref _ImmediatelyCorrectedCb, value); }
        }

        public Command OshaStandardCommand { get; }
        public Command RecommendationCommand { get; }

        public Command AddInstanceCommand { get; }

        private string _SevertyRatingHeader = "";
        public string SevertyRatingHeader
        {
            get { return _SevertyRatingHeader; }
            set { SetProperty(ref _SevertyRatingHeader, value); }
        }

        private DropDownListItem _SelectedSeverityRating;
        public DropDownListItem SelectedSeverityRating
        {
            get { return _SelectedSeverityRating; }
            set { SetProperty(ref _SelectedSeverityRating, value); }
        }
        public ObservableCollection<DropDownListItem> SeverityRatingList { get; }

        private string _ContributingFactorHeader = "";
        public string ContributingFactorHeader
        {
            get { return _ContributingFactorHeader; }
            set { SetProperty(ref _ContributingFactorHeader, value); }
        }

        private DropDownListItem _SelectedContributingFactor;
        public DropDownListItem SelectedContributingFactor
        {
            get { return _SelectedContributingFactor; }
            set { SetProperty(ref _SelectedContributingFactor, value); }
        }
        public ObservableCollection<DropDownListItem> ContributingFactorList { get; }

        /// <summary>
        /// Worked out in OnPageAppearing from the item's i and fc fields.
        /// </summary>
        private bool _IsNegative = true;
        public bool IsNegative
        {
            get { return _IsNegative; }
            set { SetProperty(ref _IsNegative, value); }
        }

        private bool _RPsIsVisible = true;
        public bool RPsIsVisible
        {
            get => _RPsIsVisible;
            set
            {
                SetProperty(ref _RPsIsVisible, value);
            }
        }

        public Command AddRPCommand { get; }

        /// <summary>
        /// Starts as the plain resource label. ShowSelectedRPs and AcceptRPs replace it with
        /// "&lt;count&gt; &lt;selected text&gt;".
        /// </summary>
        private string _AddRPText = resx.AppResources.LblResponsibleParty;
        public string AddRPText
        {
            get { return _AddRPText; }
            set { SetProperty(ref _AddRPText, value); }
        }


        private bool _AutoCropPhotos;
        public bool AutoCropPhotos
        {
            get { return _AutoCropPhotos; }
            set { SetProperty(ref _AutoCropPhotos, value); }
        }

        private string _CurrentPhotoDescription;
        public string CurrentPhotoDescription
        {
            get { return _CurrentPhotoDescription; }
            set { SetProperty(ref _CurrentPhotoDescription, value); }
        }

        /// <summary>
        /// A height in list rows of 50 units, kept as a string. LoadPhotos sets it to (count + 1) *
        /// 50, e.g. 3 photos give "200".
        /// </summary>
        private string _PhotoListHeight = "0";
        public string PhotoListHeight
        {
            get { return _PhotoListHeight; }
            set { SetProperty(ref _PhotoListHeight, value); }
        }

        private string _PhotosUsed = "";
        public string PhotosUsed
        {
            get { return _PhotosUsed; }
            set { SetProperty(ref _PhotosUsed, value); }
        }

        private bool _PhotoIsVisible = true;
        public bool PhotoIsVisible
        {
            get => _PhotoIsVisible;
            set
            {
                SetProperty(ref _PhotoIsVisible, value);
            }
        }

        /// <summary>
        /// The number of photos the picker may add. It is 6 outside app mode "B". In mode "B",
        /// CheckAppModeStats lowers it to the server's remaining count, down to 0.
        /// </summary>
        private Int32 _MaxNumberOfImages = 6;
        public Int32 MaxNumberOfImages
        {
            get => _MaxNumberOfImages;
            set
            {
                SetProperty(ref _MaxNumberOfImages, value);
            }
        }

        public Command UpdatCommand { get; }
        public Command CancelInspectionCommand { get; }

        /// <summary>
        /// The r value for the next offline jobpics row. It is kept negative: it starts at MIN(r) -
        /// 2, or -1 if that is not negative, and it drops by one before each offline save. For
        /// example, MIN(r) = -3 gives -5, and the first save inserts -6.
        /// </summary>
        int picId;

        private bool _RPStackOneIsVisible;
        public bool RPStackOneIsVisible
        {
            get => _RPStackOneIsVisible;
            set
            {
                SetProperty(ref _RPStackOneIsVisible, value);
            }
        }
        public Command AddMoreRPsCommand { get; }

        private string _RPSearch = "";
        public string RPSearch
        {
            get { return _RPSearch; }
            set { SetProperty(ref _RPSearch, value); }
        }
        public Command SearchRPsCommand { get; }
        public ObservableCollection<CheckboxListItem> RPList { get; }
        public Command AcceptRPsCommand { get; }
        public Command CancelRPsCommand { get; }

        private bool _RPStackTwoIsVisible;
        public bool RPStackTwoIsVisible
        {
            get => _RPStackTwoIsVisible;
            set
            {
                SetProperty(ref _RPStackTwoIsVisible, value);
            }
        }
        private string _AddNewRPSearch = "";
        public string AddNewRPSearch
        {
            get { return _AddNewRPSearch; }
            set { SetProperty(ref _AddNewRPSearch, value); }
        }
        public Command AddNewRPSearchCommand { get; }
        public ObservableCollection<CheckboxListItem> AddNewRPList { get; }
        public Command AddNewRPsCommand { get; }

        /// <summary>
        /// Wires every command to its handler and sets up two listeners on Photos: an immediate
        /// save handler and a throttled reload.
        /// </summary>
        public InspectSubCatDetailViewModel(
            Services.IRestService service,
            Services.Routing.IRoutingService routing)
        : base(routing)
        {
            _Service = service ?? Locator.Current.GetService<Services.IRestService>();
            _Routing = routing ?? Locator.Current.GetService<Services.Routing.IRoutingService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<Services.Dialogs.IDialogService>();

            OshaStandardCommand = new Command(async () => await ViewOshaStandard());
            RecommendationCommand = new Command(async () => await ViewRecommendation());

            Photos = new ObservableCollection<byte[]>();
            // This handler runs synchronously for each change and saves the new bytes. Reloading
            // is left to the throttled subscription below.
            Photos.CollectionChanged += Collection_ItemAdded;

            // A second subscription on the same CollectionChanged event is throttled to 3 seconds,
            // so one reload runs after a burst of added photos settles rather than once per photo.
            // The throttle fires on a background scheduler, so the reload is posted to the main thread.
            _ItemAddedObservable =
                Observable
                    .FromEventPattern<NotifyCollectionChangedEventHandler,
                    NotifyCollectionChangedEventArgs>(
                        handler => Photos.CollectionChanged += handler,
                        handler => Photos.CollectionChanged -= handler)
                    .Throttle(TimeSpan.FromMilliseconds(3000));
            // UpdateFromDatabase checks _IsSavingPhotos itself, so throttled events that come only
            // from Clear calls during a load do nothing.
            _ItemAddedObservable.Subscribe(query => Xamarin.Forms.Device.BeginInvokeOnMainThread(UpdateFromDatabase));

            PhotosForDisplay = new ObservableCollection<SafetyInspection.Models.Photo>();

            AddInstanceCommand = new Command(async () => await AddInstance());

            SeverityRatingList = new ObservableCollection<DropDownListItem>();
            ContributingFactorList = new ObservableCollection<DropDownListItem>();

            AddRPCommand = new Command(async () => await ShowSelectedRPs(false));

            UpdatCommand = new Command(async () => await UpdateInspection());
            CancelInspectionCommand = new Command(async () => await CancelInspection());

            AddMoreRPsCommand = new Command(async () => await AddMoreRPs());
            SearchRPsCommand = new Command(async () => await SearchRPs());
            RPList = new ObservableCollection<CheckboxListItem>();
            AcceptRPsCommand = new Command(async () => await AcceptRPs());
            CancelRPsCommand = new Command(async () => await CancelRPs());

            AddNewRPList = new ObservableCollection<CheckboxListItem>();
            AddNewRPSearchCommand = new Command(async () => await SearchNewRPs());
            AddNewRPsCommand = new Command(async () => await AddNewRPs());

            // The checkbox color is fixed once per view model, from a _Variables flag.
            CheckboxColor = _Variables.IsValvoToEHS ? CheckboxColor.Toolbox : CheckboxColor.Primary;
        }

        /// <summary>
        /// Used when the page creates the view model with no arguments. Passing nulls makes every
        /// service come from the locator.
        /// </summary>
        public InspectSubCatDetailViewModel() : this(null, null)
        {

        }

        /// <summary>
        /// Refreshes the gallery flag when online, fills the form on first appearance, reloads
        /// photos on request, refreshes mode "B" photo limits, and finally applies the gallery flag
        /// to photo visibility.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            // Both checks must pass before the server is asked. Otherwise PhotoGalleryEnabled
            // keeps its last value.
            if (await _Variables.HasNetwork(true) && Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                _Variables.PhotoGalleryEnabled = await _Service.GetPhotoControlFlagAsync();
            }

            if (!_initialLoad)
            {
                IsBusy = true;
                // Clearing here does not trigger a save, because _initialLoad is still false and a
                // Clear carries no new items.
                Photos.Clear();
                SubCatName = PassedSelectedItem.n;
                if(PassedSelectedItem.r!=null)
                {
                    // The text before the first '~' is shown as the reference. ViewOshaStandard
                    // later uses the text after it as a URL.
                    refText = PassedSelectedItem.r.Split('~')[0];
                }

                if(PassedSelectedItem.rec==null)
                {
                    ShowRec = false;
                }
                else
                {
                    ShowRec = true;
                }

                // Both dropdown lists must be filled before the saved values are selected further
                // down, or FirstOrDefault would find nothing.
                await LoadSeverityRating();
                await LoadContributingFactors();

                // Passing true builds RPList and the selected-count label while leaving the party
                // panel hidden.
                await ShowSelectedRPs(true);

                // Only the exact string "1" checks the box. Any other value, including null,
                // leaves it unchecked.
                if (PassedSelectedItem.im == "1")
                {
                    ImportantCb = true;
                }
                else
                {
                    ImportantCb = false;
                }
                Comments = PassedSelectedItem.ic;
                if (PassedSelectedItem.iv == "Y")
                {
                    ImmediatelyCorrectedCb = true;
                }
                else
                {
                    ImmediatelyCorrectedCb = false;
                }

                // A stored value with no matching entry gives a null selection. A stored "-1"
                // (severity) or "" (contributing factor) selects the "None" entry that the loaders
                // put first.
                SelectedSeverityRating = SeverityRatingList.FirstOrDefault(x => x.Value == PassedSelectedItem.ip);
                SelectedContributingFactor = ContributingFactorList.FirstOrDefault(x => x.Value == PassedSelectedItem.udfOne);

                // This is set before LoadPhotos so that photos added after the first load are
                // saved. LoadPhotos guards its own clears with _IsLoadingPhotos.
                _initialLoad = true;

                await LoadPhotos();

                // Outside mode "B" there is no usage text and a fixed limit of 6. Mode "B" limits
                // are set by CheckAppModeStats below.
                if (_Variables.AppMode != "B")
                {
                    PhotosUsed = "";
                    PhotoIsVisible = _Variables.PhotoGalleryEnabled;
                    MaxNumberOfImages = 6;
                }

                if (_Variables.JobStat == "offline")
                {
                    // Takes the smallest r in jobpics and moves two below it, so offline rows keep
                    // counting downward below any existing ids.
                    List<jobpics> jpResults = await App.Database.QueryJobPicsTable("Select MIN(r) as r from jobpics");
                    picId = jpResults[0].r - 2;

                    if ((picId >= 0))
                    {
                        picId = -1;
                    }
                }

                //determine sisnegative
                if (PassedSelectedItem.i == "F" || Int32.Parse(PassedSelectedItem.fc) > 0)
                {
                    // When i is "F" the fc field is not parsed. Otherwise fc must be an integer
                    // string, because Int32.Parse throws on anything else. Any count above zero
                    // marks the item negative.
                    IsNegative = true;
                }
                else
                {
                    IsNegative = false;
                }

                // Only the exact string "Y" turns auto-crop on.
                if(_Variables.AutoCropPhotos=="Y")
                {
                    AutoCropPhotos = true;
                }
                else
                {
                    AutoCropPhotos = false;
                }
                
                CurrentPhotoDescription = "";

                IsBusy = false;
            }

            if (reloadPhotos)
            {
                // The flag is cleared before loading, and the observation page's flag is cleared
                // with it, so one request causes one reload.
                reloadPhotos = false;
                // make sure observation view model doesn't need to reload
                InspectObservationViewModel.reloadPhotos = false;
                IsBusy = true;
                await LoadPhotos();
                IsBusy = false;
            }

            if (_Variables.AppMode == "B")
            {
                // In mode "B" the remaining-photo count is asked for on every appearance, not only
                // the first.
                await CheckAppModeStats();
            }

            // Runs after every other step, so photo visibility always ends as the gallery flag
            // refreshed at the top of this method.
            PhotoIsVisible = _Variables.PhotoGalleryEnabled;
        }

        /// <summary>
        /// Reacts to two property changes after the base notification: choosing a photo, and
        /// receiving a picker error message.
        /// </summary>
        protected async override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(this.SelectedPhoto) && this.SelectedPhoto != null)
            {
                // An empty file path marks a photo saved offline with no stored path (LoadPhotos
                // sets "" for those), so an alert is shown instead of opening it.
                if (SelectedPhoto.file == "")
                {
                    await _DialogService.DisplayAlert(resx.AppResources.NotificationAlertTitle, resx.AppResources.PicUploadedOfflineValidateMsg, resx.AppResources.BtnOkay);
                }
                else if (_Variables.CheckFile(SelectedPhoto.file) != "")
                {
                    await _DialogService.DisplayAlert(resx.AppResources.NotificationAlertTitle, resx.AppResources.SelectedPhotoValidateMsg, resx.AppResources.BtnOkay);
                }
                else
                {
                    // The photo detail page reads its item from this static property, so it has to
                    // be set before navigating.
                    InspectSubCatPhotoDetailViewModel.PassedSelectedItem = this.SelectedPhoto;
                    _Routing.NavigateTo("InspectSubCatPhotoDetail");
                }
            }
            if (propertyName == nameof(this.PhotoPickerErrorMessage) && this.PhotoPickerErrorMessage != "")
            {
                await _DialogService.DisplayAlert(resx.AppResources.PhotoUploadErrorTitle, this.PhotoPickerErrorMessage.Replace("images", resx.AppResources.SmlPhotosMsg), resx.AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// The hardware back button goes through the same confirmation as the cancel command.
        /// </summary>
        protected override Task OnBackButton(object source)
        {
            return CancelInspection();
        }

        /// <summary>
        /// Expects r as "header~url", because parts[1] is read without checking that it exists.
        /// Android opens the URL with the system launcher. Other platforms pass header, URL and
        /// standard text to the in-app view through static fields.
        /// </summary>
        private async Task ViewOshaStandard()
        {
            string[] parts = PassedSelectedItem.r.Split('~');

            if (DeviceInfo.Platform.ToString().ToLower() == "android")
            {
                await Xamarin.Essentials.Launcher.OpenAsync(parts[1]);
            } else
            {
                Views.ViewOSHAStandard.Header = parts[0];
                Views.ViewOSHAStandard.OSHAURL = parts[1];
                if (PassedSelectedItem.n.IndexOf("?") > -1)
                {
                    // Takes the text after the first '?' in n and removes the "(Photo)" and
                    // "(Notes)" markers. For example, "Guardrails?Item 3(Photo)" gives "Item 3".
                    // Text after a second '?' is dropped.
                    Views.ViewOSHAStandard.Standard = PassedSelectedItem.n.Split('?')[1].Replace("(Photo)", "").Replace("(Notes)", "");
                }
                else
                {
                    Views.ViewOSHAStandard.Standard = "";
                }
                await _Routing.NavigateTo("ViewOshaStandard");
            }
        }

        private async Task ViewRecommendation()
        {
            // The recommendation text is URL-encoded because it travels as a query-string value in
            // the route.
            string recEncode = WebUtility.UrlEncode(PassedSelectedItem.rec);
            await _Routing.NavigateTo("ViewRecommendation?rec=" + recEncode);
        }

        /// <summary>
        /// Reacts only to additions made after the first load and outside a reload; a Clear carries
        /// no NewItems. It turns IsBusy on, and UpdateFromDatabase turns it off once the throttled
        /// reload runs.
        /// </summary>
        private async void Collection_ItemAdded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_initialLoad == true && _IsLoadingPhotos == false && e.NewItems != null)
            {
                IsBusy = true;
                // picId drops once per change event, before saving, so every item in one event
                // gets the same r value.
                picId--;
                // Tells the throttled UpdateFromDatabase that there is a save to pick up.
                _IsSavingPhotos = true;
                await AddPhotosAsync(e.NewItems.Cast<byte[]>());
            }
        }

        /// <summary>
        /// Runs on the main thread about 3 seconds after the last change to Photos. It reloads only
        /// when a save was started, and refreshes the photo limits afterwards.
        /// </summary>
        private async void UpdateFromDatabase()
        {
            if (_initialLoad == true && _IsLoadingPhotos == false && _IsSavingPhotos == true)
            {
                IsBusy = true;

                //delay for processing save
                await Task.Delay(1000);
                _IsSavingPhotos = false;

                await LoadPhotos();

                if (_Variables.AppMode == "B")
                {
                    await CheckAppModeStats();
                }
                else
                {
                    PhotoIsVisible = _Variables.PhotoGalleryEnabled;
                    MaxNumberOfImages = 6;
                }

                IsBusy = false;
            }
            
        }

        /// <summary>
        /// Online, it fetches the item's photos from the service and keeps those not marked for
        /// deletion. Offline, it builds Photo objects from the item's undeleted jobpics rows.
        /// Either way it finishes by sizing the list.
        /// </summary>
        private async Task LoadPhotos()
        {
            if (_Variables.JobStat == "online")
            {
                try
                {
                    subCatDisplay catDisplay = PassedSelectedItem;
                    // The fetched photos are stored on the shared item as well as being displayed
                    // below.
                    catDisplay.Photos = await _Service.GetSubCatPhotosAsync(PassedSelectedItem.s, PassedSelectedItem.ii);
                } catch (Exception)
                {
                    // On failure the alert is posted to the main thread and the method returns
                    // early, leaving both photo collections and the list height as they were.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                        await _DialogService.DisplayAlert(resx.AppResources.NotificationAlertTitle, resx.AppResources.PleaseRetryAgainMsg, resx.AppResources.BtnOkay);
                    });
                    return;
                }

                _IsLoadingPhotos = true;
                Photos.Clear();
                PhotosForDisplay.Clear();
                foreach (SafetyInspection.Models.Photo photo in PassedSelectedItem.Photos)
                {
                    // Server paths come back relative, so the server domain is put in front. The
                    // subcategory's ii is also stamped on each photo.
                    photo.file = _Variables.GetServerDomain() + photo.file;
                    photo.ii = PassedSelectedItem.ii;
                    if (photo.ShouldDelete == false)
                    {
                        PhotosForDisplay.Add(photo);
                    }
                }
                _IsLoadingPhotos = false;
            } else
            {
                _IsLoadingPhotos = true;
                Photos.Clear();
                PhotosForDisplay.Clear();
                // The five parameters fill the placeholders in order: user, job, del flag "0",
                // subcategory s and instance ii.
                List<jobpics> jpResults = await App.Database.QueryJobPicsTable("SELECT jobpics.r, jobpics.j, jobpics.u, jobpics.d, jobpics.p, jobpics.n, jobpics.f, jobpics.s, jobpics.del, jobpics.ii FROM jobpics WHERE jobpics.u = ? and jobpics.j = ? and jobpics.del = ? and jobpics.s = ? and jobpics.ii = ?", new string[] { _Variables.Userid, _Variables.CurrentJobId.ToString(), "0", PassedSelectedItem.s, PassedSelectedItem.ii });
                Int32 counter = 1;
                foreach (jobpics pic in jpResults)
                {
                    Models.Photo photo = new Models.Photo();
                    string catId = "0";
                    // The category id is looked up only when the row has a non-zero s, and the
                    // first matching jobsubcat row must exist. Otherwise it stays "0".
                    if (pic.s != 0)
                    {
                        List<jobsubcat> jResults = await App.Database.QueryJobSubCatTable("SELECT c FROM jobsubcat WHERE mj = ? and s = ?", new string[] { _Variables.CurrentJobId.ToString(), pic.s.ToString() });
                        catId = jResults[0].c.ToString();
                    }
                    photo.jobRecId = pic.r.ToString();
                    // Uses the stored path if the file exists there and keeps an empty path as
                    // empty. Otherwise it keeps the file name, including its leading '/', and puts
                    // it under the current folder path. For example, "/old/dir/new_3.jpg" becomes
                    // GetFolderPath() + "/new_3.jpg".
                    if (File.Exists(pic.n))
                    {
                        photo.file = pic.n;
                    } else
                    {
                        if (pic.n == "")
                        {
                            photo.file = "";
                        } else
                        {
                            int pos = pic.n.LastIndexOf("/");
                            String fileout = pic.n.Substring(pos, pic.n.Length - pos);
                            photo.file = _Variables.GetFolderPath() + fileout;
                        }
                    }
                    photo.desc = pic.d;
                    // Numbers the photos from 1 in query order, e.g. "Photo #2 " followed by the
                    // description.
                    photo.displyName = "Photo #" + counter + " " + photo.desc;
                    photo.modified = pic.f;
                    photo.c = catId;
                    photo.s = pic.s.ToString();
                    photo.ii = pic.ii.ToString();
                    PhotosForDisplay.Add(photo);
                    counter++;
                }
                _IsLoadingPhotos = false;
            }

            // For example, 2 photos give "150". An empty list gives "50", the same value the
            // formula would give for zero photos.
            if(PhotosForDisplay.Count>0)
            {
                PhotoListHeight = ((PhotosForDisplay.Count+1) * 50).ToString();
            } else
            {
                PhotoListHeight = "50";
            }
        }

        /// <summary>
        /// Saves each byte array in turn, uploading it when online or writing it locally when
        /// offline. The current description is used for every photo in the batch and then cleared.
        /// </summary>
        private async Task AddPhotosAsync(IEnumerable<byte[]> enumerable)
        {
            foreach (var bytes in enumerable)
            {
                if (_Variables.JobStat == "online")
                {
                    await TryToUpdatePhoto(bytes);
                }
                else
                {
                    // Finds the first unused name of the form new_N.jpg. new_0 is tested twice
                    // before counting upward, so if new_0 and new_1 exist the file is written as
                    // new_2.jpg.
                    string filePath = _Variables.GetFolderPath() + "new_0.jpg";

                    int counter = 0;
                    while (File.Exists(filePath))
                    {
                        filePath = _Variables.GetFolderPath() + "new_" + counter + ".jpg";
                        counter++;
                    }

                    File.WriteAllBytes(filePath, bytes);

                    ArrayList ary1 = new ArrayList();
                    ary1.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId);
                    // The job's change flag and the new jobpics row go into one transaction. The
                    // description has its quotes doubled. s and ii pass through ToSqlInteger, so
                    // only parsed integers reach the SQL text.
                    ary1.Add("INSERT INTO jobpics(r, j, u, d, p, n, f, s, del, ii) VALUES(" + picId + ", " + _Variables.CurrentJobId + "," + _Variables.Userid + ",'" + this.CurrentPhotoDescription.Replace("'", "''") + "', 'na', '" + filePath + "','Y', " + ToSqlInteger(PassedSelectedItem.s) + ", 0, " + ToSqlInteger(PassedSelectedItem.ii) + ")");
                    if (ary1.Count > 0)
                    {
                        await App.Database.ExecuteTrans(ary1);
                        ary1 = new ArrayList();
                    }
                }
            }
            // Cleared after the loop, so every photo in one batch carries the same description.
            this.CurrentPhotoDescription = "";
        }

        /// <summary>
        /// Adds another instance of this subcategory and then saves and leaves the page. When
        /// online, the server is asked first, but the local row is inserted in both modes.
        /// </summary>
        private async Task AddInstance()
        {
            int instance;
            if (_Variables.JobStat == "online")
            {
                await TryToCreateSubCatInstance();
                instance = 0;
                // The new instance number is one more than the ii of the most recently inserted
                // matching row, or 0 if there is none. For example, a last ii of 2 gives 3.
                List<jobsubcat> jResults = await App.Database.QueryJobSubCatTable("SELECT ii FROM jobsubcat WHERE mj = ? and s = ? and c = ? ORDER BY rowid DESC LIMIT 1", new string[] { _Variables.CurrentJobId.ToString(), PassedSelectedItem.s, PassedSelectedItem.c.ToString() });
                foreach (jobsubcat js in jResults)
                {
                    instance = js.ii + 1;
                }
                ArrayList ary1 = new ArrayList();
                // Copies the job, subcategory, category and the j, jc, m and t columns from one
                // existing row, blanks the answer columns, and sets the new instance number.
                ary1.Add("INSERT INTO jobsubcat SELECT mj, s, c, '', '', '', j, jc, '', '', 0, 0, 0, 0, m, t, '', '', '', '', 0, '', '', '', " + instance + ", 0 FROM jobsubcat WHERE mj = " + _Variables.CurrentJobId + " and s = " + ToSqlInteger(PassedSelectedItem.s) + " and c = " + ToSqlInteger(PassedSelectedItem.c) + " LIMIT 1");
                if (ary1.Count > 0)
                {
                    await App.Database.ExecuteTrans(ary1);
                    ary1 = new ArrayList();
                }
            }
            else
            {
                instance = 0;
                List<jobsubcat> jResults = await App.Database.QueryJobSubCatTable("SELECT ii FROM jobsubcat WHERE mj = ? and s = ? and c = ? ORDER BY rowid DESC LIMIT 1", new string[] { _Variables.CurrentJobId.ToString(), PassedSelectedItem.s, PassedSelectedItem.c.ToString() });
                foreach (jobsubcat js in jResults)
                {
                    instance = js.ii + 1;
                }
                ArrayList ary1 = new ArrayList();
                ary1.Add("INSERT INTO jobsubcat SELECT mj, s, c, '', '', '', j, jc, '', '', 0, 0, 0, 0, m, t, '', '', '', '', 0, '', '', '', " + instance + ", 0 FROM jobsubcat WHERE mj = " + _Variables.CurrentJobId + " and s = " + ToSqlInteger(PassedSelectedItem.s) + " and c = " + ToSqlInteger(PassedSelectedItem.c) + " LIMIT 1");
                if (ary1.Count > 0)
                {
                    await App.Database.ExecuteTrans(ary1);
                    ary1 = new ArrayList();
                }
            }

            // Sets a static flag on the subcategory list view model before UpdateInspection hands
            // back the item and navigates back.
            InspectSubCatViewModel.addedNewInstance = true;
            await UpdateInspection();
        }

        /// <summary>
        /// Turns a value into a long through its invariant-culture text, accepting surrounding
        /// whitespace and a sign, e.g. " 7 " gives 7. Text that is not an integer, or null (which
        /// becomes ""), throws FormatException.
        /// </summary>
        private static long ToSqlInteger(object value)
        {
            return long.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Copies the form back onto the shared item, hands it to InspectSubCatViewModel, resets
        /// _initialLoad and goes back.
        /// </summary>
        private async Task UpdateInspection()
        {
            if (ImportantCb == true)
            {
                PassedSelectedItem.im = "1";
            }
            else
            {
                PassedSelectedItem.im = "0";
            }

            // Single quotes are removed from the comments before they are stored.
            PassedSelectedItem.ic = Comments.Replace("'", "");

            if (ImmediatelyCorrectedCb == true)
            {
                PassedSelectedItem.iv = "Y";
            }
            else
            {
                PassedSelectedItem.iv = "N";
            }

            // A null dropdown selection leaves the item's existing value unchanged instead of
            // clearing it.
            if (SelectedSeverityRating != null)
            {
                PassedSelectedItem.ip = SelectedSeverityRating.Value;
            }

            if (SelectedContributingFactor != null)
            {
                PassedSelectedItem.udfOne = SelectedContributingFactor.Value;
            }

            InspectSubCatViewModel.UpdatedItemFromSubCatDetailPage = PassedSelectedItem;
            _initialLoad = false;

            await Routing.GoBack();
        }

        /// <summary>
        /// Goes back only if the user confirms. Form edits held only in the bound properties are
        /// dropped, but any scl change already written by AcceptRPs stays on the item.
        /// </summary>
        private async Task CancelInspection()
        {
            if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(resx.AppResources.ConfirmCancelTitle, resx.AppResources.ConfirmCancelMsg, resx.AppResources.BtnOkay, resx.AppResources.BtnNo))
            {
                InspectSubCatViewModel.UpdatedItemFromSubCatDetailPage = PassedSelectedItem;
                _initialLoad = false;

                await Routing.GoBack();
            }
        }

        /// <summary>
        /// Puts a "None" entry with value "-1" first, then one entry per severityRatings row. The
        /// header comes from the first row's dn: the localized default if dn contains "Severity
        /// Rating", otherwise dn plus a localized "(Optional)" suffix, e.g. "Risk Level
        /// (Optional)".
        /// </summary>
        private async Task LoadSeverityRating()
        {
            var results = await App.Database.QuerySeverityRatingsTable("SELECT i, dn, n FROM severityRatings");
            DropDownListItem _ddlItem = new DropDownListItem();
            _ddlItem.Value = "-1";
            _ddlItem.Text = "None";

            if(_ddlItem.Text == "None")
            {
                // The "None" text is swapped for the resource string only when the app is not in
                // English.
                if (!_Variables.IsEnglish())
                {
                    _ddlItem.Text = resx.AppResources.DdlItemNone;
                }
            }

            SeverityRatingList.Add(_ddlItem);

            int counter = 0;
            foreach (var severityRating in results)
            {
                if (counter == 0)
                {
                    SevertyRatingHeader = severityRating.dn.Contains("Severity Rating") ? resx.AppResources.DdlSeverityRatingOptional : severityRating.dn + " (" + resx.AppResources.LblOptional +")";
                }
                _ddlItem = new DropDownListItem();
                _ddlItem.Value = severityRating.i;
                _ddlItem.Text = severityRating.n;
                SeverityRatingList.Add(_ddlItem);
                counter++;
            }
        }

        /// <summary>
        /// Follows the same pattern as LoadSeverityRating, except the "None" entry has the value ""
        /// and the header test looks for "Contributing Factor".
        /// </summary>
        private async Task LoadContributingFactors()
        {
            var results = await App.Database.QueryContributingFactorsTable("SELECT i, dn, n FROM contributingFactors");
            DropDownListItem _ddlItem = new DropDownListItem();
            _ddlItem.Value = "";
            _ddlItem.Text = "None";

            if (_ddlItem.Text == "None")
            {
                if (!_Variables.IsEnglish())
                {
                    _ddlItem.Text = resx.AppResources.DdlItemNone;
                }
            }

            ContributingFactorList.Add(_ddlItem);

            int counter = 0;
            foreach (var contributingFactor in results)
            {
                if (counter == 0)
                {
                    ContributingFactorHeader = contributingFactor.dn.Contains("Contributing Factor") ? resx.AppResources.DdlContributingFactorOptional : contributingFactor.dn + " (" + resx.AppResources.LblOptional + ")";
                }
                _ddlItem = new DropDownListItem();
                _ddlItem.Value = contributingFactor.i;
                _ddlItem.Text = contributingFactor.n;
                ContributingFactorList.Add(_ddlItem);
                counter++;
            }
        }

        /// <summary>
        /// Works only when the job is online. Any of the five exact "Photos: N of 5 used" replies,
        /// for N from 0 to 4, sets the limit to 5 - N; e.g. "Photos: 2 of 5 used" gives 3.
        /// </summary>
        private async Task CheckAppModeStats()
        {
            if (_Variables.JobStat == "online")
            {
                string results = await TryToCheckAppModeStats();
                if(results == "Photos: 0 of 5 used" || results == "Photos: 1 of 5 used" || results == "Photos: 2 of 5 used" || results == "Photos: 3 of 5 used" || results == "Photos: 4 of 5 used")
                {
                    PhotosUsed = results;
                    PhotoIsVisible = _Variables.PhotoGalleryEnabled;
                    if (results == "Photos: 0 of 5 used")
                    {
                        MaxNumberOfImages = 5;
                    }
                    else if (results == "Photos: 1 of 5 used")
                    {
                        MaxNumberOfImages = 4;
                    }
                    else if (results == "Photos: 2 of 5 used")
                    {
                        MaxNumberOfImages = 3;
                    }
                    else if (results == "Photos: 3 of 5 used")
                    {
                        MaxNumberOfImages = 2;
                    }
                    else if (results == "Photos: 4 of 5 used")
                    {
                        MaxNumberOfImages = 1;
                    }
                }
                else
                {
                    PhotosUsed = resx.AppResources.MaxPhotoValidateMsg;
                    PhotoIsVisible = false;
                    MaxNumberOfImages = 0;
                }
            }
        }

        /// <summary>
        /// Rebuilds RPList from the available parties whose label contains RPSearch (ignoring
        /// case), checking those whose id is in scl. The label shows how many listed parties are
        /// checked. With no available parties the whole section is hidden and RPList stays empty.
        /// </summary>
        async Task ShowSelectedRPs(bool defaultLoad)
        {
            // The navigation back button is hidden on the app's main page while these panels are
            // in use.
            Xamarin.Forms.NavigationPage.SetHasBackButton(Xamarin.Forms.Application.Current.MainPage, false);
            RPList.Clear();
            AvailableSubContractorList = _Variables.CurrentSubContractors;
            SelectedSubContractorList = PassedSelectedItem.scl;

            if (AvailableSubContractorList != "")
            {
                string[] SubArray = AvailableSubContractorList.Split('^');
                string[] SubSelArray = SelectedSubContractorList.Split(',');

                int counter = 0;

                foreach (string s in SubArray)
                {
                    if (s != "")
                    {
                        // Each entry must contain '~', because subS[1] is read without a check.
                        // For example, with "^12~North^15~South" and scl "15", North is added
                        // unchecked and South checked.
                        string[] subS = s.Split('~');
                        if (RPSearch == "" || (RPSearch != "" && subS[1].ToLower().Contains(RPSearch.ToLower())))
                        {
                            if (SelectedSubContractorList != "")
                            {
                                bool isOn = false;
                                foreach (string sel in SubSelArray)
                                {
                                    if (sel != "")
                                    {
                                        // isOn is reset for each non-empty id and the loop stops
                                        // at the first match, so it ends true only when this
                                        // party's id appears in scl.
                                        isOn = false;
                                        if (subS[0] == sel)
                                        {
                                            isOn = true;
                                            counter++;
                                            break;
                                        }
                                    }
                                }
                                RPList.Add(new CheckboxListItem { Color = CheckboxColor.Default, Value = subS[0], Label = subS[1], IsChecked = isOn });
                            }
                            else
                            {
                                RPList.Add(new CheckboxListItem { Color = CheckboxColor.Default, Value = subS[0], Label = subS[1], IsChecked = false });
                            }
                        }

                    }
                }

                // The count covers only parties shown by the current search, not hidden
                // selections.
                AddRPText = counter + " " + resx.AppResources.BtnRPsSelected;

                // true builds the list silently during the first load. false opens panel one and
                // closes the main form and panel two.
                if (defaultLoad == true)
                {
                    RPStackOneIsVisible = false;
                }
                else
                {
                    MainStackIsVisible = false;
                    RPStackOneIsVisible = true;
                    RPStackTwoIsVisible = false;
                }
            }
            else
            {
              RPsIsVisible = false;
            }
        }

        /// <summary>
        /// Opens the add-new-party panel on its own and fills it with candidates.
        /// </summary>
        private async Task AddMoreRPs()
        {
            Xamarin.Forms.NavigationPage.SetHasBackButton(Xamarin.Forms.Application.Current.MainPage, false);
            MainStackIsVisible = false;
            RPStackOneIsVisible = false;
            RPStackTwoIsVisible = true;

            await LoadNewRPs();
        }

        private async Task SearchRPs()
        {
            await ShowSelectedRPs(false);
        }

        /// <summary>
        /// Rebuilds scl from two sources: ids already selected that the current search does not
        /// show, then each checked listed party. This keeps selections hidden by a search from
        /// being lost.
        /// </summary>
        private async Task AcceptRPs()
        {
            MainStackIsVisible = true;
            RPStackOneIsVisible = false;
            //Retrieve All Selected Contractor IDs, keeping those the search does not show
            string result = "";
            int counter = 0;
            // For example, with scl "12,15,20" and a search showing only 15 and 30, checking 30
            // and unchecking 15 gives "12,20,30" and a count of 3.
            foreach (string prev in (PassedSelectedItem.scl ?? "").Split(','))
            {
                if (prev != "" && !RPList.Any(x => x.Value == prev))
                {
                    result = result == "" ? prev : result + "," + prev;
                    counter++;
                }
            }
            foreach (CheckboxListItem c in RPList)
            {
                if (c.IsChecked == true)
                {
                    if (result == "")
                    {
                        result = c.Value;
                    }
                    else
                    {
                        // This duplicate check compares whole ids already in the list.
                        if (!result.Split(',').Contains(c.Value)) //--make sure there are no duplicates
                        {
                            result = result + "," + c.Value;
                        }
                    }
                    counter++;
                }
            }

            AddRPText = counter + " " + resx.AppResources.BtnRPsSelected;

            // Written straight onto the shared item, so the change stays even if the page is later
            // cancelled.
            PassedSelectedItem.scl = result;
        }

        /// <summary>
        /// Only closes the panel. scl is unchanged, and the next ShowSelectedRPs rebuilds the check
        /// states from it.
        /// </summary>
        private async Task CancelRPs()
        {
            MainStackIsVisible = true;
            RPStackOneIsVisible = false;
        }

        private async Task SearchNewRPs()
        {
            await LoadNewRPs();
        }

        /// <summary>
        /// Lists responsible parties from the local table whose name contains AddNewRPSearch,
        /// leaving out parties already in the available list. The customer filter depends on the
        /// sci setting.
        /// </summary>
        private async Task LoadNewRPs()
        {
            var aResults = await App.Database.QueryAccountSettingsTable("SELECT * FROM accountSettings");
            string sci = "";
            // When accountSettings has several rows, the loop leaves sci holding the last one.
            foreach (accountSettings aS in aResults)
            {
                sci = aS.sci;
            }
            //only add the first 50 to the list control if not searching, if searching return first 1000
            Int32 addRows = 1000;
            if (AddNewRPSearch == "")
            {
                addRows = 50;
            }
            AddNewRPList.Clear();
            List<responsibleParties> results;
            if (sci == "N")
            {
                // When sci is "N", the customer's excluded parties are left out. For any other
                // value, only the customer's included parties are listed. The search text is
                // wrapped in '%' for LIKE, and the row limit is passed as a parameter.
                results = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i NOT IN (" + "SELECT i FROM responsiblePartiesCustomerExcludes WHERE c = " + _Variables.CurrentCustomerId + ")" + " LIMIT ?", new string[] { "%" + AddNewRPSearch + "%" , addRows.ToString() });
            }
            else
            {
                results = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i IN (" + "SELECT i FROM responsiblePartiesCustomerIncludes WHERE c = " + _Variables.CurrentCustomerId + ")" + " LIMIT ?", new string[] { "%" + AddNewRPSearch + "%", addRows.ToString() });
            }

            foreach (responsibleParties rp in results)
            {
                // A party is skipped if its "id~name" text already appears in the available list,
                // whether or not a '^' comes before it.
                if (AvailableSubContractorList.IndexOf("^" + rp.i + "~" + rp.n) < 0 && AvailableSubContractorList.IndexOf(rp.i + "~" + rp.n) < 0)
                {
                    AddNewRPList.Add(new CheckboxListItem { Color = CheckboxColor.Default, Value = rp.i, Label = rp.n, IsChecked = false});
                }
            }
        }

        /// <summary>
        /// Adds the checked new parties to the available list and saves that list. It does not
        /// select them: scl is left unchanged.
        /// </summary>
        private async Task AddNewRPs()
        {
            string scl = "";
            string res = "";
            // The rebuilt list keeps every existing party, whatever the current search, plus the
            // newly checked ones.
            foreach (CheckboxListItem c in AvailableSubContractorList.Split('^').Where(s => s != "").Select(s => s.Split('~')).Select(p => new CheckboxListItem { Value = p[0], Label = p[1] })) //add the RPs
            {
                if (scl == "")
                {
                    scl = c.Value + "~" + c.Label;
                }
                else
                {
                    scl = scl + "^" + c.Value + "~" + c.Label;
                }
                if (res == "")
                {
                    res = c.Value;
                }
                else
                {
                    res = res + "," + c.Value;
                }
            }
            foreach (CheckboxListItem c in AddNewRPList)
            {
                if (c.IsChecked == true)
                {
                    if (scl == "")
                    {
                        scl = c.Value + "~" + c.Label;
                    }
                    else
                    {
                        scl = scl + "^" + c.Value + "~" + c.Label;
                    }
                    if (res == "")
                    {
                        res = c.Value;
                    }
                    else
                    {
                        res = res + "," + c.Value;
                    }
                }
            }

            if (_Variables.JobStat == "online")
            {
                // Online, the server receives only the comma-separated ids. The local copy of the
                // available list is updated whether or not the post succeeded.
                await TryToUpdateRespParty(res);
                _Variables.CurrentSubContractors = scl;
            }
            else
            {
                ArrayList ary1 = new ArrayList();
                // Offline, the "id~label" list is stored on the job row with its quotes doubled.
                ary1.Add("UPDATE jobs SET scl = '" + scl.Replace("'", "''") + "' WHERE j = " + _Variables.CurrentJobId);
                if (ary1.Count > 0)
                {
                    await App.Database.ExecuteTrans(ary1);
                    ary1 = new ArrayList();
                }
                _Variables.CurrentSubContractors = scl;
            }

            // Reopens panel one so the newly available parties appear, unchecked unless their ids
            // are already in scl.
            await ShowSelectedRPs(false);

        }

        /// <summary>
        /// Uploads one photo with category "0" and the item's s and ii. A failure shows an alert
        /// and is not rethrown, so AddPhotosAsync goes on to the next photo.
        /// </summary>
        private async Task TryToUpdatePhoto(byte[] b)
        {
            try
            {
                await _Service.UpdatePhotoAsync(_Variables.CurrentJobId, PassedSelectedItem.s, "0", this.CurrentPhotoDescription, b, PassedSelectedItem.ii);
            }
            catch (Exception)
            {
                await _DialogService.DisplayAlert(resx.AppResources.ErrorAlertTitle, resx.AppResources.UpdatePhotoSubCatErrorMsg, resx.AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Posts the id list as form fields. An exception shows an alert and the method returns
        /// normally, so AddNewRPs continues either way.
        /// </summary>
        private async Task TryToUpdateRespParty(string sclIds)
        {
            try
            {
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData["uuid"] = _Variables.UUID;
                postData["userid"] = _Variables.Userid;
                postData["jobid"] = _Variables.CurrentJobId.ToString();
                postData["rpList"] = sclIds;

                using (HttpClient client = new HttpClient())
                {
                    var response = await client.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updaterespparty", new FormUrlEncodedContent(postData));
                }
            }
            catch (Exception)
            {
                await _DialogService.DisplayAlert(resx.AppResources.ErrorAlertTitle, resx.AppResources.UpdateRespPartySubCatErrorMsg, resx.AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Returns the server's photo-usage text with CRLF pairs removed, so it can be compared
        /// with the exact phrases in CheckAppModeStats. On failure it shows an alert and returns
        /// null.
        /// </summary>
        private async Task<string> TryToCheckAppModeStats()
        {
            try
            {
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData["syskey"] = "SYSKEY_PLACEHOLDER";
                postData["uuid"] = _Variables.UUID;
                postData["userid"] = _Variables.Userid;
                postData["setting"] = "PhotoStats";
                postData["jobid"] = _Variables.CurrentJobId;
                postData["catid"] = "0";
                string result = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/CheckAppModeStats", postData);
                return result.Replace("\r\n", "");
            }
            catch (Exception)
            {
                await _DialogService.DisplayAlert(resx.AppResources.ErrorAlertTitle, resx.AppResources.AppModeStatsErrorMsg, resx.AppResources.BtnOkay);
                return null;
            }
        }

        /// <summary>
        /// Asks the server to create the new instance. A failure shows an alert only, and
        /// AddInstance still inserts the local row.
        /// </summary>
        private async Task TryToCreateSubCatInstance()
        {
            try
            {
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData["userid"] = _Variables.Userid;
                postData["jobid"] = _Variables.CurrentJobId.ToString();
                postData["catid"] = "0";
                postData["subcatid"] = PassedSelectedItem.s;

                using (HttpClient client = new HttpClient())
                {
                    var response = await client.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/createsubcatinstance", new FormUrlEncodedContent(postData));
                }
            }
            catch (Exception)
            {
                await _DialogService.DisplayAlert(resx.AppResources.ErrorAlertTitle, resx.AppResources.SubCatInstanceErrorMsg, resx.AppResources.BtnOkay);
            }
        }
    }
}
