/*
 * Backs the treatment part of an injury or illness incident form: a checkbox list of treatment
 * types fetched from the REST service, a fixed list of US state codes, and free-text treatment and
 * facility fields. Load fills the lists, sets visibility flags from the checked types, then copies
 * the incident's stored values into the properties. Unload copies the values back onto the
 * incident and sends an update, showing an alert when that fails. Changes to SelectedTypes
 * recompute which detail and facility fields are shown. Service exceptions are swallowed and
 * turned into null results.
 */
using Sri.Xamarin.Models;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using SafetyIncidents.Utilities;
using Sri.Xamarin.Services;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;


namespace SafetyIncidents.ViewModels.Sections
{
    public class TreatmentSection : SectionBase
    {
        public override int SortOrder => 20;
        public override string Title => SafetyIncidents.LocalizationResources.AppResources.LblTitleIncidentTreatment;

        /// <summary>
        /// Treatment type checkboxes. Each Value is the service's treatment id, and IsChecked (not
        /// SelectedTypes) drives both the visibility flags and the saved string.
        /// </summary>
        public ObservableCollection<CheckboxListItem> Types { get; }

        /// <summary>
        /// Only this collection's change notifications are used here, to rerun SetShownFlags; its
        /// contents are never read.
        /// </summary>
        public ObservableCollection<object> SelectedTypes { get; }

        /// <summary>
        /// Set only by SetShownFlags, together with IsFacilityInfoShown.
        /// </summary>
        private bool _IsDetailsShown;
        public bool IsDetailsShown
        {
            get { return _IsDetailsShown; }
            set { SetProperty(ref _IsDetailsShown, value, nameof(IsDetailsShown)); }
        }

        private string _Details;
        public string Details
        {
            get { return _Details; }
            set { SetProperty(ref _Details, value, nameof(Details)); }
        }

        private bool _IsFacilityInfoShown;
        public bool IsFacilityInfoShown
        {
            get { return _IsFacilityInfoShown; }
            set { SetProperty(ref _IsFacilityInfoShown, value, nameof(IsFacilityInfoShown)); }
        }

        private string _Facility;
        public string Facility
        {
            get { return _Facility; }
            set { SetProperty(ref _Facility, value, nameof(Facility)); }
        }

        private string _Address;
        public string Address
        {
            get { return _Address; }
            set { SetProperty(ref _Address, value, nameof(Address)); }
        }

        private string _City;
        public string City
        {
            get { return _City; }
            set { SetProperty(ref _City, value, nameof(City)); }
        }

        /// <summary>
        /// Two-letter state codes whose Text equals Value; LoadStates fills it once.
        /// </summary>
        public ObservableCollection<DropDownListItem> States { get; }

        private DropDownListItem _SelectedState;
        public DropDownListItem SelectedState
        {
            get { return _SelectedState; }
            set { SetProperty(ref _SelectedState, value, nameof(SelectedState)); }
        }

         private string _Zip;
        public string Zip
        {
            get { return _Zip; }
            set { SetProperty(ref _Zip, value, nameof(Zip)); }
        }

        private string _NameOfProvider;
        public string NameOfProvider
        {
            get { return _NameOfProvider; }
            set { SetProperty(ref _NameOfProvider, value, nameof(NameOfProvider)); }
        }

        /// <summary>
        /// Supplies the language check, the selected app and the checkbox colour choice.
        /// </summary>
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        /// <summary>
        /// Used only to look up localized treatment labels.
        /// </summary>
        private readonly ResourceManager _resourceManager;

        /// <summary>
        /// The dialog service falls back to the Splat locator when null is passed, whereas
        /// IVariables always comes from the locator.
        /// </summary>
        public TreatmentSection(Incident incident, AccountSettings accountSettings, IRestService restService, IDialogService dialogService) : base(incident, accountSettings, restService)
        {
            Types = new ObservableCollection<CheckboxListItem>();
            SelectedTypes = new ObservableCollection<object>();
            // Subscribed before any items exist, so every later add or remove recomputes
            // visibility.
            SelectedTypes.CollectionChanged += this.SelectedTypes_CollectionChanged;

            States = new ObservableCollection<DropDownListItem>();

            _Variables = Locator.Current.GetService<IVariables>(); 
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _resourceManager = new ResourceManager();
        }

        public TreatmentSection(Incident incident, AccountSettings accountSettings, IRestService restService) : this(incident, accountSettings, restService, null)
        {
        }

        /// <summary>
        /// Returns true for Injury and Illness and false for every other type.
        /// </summary>
        public override bool AppliesTo(IncidentType type)
        {
            return type == IncidentType.Injury || type == IncidentType.Illness;
        }

