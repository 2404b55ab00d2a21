/*
 * Drives a form for recording one observation. When the page appears it first fetches account
 * settings and stops if that fails. It then loads counts, location groups, locations, categories,
 * causes and advertisements concurrently, followed by fixed lists of types, severities and
 * observers. The settings flags and the free-account flag decide which fields are shown, which
 * list endpoint is queried and which record fields get the selected location. OnPropertyChanged
 * chains the form together: a new location group reloads locations, a new location reloads
 * responsible parties, and a new type toggles the cause, severity and correction fields. Submit
 * validates, saves the record to obtain an ID, uploads photos and geolocation, sends the record,
 * and then resets everything through ClearValues.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using PelvoLor.Models;
using PelvoLor.Resources;
using PelvoLor.Services;
using PelvoLor.Services.Dialogs;
using Splat;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Models;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.String;

namespace PelvoLor.ViewModels
{
    public class ObsViewModel : BaseViewModel
    {
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _Dialogs;
        /// <summary>
        /// Null until LoadAccountSettings succeeds; every read uses ?., so a check such as
        /// _Settings?.UseCause == "Y" is simply false while it is null.
        /// </summary>
        private AccountSettings _Settings;
        private bool _IsCreateNewShown;
        private string _ObservationCounts;
        private string _Message;
        private string _LocationGroupTitle;
        private string _LocationTitle;
        private int _MaxNumberOfImages = 6;
        private string _PhotoPickerErrorMessage = "";
        private DropDownListItem _SelectedLocationGroup;
        private DropDownListItem _SelectedLocation;
        private bool _CanFilterLocations;
        private string _LocationFilterText;
        private bool _IsLocationGroupShown;
        private bool _IsLocationShown;
        private bool _IsAdditionalDetailVisible;
        /// <summary>
        /// Starts true so the picker shows until StartNew replaces it with the server flag.
        /// </summary>
        private bool _PhotoPickerVisible = true;
        private string _AdditionalDetail;
        private string _AdditionalDetailLabel;
        private string _DateTimeTitle;
        private string _TimeZoneName;
        private DateTime _Date;
        private TimeSpan _Time;
        private bool _IsObsTypeShown;
        private RadioButtonListItem _SelectedObsType;
        private IObservable<EventPattern<NotifyCollectionChangedEventArgs>> _ItemAddedObservable;
        private ObservableCollection<byte[]> _Photos;
        private string _Description;
        private bool _IsSeverityVisible;
        private DropDownListItem _SelectedSeverity;
        private DropDownListItem _SelectedCategory;
        private bool _IsCategoryShown;
        private bool _IsCauseVisible;
        private DropDownListItem _SelectedCause;
        private bool _IsActionTakenVisible;
        private string _ActionTaken;
        private Sri.Xamarin.Models.Location _GeoLocation;
        private bool _IsGeoLocationShown;
        private string _GeoLocationMapUrl;
        private RadioButtonListItem _SelectedObserver;
        private bool _IsObserverShown;
        private bool _ImmediatelyCorrected;
        private bool _ImmediatelyCorrectedShown;
        private string _ResponsiblePartyTitle;
        private bool _IsResponsiblePartyShown;
        private bool _CanFilterResponsibleParty;
        private string _ResponsiblePartyFilterText;
        private DropDownListItem _SelectedResponsibleParty;
        /// <summary>
        /// Text of the placeholder item, with Value "0", that LoadResponsibleParty inserts when the
        /// server returns no responsible parties.
        /// </summary>
        public string EmptyListResponsiblePartyText = "None Assigned";
        /// <summary>
        /// Set in LoadAccountSettings from the account ID. When true, the loaders for groups,
        /// locations, categories, causes and responsible parties return early, and validation
        /// requires AdditionalDetail.
        /// </summary>
        private bool _IsFreeAccount;

        /// <summary>
        /// True shows the start-new state; StartNew sets it false, and both a completed Submit and
        /// a confirmed Cancel set it back to true.
        /// </summary>
        public bool IsCreateNewShown
        {
            get => _IsCreateNewShown;
            set => SetProperty(ref _IsCreateNewShown, value);
        }

        public Command StartNewCommand { get; }

        /// <summary>
        /// Built by LoadCounts as "label: n | label: n | label: n", for example "Today: 3 | Week:
        /// 10 | Month: 25" with localized labels. It stays empty when the summary is null or the
        /// call fails.
        /// </summary>
        public string ObservationCounts
        {
            get => _ObservationCounts;
            set => SetProperty(ref _ObservationCounts, value);
        }

        public string Message
        {
            get => _Message;
            set => SetProperty(ref _Message, value);
        }

        public string LocationGroupTitle
        {
            get => _LocationGroupTitle;
            set => SetProperty(ref _LocationGroupTitle, value);
        }

        public string LocationTitle
        {
            get => _LocationTitle;
            set => SetProperty(ref _LocationTitle, value);
        }

        /// <summary>
        /// Assigning a different group reloads Locations through OnPropertyChanged, with IsBusy
        /// raised while it runs.
        /// </summary>
        public DropDownListItem SelectedLocationGroup
        {
            get => _SelectedLocationGroup;
            set => SetProperty(ref _SelectedLocationGroup, value);
        }

        public ObservableCollection<DropDownListItem> LocationGroups { get; }

        /// <summary>
        /// Assigning a different location clears ResponsiblePartyFilterText and reloads
        /// ResponsibleParties through OnPropertyChanged.
        /// </summary>
        public DropDownListItem SelectedLocation
        {
            get => _SelectedLocation;
            set => SetProperty(ref _SelectedLocation, value);
        }

        public ObservableCollection<DropDownListItem> Locations { get; }

        public bool CanFilterLocations
        {
            get => _CanFilterLocations;
            set => SetProperty(ref _CanFilterLocations, value);
        }

        /// <summary>
        /// Sent as the "search" parameter only in the mode where neither job bank nor company is
        /// used, which is also the only mode where CanFilterLocations is true.
        /// </summary>
        public string LocationFilterText
        {
            get => _LocationFilterText;
            set => SetProperty(ref _LocationFilterText, value);
        }

        /// <summary>
        /// Wraps an async lambda in a synchronous Command, so the reload is not awaited by the
        /// caller; LoadLocations swallows its own exceptions.
        /// </summary>
        public Command FilterLocationsCommand { get; }
        

        public bool IsLocationGroupShown
        {
            get => _IsLocationGroupShown;
            set => SetProperty(ref _IsLocationGroupShown, value);
        }

        public bool IsLocationShown
        {
            get => _IsLocationShown;
            set => SetProperty(ref _IsLocationShown, value);
        }

        public bool IsAdditionalDetailVisible
        {
            get => _IsAdditionalDetailVisible;
            set => SetProperty(ref _IsAdditionalDetailVisible, value);
        }

        /// <summary>
        /// For free accounts it is labelled as the location and is required. Otherwise a non-blank
        /// value lets validation pass without a selected location.
        /// </summary>
        public string AdditionalDetail
        {
            get => _AdditionalDetail;
            set => SetProperty(ref _AdditionalDetail, value);
        }

        public string AdditionalDetailLabel
        {
            get => _AdditionalDetailLabel;
            set => SetProperty(ref _AdditionalDetailLabel, value);
        }

        public string DateTimeTitle
        {
            get => _DateTimeTitle;
            set => SetProperty(ref _DateTimeTitle, value);
        }

        public string TimeZoneName
        {
            get => _TimeZoneName;
            set => SetProperty(ref _TimeZoneName, value);
        }

        /// <summary>
        /// Holds midnight of the chosen day; CreateUpdateRecord adds Time to it to get the
        /// observation moment.
        /// </summary>
        public DateTime Date
        {
            get => _Date;
            set => SetProperty(ref _Date, value);
        }

        /// <summary>
        /// Derived as DateTime.Now minus today's midnight, so it is the time of day. At 14:35 it
        /// holds 14:35 plus seconds and fractions.
        /// </summary>
        public TimeSpan Time
        {
            get => _Time;
            set => SetProperty(ref _Time, value);
        }

        public bool IsObsTypeShown
        {
            get => _IsObsTypeShown;
            set => SetProperty(ref _IsObsTypeShown, value);
        }

        /// <summary>
        /// A change recomputes cause, severity and correction visibility in OnPropertyChanged.
        /// Value "2" is the negative type set up in LoadObsTypes.
        /// </summary>
        public RadioButtonListItem SelectedObsType
        {
            get => _SelectedObsType;
            set => SetProperty(ref _SelectedObsType, value);
        }

        public ObservableCollection<RadioButtonListItem> ObsTypes { get; }

        public int MaxNumberOfImages
        {
            get => _MaxNumberOfImages;
            set => SetProperty(ref _MaxNumberOfImages, value);
        }

        public string PhotoPickerErrorMessage
        {
            get => _PhotoPickerErrorMessage;
            set => SetProperty(ref _PhotoPickerErrorMessage, value);
        }

        /// <summary>
        /// ClearValues replaces the whole collection rather than clearing it, and it reattaches
        /// Collection_ItemAdded to each new instance.
        /// </summary>
        public ObservableCollection<byte[]> Photos
        {
            get => _Photos;
            set => SetProperty(ref _Photos, value);
        }

        public bool PhotoPickerVisible
        {
            get => _PhotoPickerVisible;
            set => SetProperty(ref _PhotoPickerVisible, value);
        }

        public string Description
        {
            get => _Description;
            set => SetProperty(ref _Description, value);
        }

        public bool IsSeverityVisible
        {
            get => _IsSeverityVisible;
            set => SetProperty(ref _IsSeverityVisible, value);
        }

        public DropDownListItem SelectedSeverity
        {
            get => _SelectedSeverity;
            set => SetProperty(ref _SelectedSeverity, value);
        }

        public ObservableCollection<DropDownListItem> Severities { get; }

        public DropDownListItem SelectedCategory
        {
            get => _SelectedCategory;
            set => SetProperty(ref _SelectedCategory, value);
        }

        public ObservableCollection<DropDownListItem> Categories { get; }

        public bool IsCategoryShown
        {
            get => _IsCategoryShown;
            set => SetProperty(ref _IsCategoryShown, value);
        }

        public bool IsCauseVisible
        {
            get => _IsCauseVisible;
            set => SetProperty(ref _IsCauseVisible, value);
        }

        public DropDownListItem SelectedCause
        {
            get => _SelectedCause;
            set => SetProperty(ref _SelectedCause, value);
        }

        public ObservableCollection<DropDownListItem> Causes { get; }

        public bool IsActionTakenVisible
        {
            get => _IsActionTakenVisible;
            set => SetProperty(ref _IsActionTakenVisible, value);
        }

        public string ActionTaken
        {
            get => _ActionTaken;
            set => SetProperty(ref _ActionTaken, value);
        }

        /// <summary>
        /// Assigning a value rebuilds GeoLocationMapUrl through OnPropertyChanged; assigning null
        /// clears the URL.
        /// </summary>
        public Sri.Xamarin.Models.Location GeoLocation
        {
            get => _GeoLocation;
            set => SetProperty(ref _GeoLocation, value);
        }

        public bool IsGeoLocationShown
        {
            get => _IsGeoLocationShown;
            set => SetProperty(ref _IsGeoLocationShown, value);
        }

        public string GeoLocationMapUrl
        {
            get => _GeoLocationMapUrl;
            set => SetProperty(ref _GeoLocationMapUrl, value);
        }

        public RadioButtonListItem SelectedObserver
        {
            get => _SelectedObserver;
            set => SetProperty(ref _SelectedObserver, value);
        }

        public ObservableCollection<RadioButtonListItem> Observers { get; }

        public bool IsObserverShown
        {
            get => _IsObserverShown;
            set => SetProperty(ref _IsObserverShown, value);
        }

        /// <summary>
        /// OnPropertyChanged forces this to false whenever the type is not "2". Only type "2" with
        /// this set to true produces Status "C" in the record.
        /// </summary>
        public bool ImmediatelyCorrected
        {
            get => _ImmediatelyCorrected;
            set => SetProperty(ref _ImmediatelyCorrected, value);
        }

        public bool ImmediatelyCorrectedShown
        {
            get => _ImmediatelyCorrectedShown;
            set => SetProperty(ref _ImmediatelyCorrectedShown, value);
        }

        public string ResponsiblePartyTitle
        {
            get => _ResponsiblePartyTitle;
            set => SetProperty(ref _ResponsiblePartyTitle, value);
        }

        public bool IsResponsiblePartyShown
        {
            get => _IsResponsiblePartyShown;
            set => SetProperty(ref _IsResponsiblePartyShown, value);
        }

        public bool CanFilterResponsibleParty
        {
            get => _CanFilterResponsibleParty;
            set => SetProperty(ref _CanFilterResponsibleParty, value);
        }

        public string ResponsiblePartyFilterText
        {
            get => _ResponsiblePartyFilterText;
            set => SetProperty(ref _ResponsiblePartyFilterText, value);
        }

        /// <summary>
        /// LoadResponsibleParty assigns this automatically when the server returns zero items
        /// (placeholder) or exactly one item.
        /// </summary>
        public DropDownListItem SelectedResponsibleParty
        {
            get => _SelectedResponsibleParty;
            set => SetProperty(ref _SelectedResponsibleParty, value);
        }

        /// <summary>
        /// Reloads ResponsibleParties using the current ResponsiblePartyFilterText as the search
        /// value, without awaiting.
        /// </summary>
        public Command FilterResponsiblePartyCommand { get; }

        public ObservableCollection<DropDownListItem> ResponsibleParties { get; }

        public ObservableCollection<AdvertisementItem> Advertisements { get; }

        public IAsyncCommand SubmitCommand { get; }

        public IAsyncCommand CancelCommand { get; }

        /// <summary>
        /// Each dependency falls back to Splat's Locator when null, so callers can inject test
        /// doubles or rely on registered services.
        /// </summary>
        public ObsViewModel(IVariables variables = null, IRestService restService = null, IDialogService dialogs = null)
        {
            IsCreateNewShown = true;
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _Dialogs = dialogs ?? Locator.Current.GetService<IDialogService>();

            LocationGroups = new ObservableCollection<DropDownListItem>();
            Locations = new ObservableCollection<DropDownListItem>();
            ObsTypes = new ObservableCollection<RadioButtonListItem>();
            Severities = new ObservableCollection<DropDownListItem>();
            Categories = new ObservableCollection<DropDownListItem>();
            Causes = new ObservableCollection<DropDownListItem>();
            Observers = new ObservableCollection<RadioButtonListItem>();
            Advertisements = new ObservableCollection<AdvertisementItem>();
            Photos = new ObservableCollection<byte[]>();
            // Attached here for the initial collection. ClearValues attaches it again to each
            // replacement collection.
            Photos.CollectionChanged += Collection_ItemAdded;
            // Turns CollectionChanged on Photos into an observable that emits an event only after
            // 3000 ms pass with no further change. The add and remove lambdas read Photos at
            // subscription time, so they bind to whichever collection instance exists then.
            _ItemAddedObservable =
                Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    handler => Photos.CollectionChanged += handler,
                    handler => Photos.CollectionChanged -= handler).Throttle(TimeSpan.FromMilliseconds(3000));

            StartNewCommand = new Command(StartNew);
            SubmitCommand = new AsyncCommand(Submit);
            CancelCommand = new AsyncCommand(Cancel);
            FilterLocationsCommand = new Command(async () => await LoadLocations());
            ResponsibleParties = new ObservableCollection<DropDownListItem>();
            FilterResponsiblePartyCommand = new Command(async () => await LoadResponsibleParty());
            ResponsiblePartyTitle = AppResources.LabelResponsibleParty;
            // Starts the form at the moment of construction; StartNew and ClearValues refresh
            // these two values the same way.
            Date = DateTime.Now.Date;
            Time = DateTime.Now - Date;
        }

        /// <summary>
        /// Lets the view model be created without arguments, resolving every dependency from the
        /// Locator.
        /// </summary>
        public ObsViewModel() : this(null, null, null)
        {
        }

        /// <summary>
        /// The settings must load first because every loader reads _Settings and _IsFreeAccount. On
        /// failure the page is left idle with the lists untouched.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            if (!await LoadAccountSettings())
            {
                IsBusy = false;
                return;
            }

            // The six loaders run concurrently and each catches its own errors, so one failing
            // list does not stop the others. LoadLocations runs before any group is chosen, so it
            // sends "0" as the group ID.
            await Task.WhenAll(LoadCounts(), LoadLocationGroups(), LoadLocations(), LoadCategories(), LoadCauses(),
                LoadAdvertisements());
            // On first appearance SelectedObsType is still null when LoadAccountSettings runs, so
            // cause and severity start hidden. LoadObsTypes then assigns type "2", and
            // OnPropertyChanged recomputes both from the settings.
            LoadObsTypes();
            LoadSeverities();
            LoadObservers();
            SetTimeZoneName();
            IsBusy = false;
        }

        /// <summary>
        /// Called from StartNew, so the server flag decides photo picker visibility for each new
        /// observation.
        /// </summary>
        private async Task GetPhotoControlFlag()
        {
            PhotoPickerVisible = await _RestService.GetPhotoControlFlagAsync();
        }

        /// <summary>
        /// Returns false after showing a localized alert if the settings call throws. In that case
        /// none of the visibility flags are changed.
        /// </summary>
        private async Task<bool> LoadAccountSettings()
        {
            try
            {
                _Settings = await _RestService.GetAccountSettingsAsync();
            }
            catch
            {
                await DisplayErrorAlert(AppResources.AlertMsgAccountErrorSetting, "Alert");
                return false;
            }

            // Any account ID at or above 100000 marks the account as free; the flag hides groups,
            // locations, categories, geolocation and observer choice.
            _IsFreeAccount = _Variables.AccountID >= 100000;

            IsLocationGroupShown = !_IsFreeAccount;
            IsLocationShown = !_IsFreeAccount;
            AdditionalDetailLabel = _IsFreeAccount ? AppResources.LabelLocation : AppResources.LabelAdditionalDetail;
            IsCategoryShown = !_IsFreeAccount;
            IsGeoLocationShown = !_IsFreeAccount;
            IsObserverShown = !_IsFreeAccount;
            IsObsTypeShown = _Settings?.UsePositiveNegative == "Y";
            // Cause and severity require both their setting flag and the negative type "2"; with
            // settings null or any other type they are hidden.
            IsCauseVisible = _Settings?.UseCause == "Y" && SelectedObsType?.Value == "2";
            IsSeverityVisible = _Settings?.UseSeverityRating == "Y" && SelectedObsType?.Value == "2";
            ImmediatelyCorrectedShown = SelectedObsType?.Value == "2";
            IsActionTakenVisible = _Settings?.UseActionTaken == "Y";
            // True when both flags are "N", when either is "Y", or for a free account. For a
            // non-free account with settings null, or with UseJobBank "N" and UseCompany missing,
            // every term is false.
            IsAdditionalDetailVisible = (_Settings?.UseJobBank == "N" && _Settings?.UseCompany == "N")
                                        || _Settings?.UseJobBank == "Y"
                                        || _Settings?.UseCompany == "Y"
                                        || _IsFreeAccount;
            // Filtering is offered only in the mode where both flags are "N", matching the only
            // branch of LoadLocations that sends a search parameter.
            CanFilterLocations = _Settings?.UseJobBank == "N" && _Settings?.UseCompany == "N";
            CanFilterResponsibleParty = true;
            return true;
        }

        /// <summary>
        /// Runs after every raised property change, including those from SetProperty. It is async
        /// void, so the awaited reloads finish after the setter has returned. The checks are
        /// independent, so only the matching block runs for a given property.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedLocationGroup))
            {
                IsBusy = true;
                await LoadLocations();
                IsBusy = false;
            }

            if (propertyName == nameof(GeoLocation))
            {
                SetGeoLocationMap();
            }

            if (propertyName == nameof(SelectedLocation))
            {
                IsBusy = true;
                // Cleared before the reload so the new location's parties are not filtered by text
                // typed for the previous location.
                ResponsiblePartyFilterText = string.Empty;
                await LoadResponsibleParty();
                IsBusy = false;
            }

            if (propertyName == nameof(SelectedObsType))
            {
                IsCauseVisible = _Settings?.UseCause == "Y" && SelectedObsType?.Value == "2";
                IsSeverityVisible = _Settings?.UseSeverityRating == "Y" && SelectedObsType?.Value == "2";
                ImmediatelyCorrectedShown = SelectedObsType?.Value == "2";
                // Keeps the current value only for type "2"; switching to any other type resets it
                // to false.
                ImmediatelyCorrected = SelectedObsType?.Value == "2" ? ImmediatelyCorrected : false;
            }
        }

        /// <summary>
        /// Leaves the URL null when there is no location, so no map is requested.
        /// </summary>
        private void SetGeoLocationMap()
        {
            if (GeoLocation == null)
            {
                GeoLocationMapUrl = null;
                return;
            }

            // Uses English unless a preferred language is stored in Preferences under
            // "UserPreferedLanguage"; the code is passed through GetLangInt for the query.
            var language = AppsLanguages.en.ToString();
            if (Preferences.Get("UserPreferedLanguage", null) != null)
                language = Preferences.Get("UserPreferedLanguage", null);

            // Invariant formatting keeps the decimal point as '.', so a latitude of 51.5 is
            // written as 51.5 even under a culture that writes 51,5. The observation ID is always
            // 0 here because nothing has been saved yet.
            GeoLocationMapUrl = "https://portal.example/geoLocation.aspx?" +
                                FormattableString.Invariant($"lat={GeoLocation.Latitude}") +
                                FormattableString.Invariant($"&lon={GeoLocation.Longitude}") +
                                $"&obsId=0&userId={_Variables.ObsUserIDVal}" +
                                $"&lang={language.GetLangInt()}";
        }

        /// <summary>
        /// Clears the text first so old counts are not left on screen when the summary is null or
        /// the call throws.
        /// </summary>
        private async Task LoadCounts()
        {
            ObservationCounts = string.Empty;

            try
            {
                var obsSummary = await _RestService.GetObservationSummaryAsync();
                if (obsSummary == null)
                    return;

                ObservationCounts = $"{AppResources.LabelToday}: {obsSummary.Today} | " +
                                    $"{AppResources.LabelWeek}: {obsSummary.Week} | " +
                                    $"{AppResources.LabelMonth}: {obsSummary.Month}";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Async void because Command takes a plain action. It resets the timestamp to the moment
        /// the user starts, not the moment the page appeared.
        /// </summary>
        private async void StartNew()
        {
            IsCreateNewShown = false;
            Date = DateTime.Now.Date;
            Time = DateTime.Now - Date;
            await GetPhotoControlFlag();
        }

        /// <summary>
        /// Steps run in a fixed order. Validation comes first, then the save, which supplies the ID
        /// the later calls need. Photos, geolocation and the send each catch their own errors, so a
        /// failure in one still lets the rest run and the form still resets.
        /// </summary>
        private async Task Submit()
        {
            IsBusy = true;
            // Messages are joined one per line, and any non-blank result aborts before anything is
            // sent.
            var errors = GetValidationErrors();
            if (!string.IsNullOrWhiteSpace(errors))
            {
                IsBusy = false;
                await DisplayErrorAlert(errors, AppResources.AlertMissingInformation);
                return;
            }

            var updateRecord = CreateUpdateRecord();

            var observationId = await SaveObservation(updateRecord);
            // SaveObservation has already shown its own alert if it threw. A null or blank ID also
            // shows this second alert and stops before any upload.
            if (string.IsNullOrWhiteSpace(observationId))
            {
                await DisplayErrorAlert(AppResources.AlertMsgObsSavingError, "Alert");
                IsBusy = false;
                return;
            }

            await SaveImage(observationId);
            await SaveGeoLocation(observationId);
            await SendObservation(updateRecord, observationId);

            // Runs even when photo, geolocation or send steps failed, since those only show
            // alerts.
            IsCreateNewShown = true;
            ClearValues();

            await LoadCounts();
            IsBusy = false;
        }

        /// <summary>
        /// Returns null when the call throws, which Submit treats as a failed save.
        /// </summary>
        private async Task<string> SaveObservation(Update updateRecord)
        {
            string observationId = null;

            try
            {
                observationId = await _RestService.SaveObservationAsync(updateRecord);
            }
            catch
            {
                await DisplayErrorAlert(AppResources.AlertMsgObsSavingProblem, "Alert");
            }

            return observationId;
        }

        /// <summary>
        /// Needs the ID from SaveObservation; on failure it shows an alert and returns normally.
        /// </summary>
        private async Task SendObservation(Update updateRecord, string observationId)
        {
            try
            {
                await _RestService.SendObservationAsync(observationId, updateRecord);
            }
            catch
            {
                await DisplayErrorAlert(AppResources.AlertMsgObsSendingProblem, "Alert");
            }
        }

        /// <summary>
        /// Uploads the photos one at a time in collection order, each wrapped in its own
        /// MemoryStream over the stored bytes. The first failure skips the remaining photos and
        /// shows a single alert; an empty collection uploads nothing.
        /// </summary>
        private async Task SaveImage(string observationId)
        {
            if (Photos == null)
                return;

            try
            {
                foreach (var image in Photos)
                    using (var ms = new System.IO.MemoryStream(image))
                        await _RestService.UploadFileAsync(observationId, ms);
            }
            catch
            {
                await DisplayErrorAlert(AppResources.AlertMsgObsSavingPhotoProblem, "Alert");
            }
        }

        private async Task SaveGeoLocation(string observationId)
        {
            // No call is made when no location was captured.
            if (GeoLocation == null)
                return;

            try
            {
                await _RestService.SaveGeoLocationAsync(observationId, GeoLocation);
            }
            catch
            {
                await DisplayErrorAlert(AppResources.AlertMsgObsSavingGeoLocProblem, "Alert");
            }
        }

        /// <summary>
        /// Returns an empty string when everything passes. For example, a free account with blank
        /// detail and a blank description yields two lines.
        /// </summary>
        private string GetValidationErrors()
        {
            var sb = new StringBuilder();

            if (_IsFreeAccount && string.IsNullOrWhiteSpace(AdditionalDetail))
            {
                sb.AppendLine(AppResources.ErrorRequiredLocation);
            }

            // For free accounts IsLocationShown is false, so only the preceding check applies. For
            // other accounts a non-blank AdditionalDetail can stand in for a selected location.
            if (IsLocationShown && SelectedLocation == null && string.IsNullOrWhiteSpace(AdditionalDetail))
            {
                sb.AppendLine(AppResources.ErrorDdlSelect + " " + LocationTitle + ".");
            }

            if (string.IsNullOrWhiteSpace(Description))
            {
                sb.AppendLine(AppResources.ErrorObsDesc);
            }

            // The cause is required only while the cause field is visible, that is, for type "2"
            // with UseCause "Y".
            if (IsCauseVisible && SelectedCause == null)
            {
                sb.AppendLine(AppResources.ErrorRequiredContributingFactor);
            }

            return sb.ToString();
        }

        /// <summary>
        /// SelectedLocation's value goes to Facility when both flags are "N", to Customer when
        /// UseCompany is "Y", and to JobId when UseJobBank is "Y". Fields tied to hidden inputs are
        /// sent as null.
        /// </summary>
        private Update CreateUpdateRecord()
        {
            // DateTime uses the default culture format, while ObsDateTime uses "MM/dd/yyyy HH:mm
            // tt", so 14:35 is written as "14:35" followed by the AM/PM designator.
            // ObsDateTimeOffset keeps whole hours only, so a +05:30 offset is sent as 5. Status is
            // "C" only for a corrected type "2" and otherwise an empty string.
            var updateRecord = new Update
            {
                Facility = _Settings?.UseJobBank == "N" && _Settings?.UseCompany == "N" ? SelectedLocation?.Value : null,
                Location = AdditionalDetail,
                Customer = _Settings?.UseCompany == "Y" ? SelectedLocation?.Value : null,
                JobId = _Settings?.UseJobBank == "Y" ? SelectedLocation?.Value : null,
                DateTime = (Date + Time).ToString(),
                Observation = Description,
                Type = IsObsTypeShown ? SelectedObsType?.Value : null,
                Status = SelectedObsType?.Value == "2" && ImmediatelyCorrected ? "C" : "",
                SeverityRating = IsSeverityVisible ? SelectedSeverity?.Value : null,
                ObsCategory = SelectedCategory?.Value,
                ObsCause = IsCauseVisible ? SelectedCause?.Value : null,
                Action = IsActionTakenVisible ? ActionTaken : null,
                Who = SelectedObserver?.Value,
                TimeZone = TimeZoneName,
                ObsDateTime = (Date + Time).ToString("MM/dd/yyyy HH:mm tt"),
                ObsDateTimeOffset = DateTimeOffset.Now.Offset.Hours,
                CreatedDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm tt"),
                ResponsiblePartyId = SelectedResponsibleParty?.Value
            };
            return updateRecord;
        }

        /// <summary>
        /// Answering "No" leaves every field as entered.
        /// </summary>
        private async Task Cancel()
        {
            if (!await _Dialogs.DisplayYesNoAlert(AppResources.AlertTiltleIsCancel,
                AppResources.AlertMsgWantToCancelObs, "Yes", "No"))
                return;

            IsCreateNewShown = true;
            ClearValues();
        }

        /// <summary>
        /// Async void, so its awaited reload does not hold up the caller. Setting the location
        /// group and location to null also triggers the reloads in OnPropertyChanged, if they held
        /// values.
        /// </summary>
        private async void ClearValues()
        {
            SelectedLocationGroup = null;
            SelectedLocation = null;
            // Reloads a second time only when a filter was active, so the list is shown unfiltered
            // again.
            if (!IsNullOrWhiteSpace(LocationFilterText))
            {
                LocationFilterText = string.Empty;
                await LoadLocations();
            }

            SetTimeZoneName();
            Date = DateTime.Now.Date;
            Time = DateTime.Now - Date;
            AdditionalDetail = string.Empty;
            Description = string.Empty;
            // Returns to the first type, which is "2" after LoadObsTypes, and that in turn
            // recomputes the dependent visibility flags.
            SelectedObsType = ObsTypes != null && ObsTypes.Count > 0
                ? ObsTypes[0]
                : null; 
            // A fresh collection replaces the old one instead of clearing it; the removal handler
            // is attached to it as in the constructor.
            Photos = new ObservableCollection<byte[]>();
            Photos.CollectionChanged += Collection_ItemAdded;
            SelectedSeverity = null;
            SelectedCategory = null;
            SelectedCause = null;
            ActionTaken = string.Empty;
            GeoLocation = null;
            GeoLocationMapUrl = null;
            // Defaults back to the first observer choice, "I", when the list is loaded.
            SelectedObserver = Observers != null && Observers.Count > 0 ? Observers[0] : null;
            SelectedResponsibleParty = null;
            ImmediatelyCorrected = false;
            PhotoPickerErrorMessage = string.Empty;
        }

        /// <summary>
        /// Refreshes the zone abbreviation at the current moment, so the date/time label follows a
        /// change of zone between observations.
        /// </summary>
        private void SetTimeZoneName()
        {
            TimeZoneName = TimeZoneInfo.Local.GetAbbreviation(DateTime.Now);
            DateTimeTitle = AppResources.LabelDateTime + " (" + TimeZoneName + ")";
        }

        /// <summary>
        /// Loads only once per instance and never for free accounts. The three mode checks run in
        /// order and the last match wins, so company overrides job bank, which overrides the
        /// default mode.
        /// </summary>
        private async Task LoadLocationGroups()
        {
            
            if (LocationGroups.Count > 0 || _IsFreeAccount )
                return;

            WebServiceListItemProvider locationGroupProvider = null;
            var parameters =
                _RestService.CreateServiceParameters(_Variables.ObsUserIDVal.ToString());

            if (_Settings?.UseJobBank == "N" && _Settings?.UseCompany == "N")
            {
                LocationGroupTitle = AppResources.LabelLocationGroup;
                locationGroupProvider = new WebServiceListItemProvider(RestService.GetFacilityGroupsUrl, parameters,
                    "g", "gn");
            }

            if (_Settings?.UseJobBank == "Y")
            {
                LocationGroupTitle = AppResources.LabelJobBankGroup;
                locationGroupProvider = new WebServiceListItemProvider(RestService.GetJobBankGroupsUrl, parameters,
                    "jbg", "gn");
            }

            if (_Settings?.UseCompany == "Y")
            {
                LocationGroupTitle = AppResources.LabelCustomerGroup;
                locationGroupProvider = new WebServiceListItemProvider(RestService.GetCustomerGroupsUrl, parameters,
                    "c", "cn");
            }


            try
            {
                // When no mode matches, for example with settings null, the provider is still
                // null. This call then throws, and the empty catch leaves the list empty.
                var result = await locationGroupProvider.GetAll();
                // Only for SelectedApp 2 in a non-English language, where an item whose text is
                // exactly "All" takes the localized text.
                if (_Variables.SelectedApp == 2 && !_Variables.IsEnglish())
                    result.ForEach(x => { x.Text = x.Text == "All" ? AppResources.All : x.Text; });

                result.ForEach(x => LocationGroups.Add(x));
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Unlike the group list, this list is cleared and fetched again on every call. Each mode
        /// sends the selected group's value, or "0" when none is chosen.
        /// </summary>
        private async Task LoadLocations()
        {
            
            if (_IsFreeAccount)
                return;

            Locations?.Clear();

            WebServiceListItemProvider locationProvider = null;
            var parameters =
                _RestService.CreateServiceParameters(_Variables.ObsUserIDVal.ToString());
            if (_Settings?.UseJobBank == "N" && _Settings?.UseCompany == "N")
            {
                LocationTitle = AppResources.LabelObsLocation;
                parameters.Add("facilityGroupId", SelectedLocationGroup?.Value ?? "0");
                parameters.Add("search", LocationFilterText ?? string.Empty);
                locationProvider =
                    new WebServiceListItemProvider(RestService.GetFacilitiesByGroupUrl, parameters, "f", "fn");
            }

            if (_Settings?.UseJobBank == "Y")
            {
                LocationTitle = AppResources.LabelJobBank;
                parameters.Add("jobbankgroupid", SelectedLocationGroup?.Value ?? "0");
                parameters.Add("jobid", "0");
                parameters.Add("userid", "0");
                locationProvider =
                    new WebServiceListItemProvider(RestService.GetJobBankJobsUrl, parameters, "j", "n");
            }

            if (_Settings?.UseCompany == "Y")
            {
                LocationTitle = AppResources.LabelCustomer;
                parameters.Add("customerGroupId", SelectedLocationGroup?.Value ?? "0");
                locationProvider = new WebServiceListItemProvider(RestService.GetCustomersUrl, parameters, "c", "cn");
            }

            try
            {
                var result = await locationProvider.GetAll();
                result.ForEach(x => Locations.Add(x));

                // New items are new objects, so the previous selection is matched again by Value.
                SetSelectedLocationAfterLocationListRefresh();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Runs after each location change and each filter command. The search text is always sent,
        /// and the location is sent under a key that depends on the mode.
        /// </summary>
        private async Task LoadResponsibleParty()
        {
            if (_IsFreeAccount)
                return;

            ResponsibleParties?.Clear();
            WebServiceListItemProvider respPartyProvider = null;
            var parameters =
                _RestService.CreateServiceParameters(_Variables.ObsUserIDVal.ToString());
            parameters.Add("search", ResponsiblePartyFilterText ?? string.Empty);

            // These checks are not exclusive. With UseObservationLocationRP and UseJobBank both
            // "Y", both locationId and jobId are added, and the job bank provider is the one used.
            if (_Settings?.UseObservationLocationRP == "Y")
            {
                parameters.Add("locationId", SelectedLocation?.Value ?? "0");
                respPartyProvider = new WebServiceListItemProvider(RestService.GetLocationRespPartyUrl, parameters,
                    "ResponsiblePartyId", "ResponsiblePartyName");
            }

            if (_Settings?.UseJobBank == "Y")
            {
                parameters.Add("jobId", SelectedLocation?.Value ?? "0");
                respPartyProvider = new WebServiceListItemProvider(RestService.GeJobBankRespPartyUrl, parameters,
                    "ResponsiblePartyId", "ResponsiblePartyName");
            }

            if (_Settings?.UseCompany == "Y")
            {
                parameters.Add("customerId", SelectedLocation?.Value ?? "0");
                respPartyProvider = new WebServiceListItemProvider(RestService.GetInspectionCompanyRespPartyUrl,
                    parameters,
                    "ResponsiblePartyId", "ResponsiblePartyName");
            }


            try
            {
                var result = await respPartyProvider.GetAll();
                // With zero results, a "0"/EmptyListResponsiblePartyText placeholder is added and
                // selected. With one result, that item is selected without user choice.
                if (result?.Count() == 0 || result?.Count() == 1)
                {
                    if (result?.Count() == 0)
                        result.Add(new DropDownListItem {Value = "0", Text = EmptyListResponsiblePartyText});
                    SelectedResponsibleParty = result.FirstOrDefault();
                }
                result.ForEach(x => ResponsibleParties.Add(x));
                // Computed after any placeholder is added, so an empty response now counts 1. The
                // picker then shows only for more than one item or while filter text is present,
                // letting the user change an empty filtered search.
                IsResponsiblePartyShown = result?.Count() == 0 || result?.Count() > 1 || !string.IsNullOrEmpty(ResponsiblePartyFilterText);
                SetSelectedRespPartAfterRespPartyListRefresh();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// If the current object is no longer in the list, it is replaced by the item with the same
        /// Value, or by null when none matches. That assignment then reloads responsible parties.
        /// </summary>
        private void SetSelectedLocationAfterLocationListRefresh()
        {
            if (SelectedLocation == null || Locations.Contains(SelectedLocation))
                return;
            SelectedLocation = Locations.FirstOrDefault(x => x.Value == SelectedLocation.Value);
        }

        /// <summary>
        /// Keeps the chosen party across a reload by matching Value, clearing the selection when
        /// the party is absent from the new list.
        /// </summary>
        private void SetSelectedRespPartAfterRespPartyListRefresh()
        {
            if (SelectedResponsibleParty == null || ResponsibleParties.Contains(SelectedResponsibleParty))
                return;
            SelectedResponsibleParty = ResponsibleParties.FirstOrDefault(x => x.Value == SelectedResponsibleParty.Value);
        }

        /// <summary>
        /// Built once; "2" is the negative option and is listed first, so it becomes the default
        /// type. Assigning it triggers the visibility recomputation in OnPropertyChanged.
        /// </summary>
        private void LoadObsTypes()
        {
            if (ObsTypes.Count > 0)
                return;

            ObsTypes.Add(new RadioButtonListItem
            {
                Color = Sri.Xamarin.Models.Enums.RadioButtonColor.Red,
                Label = AppResources.LabelNegative,
                Value = "2",
                IsChecked = true
            });
            ObsTypes.Add(new RadioButtonListItem
            {
                Color = Sri.Xamarin.Models.Enums.RadioButtonColor.Green,
                Label = AppResources.LabelPositive,
                Value = "1"
            });
            if (SelectedObsType == null)
                SelectedObsType = ObsTypes[0];
        }

        /// <summary>
        /// Built once with values "0" through "3". Localized texts are used only for SelectedApp 2
        /// in a non-English language, and fixed English texts otherwise.
        /// </summary>
        private void LoadSeverities()
        {
            if (Severities.Count > 0)
                return;
            Severities.Add(new DropDownListItem
            {
                Value = "0",
                Text = _Variables.SelectedApp == 2 && !_Variables.IsEnglish()
                    ? AppResources.TxtNA
                    : "N/A",
                Color = "#C9C9C9"
            });
            Severities.Add(new DropDownListItem
            {
                Value = "1",
                Text = _Variables.SelectedApp == 2 && !_Variables.IsEnglish()
                    ? AppResources.TxtLow
                    : "Low",
                Color = "#0c9b4a"
            });
            Severities.Add(new DropDownListItem
            {
                Value = "2",
                Text = _Variables.SelectedApp == 2 && !_Variables.IsEnglish()
                    ? AppResources.TxtMedium
                    : "Medium",
                Color = "#fff200"
            });
            Severities.Add(new DropDownListItem
            {
                Value = "3",
                Text = _Variables.SelectedApp == 2 && !_Variables.IsEnglish()
                    ? AppResources.TxtHigh
                    : "High",
                Color = "#ff0000"
            });
        }

        /// <summary>
        /// Skipped once filled. A failed fetch leaves it empty, so the next page appearance tries
        /// again.
        /// </summary>
        private async Task LoadCategories()
        {
            if (Categories.Count > 0 || _IsFreeAccount)
                return;

            var parameters =
                _RestService.CreateServiceParameters(_Variables.ObsUserIDVal.ToString());
            var categoryProvider = new WebServiceListItemProvider(RestService.GetCategoriesUrl, parameters, "c", "cn");

            try
            {
                var result = await categoryProvider.GetAll();
                result.ForEach(x => Categories.Add(x));
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Same pattern as categories: fetched once, retried on a later appearance if the first
        /// fetch left the list empty.
        /// </summary>
        private async Task LoadCauses()
        {
            if (Causes.Count > 0 || _IsFreeAccount)
                return;

            var parameters =
                _RestService.CreateServiceParameters(_Variables.ObsUserIDVal.ToString());
            var causeProvider = new WebServiceListItemProvider(RestService.GetCausesUrl, parameters, "c", "cn");

            try
            {
                var result = await causeProvider.GetAll();
                result.ForEach(x => Causes.Add(x));
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Both branches add "I" (self, checked) then "A" (anonymous); IsValvoToEHS changes only
        /// the radio colour.
        /// </summary>
        private void LoadObservers()
        {
            if (Observers.Count > 0)
                return;

            if (_Variables.IsValvoToEHS)
            {
                Observers.Add(new RadioButtonListItem
                {
                    Value = "I",
                    Color = Sri.Xamarin.Models.Enums.RadioButtonColor.DarkGray,
                    Label = AppResources.LabelSelf,
                    IsChecked = true
                });
                Observers.Add(new RadioButtonListItem
                {
                    Value = "A",
                    Color = Sri.Xamarin.Models.Enums.RadioButtonColor.DarkGray,
                    Label = AppResources.LabelAnonymous
                });
            }
            else
            {
                Observers.Add(new RadioButtonListItem
                {
                    Value = "I",
                    Color = Sri.Xamarin.Models.Enums.RadioButtonColor.Green,
                    Label = AppResources.LabelSelf,
                    IsChecked = true
                });
                Observers.Add(new RadioButtonListItem
                {
                    Value = "A",
                    Color = Sri.Xamarin.Models.Enums.RadioButtonColor.Green,
                    Label = AppResources.LabelAnonymous
                });
            }

            // Selects "I" only when nothing is selected yet, so a prior choice survives
            // reappearance.
            if (SelectedObserver == null)
                SelectedObserver = Observers[0];
        }

        /// <summary>
        /// Fetched once per instance; a failure leaves the list empty and is retried on the next
        /// appearance.
        /// </summary>
        private async Task LoadAdvertisements()
        {
            if (Advertisements.Count > 0)
                return;

            var parameters =
                _RestService.CreateServiceParameters(_Variables.ObsUserIDVal.ToString());
            var provider =
                new WebServiceAdvertisementProvider(RestService.GetAdsUrl, parameters);

            try
            {
                var result = await provider.GetAll();
                result.ForEach(x => Advertisements.Add(x));
            }
            catch
            {
                // ignored
            }
        }

        private async Task DisplayErrorAlert(string errorMessage, string title = "Alert")
        {
            // Only the literal "Alert" is swapped for the localized title; any other title, such
            // as AlertMissingInformation, is shown as passed.
            if (title == "Alert")
            {
                title = AppResources.TitleAlert;
            }

            await _Dialogs.DisplayAlert(title, errorMessage, AppResources.LableOk);
        }

        /// <summary>
        /// Despite its name it reacts only to Remove notifications; additions and other actions do
        /// nothing. For removals it calls Photos.Remove for each old item and clears any picker
        /// error, so the message disappears once a photo is taken out.
        /// </summary>
        private void Collection_ItemAdded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (var x in e.OldItems.Cast<byte[]>()) Photos.Remove(x);
                }

                if (PhotoPickerErrorMessage != string.Empty)
                {
                    PhotoPickerErrorMessage = string.Empty;
                }
            }
        }
    }
}
