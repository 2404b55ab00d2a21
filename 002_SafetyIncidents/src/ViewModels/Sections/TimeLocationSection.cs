/*
 * Backs the time-and-location step of a safety incident form: it holds the editable fields,
 * drop-down lists and visibility flags bound to the UI, checks them with rules registered on the
 * base class, and writes them back to the Incident and the REST service. Load fills the lists
 * concurrently from list-item providers and then copies the incident's stored values into the
 * fields. Unload copies the fields back onto the Incident and posts them. Property changes drive
 * dependent work: a new location or customer group reloads its child list, a new incident type
 * recomputes the visibility flags, and a new GeoLocation rebuilds the map URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using DialogService = Sri.Xamarin.Services.DialogService;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Location = Sri.Xamarin.Models.Location;
using Splat;

namespace SafetyIncidents.ViewModels.Sections
{
    /// <summary>
    /// Section shown first (SortOrder 0) for every incident type; Section returns this so the
    /// generic validating base can run its rule predicates against this instance.
    /// </summary>
    public class TimeLocationSection : ValidatingSectionBase<TimeLocationSection>
    {
        public override int SortOrder => 0;
        public override string Title => AppResources.LblTitleTimeLocation;
        public override TimeLocationSection Section => this;

        /// <summary>
        /// Each provider is either injected or built in the constructor as a
        /// WebServiceListItemProvider from the same parameters dictionary; the locations and
        /// customers providers get extra query parameters on every load.
        /// </summary>
        private readonly IListItemProvider _IncidentTypesProvider;
        private readonly IListItemProvider _ActivitiesProvider;
        private readonly IListItemProvider _LocationGroupsProvider;
        private readonly IListItemProvider _LocationsProvider;
        private readonly IListItemProvider _CustomerGroupsProvider;
        private readonly IListItemProvider _CustomersProvider;

        /// <summary>
        /// Read for AccountID, SelectedApp and IsValvoToEHS; when no instance is injected it is
        /// resolved from Splat's Locator.
        /// </summary>
        private readonly IVariables _Variables;

        private readonly IDialogService _DialogService;
        private readonly IRoutingService _RoutingService;
        
        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        public ObservableCollection<DropDownListItem> IncidentTypes { get; }

        private DropDownListItem _SelectedIncidentType;
        public DropDownListItem SelectedIncidentType
        {
            get => _SelectedIncidentType;
            set => SetProperty(ref _SelectedIncidentType, value);
        }

        public ObservableCollection<DropDownListItem> PersonTypes { get; }

        private DropDownListItem _SelectedPersonType;
        public DropDownListItem SelectedPersonType
        {
            get => _SelectedPersonType;
            set => SetProperty(ref _SelectedPersonType, value);
        }

        private string _PersonName;
        public string PersonName
        {
            get => _PersonName;
            set => SetProperty(ref _PersonName, value);
        }

        private DateTime _Date;
        public DateTime Date
        {
            get => _Date;
            set => SetProperty(ref _Date, value);
        }

        private TimeSpan _Time;
        public TimeSpan Time
        {
            get => _Time;
            set => SetProperty(ref _Time, value);
        }

        public ObservableCollection<DropDownListItem> Activities { get; }

        private DropDownListItem _SelectedActivity;
        public DropDownListItem SelectedActivity
        {
            get => _SelectedActivity;
            set => SetProperty(ref _SelectedActivity, value);
        }

        private string _ActivityDetails;
        public string ActivityDetails
        {
            get => _ActivityDetails;
            set => SetProperty(ref _ActivityDetails, value);
        }

        public ObservableCollection<DropDownListItem> LocationGroups { get; }

        private DropDownListItem _SelectedLocationGroup;
        public DropDownListItem SelectedLocationGroup
        {
            get => _SelectedLocationGroup;
            set => SetProperty(ref _SelectedLocationGroup, value);
        }
        
        private string _LocationFilterText;
        public string LocationFilterText
        {
            get => _LocationFilterText;
            set => SetProperty(ref _LocationFilterText, value);
        }

        /// <summary>
        /// Reloads Locations with LocationFilterText as the search parameter, so the filter applies
        /// only when this command runs or the group changes.
        /// </summary>
        public Command LocationFilterCommand { get; }

        public ObservableCollection<DropDownListItem> Locations { get; }

        private DropDownListItem _SelectedLocation;
        public DropDownListItem SelectedLocation
        {
            get => _SelectedLocation;
            set => SetProperty(ref _SelectedLocation, value);
        }

        private string _LocationDescription;
        public string LocationDescription
        {
            get => _LocationDescription;
            set => SetProperty(ref _LocationDescription, value);
        }

        private bool _IsDeleteShown;
        public bool IsDeleteShown
        {
            get => _IsDeleteShown;
            set => SetProperty(ref _IsDeleteShown, value);
        }

        /// <summary>
        /// Bound to the delete button, which IsDeleteShown shows only for an incident that already
        /// has a saved id.
        /// </summary>
        public IAsyncCommand DeleteIncidentCommand { get; }

        private bool _IsLocationShown;
        public bool IsLocationShown
        {
            get => _IsLocationShown;
            set => SetProperty(ref _IsLocationShown, value);
        }

        private string _AdditionalDetailLabelText;
        public string AdditionalDetailLabelText
        {
            get => _AdditionalDetailLabelText;
            set => SetProperty(ref _AdditionalDetailLabelText, value);
        }

        private bool _IsCustomerShown;
        public bool IsCustomerShown
        {
            get => _IsCustomerShown;
            set => SetProperty(ref _IsCustomerShown, value);
        }

        private string _TimeZoneName;
        public string TimeZoneName
        {
            get => _TimeZoneName;
            set => SetProperty(ref _TimeZoneName, value);
        }

        private string _DateTimeTitle;
        public string DateTimeTitle
        {
            get => _DateTimeTitle;
            set => SetProperty(ref _DateTimeTitle, value);
        }

        public ObservableCollection<DropDownListItem> CustomerGroups { get; }

        private DropDownListItem _SelectedCustomerGroup;
        public DropDownListItem SelectedCustomerGroup
        {
            get => _SelectedCustomerGroup;
            set => SetProperty(ref _SelectedCustomerGroup, value);
        }

        public ObservableCollection<DropDownListItem> Customers { get; }

        private DropDownListItem _SelectedCustomer;
        public DropDownListItem SelectedCustomer
        {
            get => _SelectedCustomer;
            set => SetProperty(ref _SelectedCustomer, value);
        }

        private bool _IsPersonShown;
        public bool IsPersonShown
        {
            get => _IsPersonShown;
            set => SetProperty(ref _IsPersonShown, value);
        }

        private Location _GeoLocation;
        public Location GeoLocation
        {
            get => _GeoLocation;
            set => SetProperty(ref _GeoLocation, value);
        }

        private string _GeoLocationMapUrl;
        public string GeoLocationMapUrl
        {
            get => _GeoLocationMapUrl;
            set => SetProperty(ref _GeoLocationMapUrl, value);
        }

        private bool _IsGeoLocationShown;
        public bool IsGeoLocationShown
        {
            get => _IsGeoLocationShown;
            set => SetProperty(ref _IsGeoLocationShown, value);
        }

        private string _Division;
        public string Division
        {
            get => _Division;
            set => SetProperty(ref _Division, value);
        }

        private string _Community;
        public string Community
        {
            get => _Community;
            set => SetProperty(ref _Community, value);
        }

        private bool _IsValvoToEHS;
        public bool IsValvoToEHS
        {
            get => _IsValvoToEHS;
            set => SetProperty(ref _IsValvoToEHS, value);
        }

        /// <summary>
        /// Null arguments fall back to defaults, so the same constructor serves both injection and
        /// plain use. The collections are created before LoadShownFlags runs, and _Variables is
        /// assigned before it because the flags read AccountID and IsValvoToEHS.
        /// </summary>
        public TimeLocationSection(Incident incident,
            AccountSettings accountSettings,
            IRestService restService,
            IDialogService dialogService,
            IRoutingService routingService,
            IListItemProvider incidentTypesProvider,
            IListItemProvider activitiesProvider,
            IListItemProvider locationGroupsProvider,
            IListItemProvider locationsProvider,
            IListItemProvider customerGroupsProvider,
            IListItemProvider customersProvider,
            IVariables variables) : base(incident, accountSettings, restService)
        {
            IncidentTypes = new ObservableCollection<DropDownListItem>();
            PersonTypes = new ObservableCollection<DropDownListItem>();
            Activities = new ObservableCollection<DropDownListItem>();
            LocationGroups = new ObservableCollection<DropDownListItem>();
            Locations = new ObservableCollection<DropDownListItem>();
            CustomerGroups = new ObservableCollection<DropDownListItem>();
            Customers = new ObservableCollection<DropDownListItem>();
                        

            // Command takes a synchronous delegate, so the async lambda starts LoadLocations
            // without the command waiting for it to finish.
            LocationFilterCommand = new Command(async () => await LoadLocations());

            DeleteIncidentCommand = new AsyncCommand(DeleteIncident);

            // Without a rest service the default providers get an empty dictionary, and incidentId
            // is then set to "0" for every default provider.
            var parameters = restService?.CreateServiceParameters() ?? new Dictionary<string, string>();
            parameters["incidentId"] = "0";
            _IncidentTypesProvider = incidentTypesProvider ?? new WebServiceListItemProvider(Services.RestService.GetIncidentTypesByAccountIdUrl, parameters, "v", "n");
            _ActivitiesProvider = activitiesProvider ?? new WebServiceListItemProvider(Services.RestService.GetWorkdayUrl, parameters, "v", "n");
            _LocationGroupsProvider = locationGroupsProvider ?? new WebServiceListItemProvider(Services.RestService.GetLocationGroupsUrl, parameters, "g", "gn");
            _LocationsProvider = locationsProvider ?? new WebServiceListItemProvider(Services.RestService.GetLocationsByGroupUrl, parameters, "f", "fn");
            _CustomerGroupsProvider = customerGroupsProvider ?? new WebServiceListItemProvider(Services.RestService.GetCustomerGroupsUrl, parameters, "c", "cn");
            _CustomersProvider = customersProvider ?? new WebServiceListItemProvider(Services.RestService.GetCustomersUrl, parameters, "c", "cn");
            
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RoutingService = routingService ?? Locator.Current.GetService<IRoutingService>();

            // Rules come first so validation exists as soon as the section does; the flags go last
            // because they depend on _Variables, which is assigned just above.
            LoadValidationRules();
            LoadShownFlags();
        }

        /// <summary>
        /// Passes null for every provider and service, so all of them come from the defaults in the
        /// main constructor.
        /// </summary>
        public TimeLocationSection(Incident incident,
            AccountSettings accountSettings,
            IRestService restService) : this(incident, accountSettings, restService, null, null,
            null, null, null, null, null, null, null)
        { }

        /// <summary>
        /// The base notification runs first so bindings update before any dependent reload starts.
        /// Because the method is async void, a property setter returns before the reload it
        /// triggers has finished.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedLocationGroup))
                await LoadLocations();

            if (propertyName == nameof(SelectedCustomerGroup))
                await LoadCustomers();

            // Only IsPersonShown and IsGeoLocationShown depend on the type, but all flags are
            // recomputed together.
            if (propertyName == nameof(SelectedIncidentType))
                LoadShownFlags();

            if (propertyName == nameof(GeoLocation))
                SetGeoLocationMapUrl();
        }
        
        public override bool AppliesTo(IncidentType type)
        {
            return true;
        }

        /// <summary>
        /// The six list loads run concurrently. SelectedLocationGroup and SelectedCustomerGroup are
        /// still unset at this point, so LoadLocations and LoadCustomers query with group id "0".
        /// Person types and the incident's stored values are applied only afterwards, so stored ids
        /// can be matched against filled lists; an id missing from its list leaves that selection
        /// null.
        /// </summary>
        public override async Task Load()
        {
            await Task.WhenAll(LoadIncidentTypes(),
                LoadActivities(),
                LoadLocationGroups(),
                LoadLocations(),
                LoadCustomerGroups(),
                LoadCustomers());

            LoadPersonTypes();
            LoadFieldsFromIncident();
            SetTimeZoneName();
        }

        /// <summary>
        /// Fields must be copied onto Incident before saving, because SaveToService builds its
        /// message from Incident, not from this section's properties.
        /// </summary>
        public override async Task Unload()
        {
            SetFieldsOnIncident();
            await SaveToService();
        }


        /// <summary>
        /// Each rule pairs a property name, a message and a predicate that returns true when the
        /// value is valid. PositiveObservation and Inspection incidents skip the person type,
        /// person name and activity checks. Person name is also optional when the person type Value
        /// is "3", the item labeled TxtPersonTypeNA. Customer and location are required only when
        /// their lists are shown; a location can be satisfied by either a selection or a
        /// description.
        /// </summary>
        private void LoadValidationRules()
        {
            Rules.Add(nameof(Name), AppResources.TxtValidationName, x => !string.IsNullOrWhiteSpace(x.Name));
            Rules.Add(nameof(SelectedIncidentType), AppResources.TxtValidationType, x => x.SelectedIncidentType != null);
            Rules.Add(nameof(SelectedPersonType), AppResources.TxtValidationPersonType, x => x.SelectedIncidentType?.Value == ((int)IncidentType.PositiveObservation).ToString()
                || x.SelectedIncidentType?.Value == ((int)IncidentType.Inspection).ToString()
                || x.SelectedPersonType != null);
            Rules.Add(nameof(PersonName), AppResources.TxtValidationPersonName, x => x.SelectedIncidentType?.Value == ((int)IncidentType.PositiveObservation).ToString()
                || x.SelectedIncidentType?.Value == ((int)IncidentType.Inspection).ToString()
                || x.SelectedPersonType?.Value == "3"
                || !string.IsNullOrWhiteSpace(x.PersonName));
            Rules.Add(nameof(SelectedActivity), AppResources.TxtValidationActivity, x => x.SelectedIncidentType?.Value == ((int)IncidentType.PositiveObservation).ToString()
                || x.SelectedIncidentType?.Value == ((int)IncidentType.Inspection).ToString()
                || x.SelectedActivity != null);
            Rules.Add(nameof(SelectedCustomer), AppResources.TxtValidationCustomer, x => !x.IsCustomerShown || x.SelectedCustomer != null);
            Rules.Add(nameof(SelectedLocation), AppResources.TxtValidationLocation, x => !x.IsLocationShown || x.SelectedLocation != null || !string.IsNullOrWhiteSpace(x.LocationDescription));
            // When the location list is hidden, the free-text description becomes the required
            // field instead.
            Rules.Add(nameof(LocationDescription), AppResources.TxtValidationLocationDescription, x => x.IsLocationShown || !string.IsNullOrWhiteSpace(LocationDescription));
        }

        /// <summary>
        /// Nothing happens unless the user confirms. A failure shows the service's message, or the
        /// cannot-communicate text when the call threw. On success the app navigates to "///main"
        /// first and then shows a toast with a duration argument of 5.
        /// </summary>
        private async Task DeleteIncident()
        {
            var confirm = await _DialogService.DisplayYesNoAlert(AppResources.AlertTitleConfirmDelete, AppResources.AlertMessageConfirmDelete, AppResources.DialogDelete, AppResources.DialogCancel);

            if (confirm)
            {
                var (success, message) = await TryToDeleteIncidentFromTheService();

                if (!success)
                {
                    await _DialogService.DisplayAlert(AppResources.AlertTitleErrorDeleting, message, AppResources.DialogOK);
                }
                else
                {
                    await _RoutingService.NavigateTo("///main");
                    await _DialogService.DisplayToast(AppResources.AlertMessagDeleting, 5d);
                }

            }
        }

        /// <summary>
        /// Any exception becomes a failed result with a fixed message, so DeleteIncident always has
        /// text to show in its dialog.
        /// </summary>
        private async Task<(bool Success, string Message)> TryToDeleteIncidentFromTheService()
        {
            try
            {
                return await RestService.DeleteIncident(Incident.IncidentId);
            }
            catch
            {
                return (false, AppResources.TxtReturnMsgCannotCommunicate);
            }
        }


        /// <summary>
        /// Recomputed from Incident, the selected type, AccountSettings and _Variables; with no
        /// type selected, IsPersonShown is true because null differs from both excluded values.
        /// </summary>
        private void LoadShownFlags()
        {
            //Delete button
            IsDeleteShown = !string.IsNullOrWhiteSpace(Incident?.IncidentId) && Incident.IncidentId != "0";
            
            // is Person shown
            IsPersonShown = SelectedIncidentType?.Value != ((int)IncidentType.PositiveObservation).ToString() &&
                            SelectedIncidentType?.Value != ((int)IncidentType.Inspection).ToString();
            
            //is Geo-Location available shown
            IsGeoLocationShown = AccountSettings?.UseGeoLocation == "Y" 
                                 && SelectedIncidentType?.Value == ((int)IncidentType.InterimControl).ToString()
                ? true
                : false;

            // Example: UseCompany "N" with AccountID 500 shows locations; UseCompany "Y" shows
            // customers instead; null AccountSettings or any other value hides both, and the
            // matching list loads then return early.
            IsLocationShown = AccountSettings?.UseCompany == "N" && _Variables.AccountID < 100000;

            IsCustomerShown = AccountSettings?.UseCompany == "Y";

            // "N" labels the free-text field as the location description; any other value,
            // including null settings, uses the additional-detail label.
            AdditionalDetailLabelText = AccountSettings?.UseCompany == "N"
                ? AppResources.LblLocationDescription
                : AppResources.LblAdditionalDetail;

            // IsValvoToEHS is set to the inverse of the variable with the same name.
            IsValvoToEHS = _Variables.IsValvoToEHS ? false : true;
        }

        /// <summary>
        /// The list is cleared before the visibility check, so hiding locations also empties it.
        /// Group and search are written into the provider's parameters on each call, with "0" and
        /// an empty string when unset. A failed fetch leaves the list empty, and the incident's
        /// stored LocationId is then reselected, or null when it is not in the results.
        /// </summary>
        private async Task LoadLocations()
        {
            Locations.Clear();

            if (!IsLocationShown)
                return;

            _LocationsProvider.Parameters["locationGroupId"] = SelectedLocationGroup?.Value ?? "0";
            _LocationsProvider.Parameters["search"] = LocationFilterText ?? string.Empty;

            var items = 
                await TryToGetAllFromProvider(_LocationsProvider);
            {
                if (items != null && items.Count > 0)
                {
                    items.ForEach(x => Locations.Add(x));
                }
            }

            // Incident is dereferenced here without a null check, unlike LoadFieldsFromIncident.
            SelectedLocation = Locations.FirstOrDefault(x => x.Value == Incident.LocationId);
        }

        /// <summary>
        /// Any exception from the provider becomes null, and every caller treats null the same as
        /// an empty result.
        /// </summary>
        private async Task<List<DropDownListItem>> TryToGetAllFromProvider(IListItemProvider provider)
        {
            try
            {
                return await provider.GetAll();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Loads only once and only when locations are shown. When SelectedApp is 2, only an item
        /// whose text is exactly "All" is replaced by the resource string with that name.
        /// </summary>
        private async Task LoadLocationGroups()
        {
            if (LocationGroups.Count > 0 || !IsLocationShown)
                return;

            var items = await TryToGetAllFromProvider(_LocationGroupsProvider);
            if (items != null && items.Count > 0)
            {
                items.ForEach(x => LocationGroups.Add(new DropDownListItem
                {
                    Value = x.Value,
                    Text = _Variables.SelectedApp == 2 && x.Text == "All" ? AppResources.ResourceManager.GetString(x.Text) : x.Text
                }));
            }
        }

        /// <summary>
        /// Loads once; when SelectedApp is 2, each name goes through GetKeyValueFromResource,
        /// otherwise the provider text is kept.
        /// </summary>
        private async Task LoadActivities()
        {
            if (Activities.Count > 0)
                return;

            var items = await TryToGetAllFromProvider(_ActivitiesProvider);
            if (items != null && items.Count > 0)
            {
                items.ForEach(x =>
                    Activities.Add(new DropDownListItem
                    {
                        Value = x.Value, 
                        Text = _Variables.SelectedApp == 2 ? GetKeyValueFromResource(x.Text) : x.Text
                    }));
            }
        }
        
        /// <summary>
        /// A fixed list of three, added once; the Value strings are what Incident.PersonAffiliation
        /// stores and what the "3" check in the rules compares against.
        /// </summary>
        private void LoadPersonTypes()
        {
            if (PersonTypes.Count > 0)
                return;

            PersonTypes.Add(new DropDownListItem { Value = "1", Text = AppResources.TxtPersonTypeEmployee });
            PersonTypes.Add(new DropDownListItem { Value = "2", Text = AppResources.TxtPersonTypeVisitor });
            PersonTypes.Add(new DropDownListItem { Value = "3", Text = AppResources.TxtPersonTypeNA });
        }

        /// <summary>
        /// Loads once; item values are the numeric IncidentType values as strings, which
        /// LoadFieldsFromIncident and SetFieldsOnIncident rely on when converting.
        /// </summary>
        private async Task LoadIncidentTypes()
        {
            if (IncidentTypes.Count > 0)
                return;

            var items = await TryToGetAllFromProvider(_IncidentTypesProvider);
            if (items != null && items.Count > 0)
            {
                items.ForEach(x =>
                    IncidentTypes.Add(new DropDownListItem
                    {
                        Value = x.Value, 
                        Text = _Variables.SelectedApp == 2 ? GetKeyValueFromResource(x.Text) : x.Text
                    }));
            }
        }

        /// <summary>
        /// Builds a resource key by removing every '/', '+' and whitespace character, so "Near
        /// Miss" looks up "NearMiss". A found resource string replaces the text; otherwise the text
        /// is returned unchanged. The 2 ms timeout makes Regex.Replace throw
        /// RegexMatchTimeoutException if it runs longer.
        /// </summary>
        private string GetKeyValueFromResource(string text)
        {
            if (!string.IsNullOrEmpty(AppResources.ResourceManager.GetString(Regex.Replace(text, @"[\/\s+]", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)))))
            {
                return AppResources.ResourceManager.GetString(Regex.Replace(text, @"[\/\s+]", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)));
            }
            return text;
        }

        /// <summary>
        /// Selections are matched by Value against lists that Load has already filled. Setting
        /// SelectedIncidentType also recomputes the shown flags through OnPropertyChanged.
        /// </summary>
        private void LoadFieldsFromIncident()
        {
            if (Incident == null)
                return;

            Name = Incident.Name;
            
            var incidentType = ((int)Incident.Type).ToString();
            // The type is set before GeoLocation below, so SetGeoLocationMapUrl already sees the
            // stored type when GeoLocation changes.
            SelectedIncidentType = IncidentTypes.FirstOrDefault(x => x.Value == incidentType);

            SelectedPersonType = PersonTypes.FirstOrDefault(x => x.Value == Incident.PersonAffiliation);

            PersonName = Incident.PersonAffected;

            // Date and time are stored as separate strings and parsed together with the invariant
            // culture. If parsing fails, or nothing is stored, the current local time is used.
            if (DateTime.TryParse(Incident.Date + " " + Incident.Time, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
            {
                Date = d.Date;
                Time = d.TimeOfDay;
            }
            else
            {
                var now = DateTime.Now;
                Date = now.Date;
                Time = now.TimeOfDay;
            }

            // The stored WorkDayPeriod is matched against Activities; a value not in the list
            // leaves the activity unselected.
            SelectedActivity = Activities.FirstOrDefault(x => x.Value == Incident.WorkDayPeriod);

            ActivityDetails = Incident.WorkDayDetails;

            LocationDescription = Incident.Location;

            // Coordinates are parsed with double.Parse, which uses the current culture. A blank or
            // zero latitude leaves GeoLocation as it was, so the map URL is not rebuilt.
            if (!string.IsNullOrWhiteSpace(Incident?.Latitude) && double.Parse(Incident.Latitude) != 0)
            {
                GeoLocation = new Location { Latitude = double.Parse(Incident.Latitude), Longitude = double.Parse(Incident.Longitude) };
            }

            Division = Incident.Division;
            Community = Incident.Community;

        }
        /// <summary>
        /// Only InterimControl incidents get a map URL; for any other type the previous URL is left
        /// unchanged.
        /// </summary>
        private void SetGeoLocationMapUrl()
        {
            if (SelectedIncidentType?.Value != ((int)IncidentType.InterimControl).ToString())
                return;

            // A missing location is sent as "0","0". The coordinates are formatted with the
            // invariant culture.
            var latitude = GeoLocation?.Latitude.ToString(CultureInfo.InvariantCulture) ?? "0";
            var longitude = GeoLocation?.Longitude.ToString(CultureInfo.InvariantCulture) ?? "0";

            GeoLocationMapUrl = RestService.CreateGeoLocationMapUrl(latitude, longitude, Incident?.IncidentId);
            
        }

        /// <summary>
        /// Fields chosen from lists are written only when something is selected, so a null
        /// selection keeps the stored value. LocationId and CustomerId are written only when their
        /// lists are shown.
        /// </summary>
        private void SetFieldsOnIncident()
        {
            if (Incident == null)
                return;

            Incident.Name = Name;

            // The selected Value is parsed as an integer and cast to IncidentType, matching how
            // the incident types list stores values.
            if (SelectedIncidentType != null && !string.IsNullOrWhiteSpace(SelectedIncidentType.Value))
                Incident.Type = (IncidentType)int.Parse(SelectedIncidentType.Value);

            if (SelectedPersonType != null)
                Incident.PersonAffiliation= SelectedPersonType.Value;

            Incident.PersonAffected = PersonName;

            // These invariant formats match the parse in LoadFieldsFromIncident; the time uses a
            // 12-hour clock with AM/PM, so 14:05 is stored as "02:05 PM".
            Incident.Date = Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            Incident.Time = (Date + Time).ToString("hh:mm tt", CultureInfo.InvariantCulture);

            if (SelectedActivity != null)
                Incident.WorkDayPeriod = SelectedActivity.Value;

            Incident.WorkDayDetails = ActivityDetails;

            Incident.Location = LocationDescription;

            if (IsLocationShown && SelectedLocation != null)
                Incident.LocationId = SelectedLocation.Value;

            if (IsCustomerShown && SelectedCustomer != null)
                Incident.CustomerId = SelectedCustomer.Value;

            Incident.Division = Division;
            Incident.Community = Community;
        }

        /// <summary>
        /// Loads once and only when customers are shown, mirroring LoadLocationGroups.
        /// </summary>
        private async Task LoadCustomerGroups()
        {
            if (CustomerGroups.Count > 0 || !IsCustomerShown)
                return;

            var items = await TryToGetAllFromProvider(_CustomerGroupsProvider);
            if (items != null && items.Count > 0)
            {
                items.ForEach(x => CustomerGroups.Add(x));
            }
        }

        /// <summary>
        /// Same flow as LoadLocations: clear, return when hidden, set customerGroupId ("0" when no
        /// group is selected), fetch, then reselect the incident's CustomerId or null.
        /// </summary>
        private async Task LoadCustomers()
        {
            Customers.Clear();

            if (!IsCustomerShown)
                return;

            _CustomersProvider.Parameters["customerGroupId"] = SelectedCustomerGroup?.Value ?? "0";
            
            var items =
                await TryToGetAllFromProvider(_CustomersProvider);
            {
                if (items != null && items.Count > 0)
                {
                    items.ForEach(x => Customers.Add(x));
                }
            }

            SelectedCustomer = Customers.FirstOrDefault(x => x.Value == Incident.CustomerId);
        }

        /// <summary>
        /// The service replies with text; a reply that parses as an integer becomes the incident
        /// id, so the next save updates the record instead of creating a new one. Any other reply
        /// is shown as the error message, and it is null when the call threw. IsDeleteShown is not
        /// recomputed here.
        /// </summary>
        private async Task SaveToService()
        {
            var data = (UpdateIncidentStepOneMessage)Incident;

            data = UpdateModel(data);

            var newId = await TryToUpdateIncidentStepOneInTheService(data);
            if (newId != null && int.TryParse(newId, out var id ))
            {
                Incident.IncidentId = id.ToString();
            }
            else
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, newId, AppResources.DialogOK);

        }

        /// <summary>
        /// A saved incident keeps its original time zone and offset and only its date and time
        /// change. A new incident stamps the device's zone name and current offset on both the
        /// incident and created times; TimeSpan.ToString gives an offset such as "-05:00:00". These
        /// formats pass no culture, so the current culture applies.
        /// </summary>
        private UpdateIncidentStepOneMessage UpdateModel(UpdateIncidentStepOneMessage data)
        {
            if (!string.IsNullOrWhiteSpace(Incident?.IncidentId) && Incident.IncidentId != "0")
            { //update incident
                data.IncidentDateTime = (Date + Time).ToString("MM/dd/yyyy HH:mm tt");
                data.IncidentDateTimeTimeZone = Incident.IncidentDateTimeTimeZone;
                data.IncidentDateTimeOffset = Incident.IncidentDateTimeOffset;
                
            }
            else
            { //creat new incident
                data.IncidentDateTimeTimeZone = TimeZoneName;
                data.IncidentDateTime = (Date + Time).ToString("MM/dd/yyyy HH:mm tt");
                data.IncidentDateTimeOffset = DateTimeOffset.Now.Offset.ToString();

                data.CreatedDateTimeTimeZone = TimeZoneName;
                data.CreatedDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm tt");
                data.CreatedDateTimeOffset = DateTimeOffset.Now.Offset.ToString();
            }

            return data;
        }

        /// <summary>
        /// TimeZoneName comes from GetAbbreviation on the local zone for the current time. A saved
        /// incident's title shows its stored zone in parentheses, or no suffix if blank; a new
        /// incident shows the device zone.
        /// </summary>
        private void SetTimeZoneName()
        {
            TimeZoneName = TimeZoneInfo.Local.GetAbbreviation(DateTime.Now);
            if (!string.IsNullOrWhiteSpace(Incident?.IncidentId) && Incident.IncidentId != "0")
            {
                DateTimeTitle = AppResources.LblIncidentDateTime + (string.IsNullOrWhiteSpace(Incident?.IncidentDateTimeTimeZone) ? "" : " (" + Incident.IncidentDateTimeTimeZone + ")");
            }
            else
            {
                DateTimeTitle = AppResources.LblIncidentDateTime + " (" + TimeZoneName + ")";
            }

        }

        /// <summary>
        /// Any exception becomes null, which SaveToService treats as a failed save.
        /// </summary>
        private async Task<string> TryToUpdateIncidentStepOneInTheService(UpdateIncidentStepOneMessage message)
        {
            try
            {
                return await RestService.UpdateIncident(message);
            }
            catch
            {
                return null;
            }
        }
    }
}