        /// <summary>
        /// Order matters: both lists must be filled before SetValuesFromIncident, otherwise the
        /// FirstOrDefault lookup finds no state and SelectedState stays null. SetShownFlags also
        /// needs the checked types to exist.
        /// </summary>
        public override async Task Load()
        {
            this.LoadStates();
            await this.LoadTreatmentTypes();

            this.SetShownFlags();
            this.SetValuesFromIncident();
        }
         public override async Task Unload()
        {
            // The properties are written to the incident first, because SaveIncident builds its
            // message from Incident and would otherwise send the old values.
            this.SetValuesBackOnIncident();

            await this.SaveIncident();
        }

         private async Task SaveIncident()
        {
            // Explicit conversion from the incident to the update message. The treatment types
            // string is attached separately because it comes from Types, not from the incident.
            var message = (Models.UpdateIncidentTreatmentMessage)Incident;
            message.TreatmentTypesList = this.CreateTreatmentTypesString();

            var error = await TryToUpdateIncidentInService(message);
            // An alert appears when the update threw (the helper returns null) or returned
            // non-blank text. An empty or whitespace-only reply counts as success.
            if (error == null || !string.IsNullOrWhiteSpace(error))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, error, AppResources.DialogOK);
            }
        }

        private string CreateTreatmentTypesString()
        {
            // Encodes every type, checked or not, as Value~flag and joins them with commas. For
            // example, id 1 checked and id 5 unchecked give "1~1,5~0"; an empty list gives an
            // empty string.
            var types = this.Types
                .Select(x => x.Value + "~" + (x.IsChecked ? "1" : "0"))
                .ToArray();
            return string.Join(",", types);
        }

        private void SetValuesBackOnIncident()
        {
            Incident.TreatmentDetail = Details;

            Incident.TreatmentFacility = Facility;
            Incident.TreatmentAddress = Address;
            Incident.TreatmentCity = City;
            // When nothing is selected, null is stored rather than an empty code.
            Incident.TreatmentState = SelectedState?.Value;
            Incident.TreatmentZipCode = Zip;
            Incident.TreatmentDoctor = NameOfProvider;
        }

        private void SelectedTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetShownFlags();
        }

        private void SetValuesFromIncident()
        {
            Details = Incident.TreatmentDetail;

            Facility = Incident.TreatmentFacility;
            Address = Incident.TreatmentAddress;
            City = Incident.TreatmentCity;
            // Matches by code. A null or unknown stored state leaves SelectedState null, which
            // Unload then writes back as null.
            SelectedState = this.States.FirstOrDefault(x => x.Value == Incident.TreatmentState);
            Zip = Incident.TreatmentZipCode;
            NameOfProvider = Incident.TreatmentDoctor;
        }

        private void SetShownFlags()
        {
            // The checks run in sequence and later ones overwrite earlier ones, so ids 1-4 win
            // over 6, which wins over 5, which wins over nothing checked. With 5 and 6 both
            // checked, details are shown and facility info is hidden. If only ids outside 1-6 are
            // checked, neither flag changes and the previous values remain.
            if (this.Types.Any(x => x.IsChecked) == false)
            {
                IsDetailsShown = false;
                IsFacilityInfoShown = false;
            }

            if (this.Types.Any(x => x.IsChecked && x.Value == "5"))
            {
                IsDetailsShown = false;
                IsFacilityInfoShown = false;
            }

            if (this.Types.Any(x => x.IsChecked && x.Value == "6"))
            {
                IsDetailsShown = true;
                IsFacilityInfoShown = false;
            }

            if (this.Types.Any(x => x.IsChecked && (x.Value == "1" || x.Value == "2" || x.Value == "3" || x.Value == "4")))
            {
                IsDetailsShown = true;
                IsFacilityInfoShown = true;
            }
        }

        private void LoadStates()
        {
            // Prevents duplicate entries when Load runs more than once.
            if (this.States.Count > 0)
            {
                return;
            }

            States.Add(new DropDownListItem { Value = "AK", Text = "AK" });
            States.Add(new DropDownListItem { Value = "AL", Text = "AL" });
            States.Add(new DropDownListItem { Value = "AR", Text = "AR" });
            States.Add(new DropDownListItem { Value = "AZ", Text = "AZ" });
            States.Add(new DropDownListItem { Value = "CA", Text = "CA" });
            States.Add(new DropDownListItem { Value = "CO", Text = "CO" });
            States.Add(new DropDownListItem { Value = "CT", Text = "CT" });
            States.Add(new DropDownListItem { Value = "DE", Text = "DE" });
            States.Add(new DropDownListItem { Value = "FL", Text = "FL" });
            States.Add(new DropDownListItem { Value = "GA", Text = "GA" });
            States.Add(new DropDownListItem { Value = "HI", Text = "HI" });
            States.Add(new DropDownListItem { Value = "IA", Text = "IA" });
            States.Add(new DropDownListItem { Value = "ID", Text = "ID" });
            States.Add(new DropDownListItem { Value = "IL", Text = "IL" });
            States.Add(new DropDownListItem { Value = "IN", Text = "IN" });
            States.Add(new DropDownListItem { Value = "KS", Text = "KS" });
            States.Add(new DropDownListItem { Value = "KY", Text = "KY" });
            States.Add(new DropDownListItem { Value = "LA", Text = "LA" });
            States.Add(new DropDownListItem { Value = "MA", Text = "MA" });
            States.Add(new DropDownListItem { Value = "MD", Text = "MD" });
            States.Add(new DropDownListItem { Value = "ME", Text = "ME" });
            States.Add(new DropDownListItem { Value = "MI", Text = "MI" });
            States.Add(new DropDownListItem { Value = "MN", Text = "MN" });
            States.Add(new DropDownListItem { Value = "MO", Text = "MO" });
            States.Add(new DropDownListItem { Value = "MS", Text = "MS" });
            States.Add(new DropDownListItem { Value = "MT", Text = "MT" });
            States.Add(new DropDownListItem { Value = "NC", Text = "NC" });
            States.Add(new DropDownListItem { Value = "ND", Text = "ND" });
            States.Add(new DropDownListItem { Value = "NE", Text = "NE" });
            States.Add(new DropDownListItem { Value = "NH", Text = "NH" });
            States.Add(new DropDownListItem { Value = "NJ", Text = "NJ" });
            States.Add(new DropDownListItem { Value = "NM", Text = "NM" });
            States.Add(new DropDownListItem { Value = "NV", Text = "NV" });
            States.Add(new DropDownListItem { Value = "NY", Text = "NY" });
            States.Add(new DropDownListItem { Value = "OH", Text = "OH" });
            States.Add(new DropDownListItem { Value = "OK", Text = "OK" });
            States.Add(new DropDownListItem { Value = "OR", Text = "OR" });
            States.Add(new DropDownListItem { Value = "PA", Text = "PA" });
            States.Add(new DropDownListItem { Value = "RI", Text = "RI" });
            States.Add(new DropDownListItem { Value = "SC", Text = "SC" });
            States.Add(new DropDownListItem { Value = "SD", Text = "SD" });
            States.Add(new DropDownListItem { Value = "TN", Text = "TN" });
            States.Add(new DropDownListItem { Value = "TX", Text = "TX" });
            States.Add(new DropDownListItem { Value = "UT", Text = "UT" });
            States.Add(new DropDownListItem { Value = "VT", Text = "VT" });
            States.Add(new DropDownListItem { Value = "VA", Text = "VA" });
            States.Add(new DropDownListItem { Value = "WA", Text = "WA" });
            States.Add(new DropDownListItem { Value = "WI", Text = "WI" });
            States.Add(new DropDownListItem { Value = "WV", Text = "WV" });
            States.Add(new DropDownListItem { Value = "WY", Text = "WY" });
        }

        private async Task LoadTreatmentTypes()
        {
            // Loaded types are kept across loads. After a failed or empty fetch Types stays empty,
            // so the next Load asks the service again.
            if (this.Types.Count > 0)
            {
                return;
            }

            var treatmentTypes = await this.TryToGetTreatmentTypesFromTheService();
            if (treatmentTypes == null || treatmentTypes.Count == 0)
            {
                return;
            }

            // Each checkbox's initial state comes from the service's Selected flag. Its colour
            // depends on the IsValvoToEHS variable.
            treatmentTypes.ForEach(x =>
                Types.Add(new CheckboxListItem {
                    Value = x.IncidentTreatmentId,
                    Label = GetIncidentTypeLocaleDescription(x.Name),
                    IsChecked = x.Selected,
                    Color = _Variables.IsValvoToEHS ? Sri.Xamarin.Models.Enums.CheckboxColor.valvoToEHS : Sri.Xamarin.Models.Enums.CheckboxColor.Brand
                }));
        }
         private string GetIncidentTypeLocaleDescription(string treamentType)
        {
            // A translated label is looked up only for a non-empty name, when the language is not
            // English and the selected app is BSP. The lookup uses the IncidentTreatment prefix's
            // enum description and the name; in every other case the service's name is shown
            // unchanged.
            if (!String.IsNullOrEmpty(treamentType) && !_Variables.IsEnglish() && _Variables.SelectedApp == ((int)SafetyIncidents.Models.Enums.AppType.BSP))
            {
                return _resourceManager.GetKeyValueFromResource(SafetyIncidents.Models.GetEnumDescription.GetDescription(MasterTableResourceKeyPrefixEnum.IncidentTreatment), treamentType);
            }
            else
            {
                return treamentType;
            }
        }

        private async Task<List<TreatmentType>> TryToGetTreatmentTypesFromTheService()
        {
            // Any exception becomes null, which LoadTreatmentTypes treats the same as an empty
            // list.
            try
            {
                return await this.RestService.GetTreatmentTypes(Incident.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<string> TryToUpdateIncidentInService(UpdateIncidentTreatmentMessage message)
        {
            // Any exception becomes null, which SaveIncident reports with an alert whose message
            // is null.
            try
            {
                return await this.RestService.UpdateIncident(message);
            }
            catch
            {
                return null;
            }
        }
    }
}
