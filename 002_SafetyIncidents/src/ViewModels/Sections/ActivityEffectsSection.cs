/*
 * Backs the incident activity page: what led up to the incident, a description, twenty
 * user-defined fields whose labels come from the service, and, for general-liability and
 * property-damage incidents, a claim status, extent of damage and a checklist of GL types. Load
 * sets the GL visibility flag, fills the fixed status list, copies values from the shared
 * Incident, then fetches UDF labels and GL types concurrently. Unload writes the edited values
 * back onto the Incident and sends a step-two update. A separate GL update follows only when GL
 * fields are shown and the first save succeeded. Service failures become null and show as an error
 * dialog on save, or as empty labels and lists on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using SafetyIncidents.Utilities;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using Splat;

namespace SafetyIncidents.ViewModels.Sections
{
    public class ActivityEffectsSection : SectionBase
    {
        private readonly IVariables _Variables;
        /// <summary>
        /// Incident type whose UDF labels are currently loaded; LoadUDFLabels compares it with
        /// Incident.Type to skip a repeat fetch, and it is set only after labels arrive, so a
        /// failed fetch is retried on the next Load.
        /// </summary>
        private IncidentType _CurrentIncidentType;
        /// <summary>
        /// True only for general-liability and property-damage incidents; it gates loading GL
        /// types, writing GL status and damage back to the Incident, and the second GL save.
        /// </summary>
        private bool _AreGLFieldsShown;
        private string _WhatLedUpTo;
        private string _Description;
        /// <summary>
        /// Each UDFn pair holds a caption supplied by the service (Label) and the user's entry
        /// (Value); only the Values are read from and written to the Incident.
        /// </summary>
        private string _UDF1Label;
        private string _UDF1Value;
        private string _UDF2Label;
        private string _UDF2Value;
        private string _UDF3Label;
        private string _UDF3Value;
        private string _UDF4Label;
        private string _UDF4Value;
        private string _UDF5Label;
        private string _UDF5Value;
        private string _UDF6Label;
        private string _UDF6Value;
        private string _UDF7Label;
        private string _UDF7Value;
        private string _UDF8Label;
        private string _UDF8Value;
        private string _UDF9Label;
        private string _UDF9Value;
        private string _UDF10Label;
        private string _UDF10Value;
        private readonly IDialogService _DialogService;
        private string _UDF11Label;
        private string _UDF11Value;
        private string _UDF12Label;
        private string _UDF12Value;
        private string _UDF13Label;
        private string _UDF13Value;
        private string _UDF14Label;
        private string _UDF14Value;
        private string _UDF15Label;
        private string _UDF15Value;
        private string _UDF16Label;
        private string _UDF16Value;
        private string _UDF17Label;
        private string _UDF17Value;
        private string _UDF18Label;
        private string _UDF18Value;
        private string _UDF19Label;
        private string _UDF19Value;
        private string _UDF20Label;
        private string _UDF20Value;
        /// <summary>
        /// Null when Incident.GLStatus matches none of the codes in Statuses; a null selection is
        /// saved back as an empty string.
        /// </summary>
        private DropDownListItem _SelectedStatus;
        private string _GLExtentOfDamage;

        /// <summary>
        /// Used only to translate GL type names when the app is not running in English.
        /// </summary>
        private readonly ResourceManager _resourceManager;

        public override int SortOrder => 1;

        public override string Title => AppResources.LbLTitleIncidentActivity;

        public bool AreGLFieldsShown
        {
            get => _AreGLFieldsShown;
            set => SetProperty(ref _AreGLFieldsShown, value);
        }

        public string WhatLedUpTo
        {
            get => _WhatLedUpTo;
            set => SetProperty(ref _WhatLedUpTo, value);
        }

        public string Description
        {
            get => _Description;
            set => SetProperty(ref _Description, value);
        }

        /// <summary>
        /// Set by LoadUDFLabels from the service's field names for the incident type; stays null if
        /// that call fails.
        /// </summary>
        public string UDF1Label
        {
            get => _UDF1Label;
            set => SetProperty(ref _UDF1Label, value);
        }

        public string UDF1Value
        {
            get => _UDF1Value;
            set => SetProperty(ref _UDF1Value, value);
        }

        public string UDF2Label
        {
            get => _UDF2Label;
            set => SetProperty(ref _UDF2Label, value);
        }

        public string UDF2Value
        {
            get => _UDF2Value;
            set => SetProperty(ref _UDF2Value, value);
        }

        public string UDF3Label
        {
            get => _UDF3Label;
            set => SetProperty(ref _UDF3Label, value);
        }

        public string UDF3Value
        {
            get => _UDF3Value;
            set => SetProperty(ref _UDF3Value, value);
        }

        public string UDF4Label
        {
            get => _UDF4Label;
            set => SetProperty(ref _UDF4Label, value);
        }

        public string UDF4Value
        {
            get => _UDF4Value;
            set => SetProperty(ref _UDF4Value, value);
        }

        public string UDF5Label
        {
            get => _UDF5Label;
            set => SetProperty(ref _UDF5Label, value);
        }

        public string UDF5Value
        {
            get => _UDF5Value;
            set => SetProperty(ref _UDF5Value, value);
        }

        public string UDF6Label
        {
            get => _UDF6Label;
            set => SetProperty(ref _UDF6Label, value);
        }

        public string UDF6Value
        {
            get => _UDF6Value;
            set => SetProperty(ref _UDF6Value, value);
        }

        public string UDF7Label
        {
            get => _UDF7Label;
            set => SetProperty(ref _UDF7Label, value);
        }

        public string UDF7Value
        {
            get => _UDF7Value;
            set => SetProperty(ref _UDF7Value, value);
        }

        public string UDF8Label
        {
            get => _UDF8Label;
            set => SetProperty(ref _UDF8Label, value);
        }

        public string UDF8Value
        {
            get => _UDF8Value;
            set => SetProperty(ref _UDF8Value, value);
        }

        public string UDF9Label
        {
            get => _UDF9Label;
            set => SetProperty(ref _UDF9Label, value);
        }

        public string UDF9Value
        {
            get => _UDF9Value;
            set => SetProperty(ref _UDF9Value, value);
        }

        public string UDF10Label
        {
            get => _UDF10Label;
            set => SetProperty(ref _UDF10Label, value);
        }

        public string UDF10Value
        {
            get => _UDF10Value;
            set => SetProperty(ref _UDF10Value, value);
        }

        public string UDF11Label
        {
            get => _UDF11Label;
            set => SetProperty(ref _UDF11Label, value);
        }

        public string UDF11Value
        {
            get => _UDF11Value;
            set => SetProperty(ref _UDF11Value, value);
        }

        public string UDF12Label
        {
            get => _UDF12Label;
            set => SetProperty(ref _UDF12Label, value);
        }

        public string UDF12Value
        {
            get => _UDF12Value;
            set => SetProperty(ref _UDF12Value, value);
        }

        public string UDF13Label
        {
            get => _UDF13Label;
            set => SetProperty(ref _UDF13Label, value);
        }

        public string UDF13Value
        {
            get => _UDF13Value;
            set => SetProperty(ref _UDF13Value, value);
        }

        public string UDF14Label
        {
            get => _UDF14Label;
            set => SetProperty(ref _UDF14Label, value);
        }

        public string UDF14Value
        {
            get => _UDF14Value;
            set => SetProperty(ref _UDF14Value, value);
        }

        public string UDF15Label
        {
            get => _UDF15Label;
            set => SetProperty(ref _UDF15Label, value);
        }

        public string UDF15Value
        {
            get => _UDF15Value;
            set => SetProperty(ref _UDF15Value, value);
        }

        public string UDF16Label
        {
            get => _UDF16Label;
            set => SetProperty(ref _UDF16Label, value);
        }

        public string UDF16Value
        {
            get => _UDF16Value;
            set => SetProperty(ref _UDF16Value, value);
        }

        public string UDF17Label
        {
            get => _UDF17Label;
            set => SetProperty(ref _UDF17Label, value);
        }

        public string UDF17Value
        {
            get => _UDF17Value;
            set => SetProperty(ref _UDF17Value, value);
        }

        public string UDF18Label
        {
            get => _UDF18Label;
            set => SetProperty(ref _UDF18Label, value);
        }

        public string UDF18Value
        {
            get => _UDF18Value;
            set => SetProperty(ref _UDF18Value, value);
        }

        public string UDF19Label
        {
            get => _UDF19Label;
            set => SetProperty(ref _UDF19Label, value);
        }

        public string UDF19Value
        {
            get => _UDF19Value;
            set => SetProperty(ref _UDF19Value, value);
        }

        public string UDF20Label
        {
            get => _UDF20Label;
            set => SetProperty(ref _UDF20Label, value);
        }

        public string UDF20Value
        {
            get => _UDF20Value;
            set => SetProperty(ref _UDF20Value, value);
        }

        /// <summary>
        /// Filled once by LoadStatuses with two fixed entries whose Value codes "R" and "C" are
        /// what Incident.GLStatus stores.
        /// </summary>
        public ObservableCollection<DropDownListItem> Statuses { get; }

        public DropDownListItem SelectedStatus
        {
            get => _SelectedStatus;
            set => SetProperty(ref _SelectedStatus, value);
        }

        public string GLExtentOfDamage
        {
            get => _GLExtentOfDamage;
            set => SetProperty(ref _GLExtentOfDamage, value);
        }

        /// <summary>
        /// Checklist of GL types for this incident, filled once from the service; each item's
        /// IsChecked is sent back through CreateGLTypeListForService.
        /// </summary>
        public ObservableCollection<CheckboxListItem> Types { get; }

        public IList<object> SelectedTypes { get; }

        /// <summary>
        /// A null dialogService is replaced by the one registered in the Splat locator; IVariables
        /// always comes from the locator, so it must be registered before this section is built.
        /// </summary>
        public ActivityEffectsSection(Incident incident, AccountSettings accountSettings, IRestService restService, IDialogService dialogService) : base(incident, accountSettings, restService)
        {
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            Statuses = new ObservableCollection<DropDownListItem>();
            Types = new ObservableCollection<CheckboxListItem>();
            SelectedTypes = new List<object>();
            _Variables = Locator.Current.GetService<IVariables>();
            _resourceManager = new ResourceManager();
        }

        /// <summary>
        /// Passes null so the dialog service also comes from the locator.
        /// </summary>
        public ActivityEffectsSection(Incident incident, AccountSettings accountSettings, IRestService restService) : this(incident, accountSettings, restService, null)
        {
        }

        /// <summary>
        /// The activity section is shown for every incident type.
        /// </summary>
        public override bool AppliesTo(IncidentType type)
        {
            return true;
        }

        /// <summary>
        /// Order matters: SetShowFlags must run before LoadGLTypes reads AreGLFieldsShown, and
        /// LoadStatuses must fill Statuses before LoadValuesFromIncident looks up SelectedStatus in
        /// it.
        /// </summary>
        public override async Task Load()
        {
            SetShowFlags();
            LoadStatuses();
            LoadValuesFromIncident();

            // The label and GL type fetches are independent and run concurrently; each catches its
            // own service errors, so a network error does not make Load throw.
            await Task.WhenAll(LoadUDFLabels(), LoadGLTypes());
        }

        /// <summary>
        /// Values are pushed onto Incident first because the messages sent by SaveToService are
        /// converted from Incident, not from this view model.
        /// </summary>
        public override async Task Unload()
        {
            SetValuesOnIncident();
            await SaveToService();
        }

        private void SetShowFlags()
        {
            AreGLFieldsShown = Incident.Type == IncidentType.GeneralLiability || Incident.Type == IncidentType.PropertyDamage;
        }

        /// <summary>
        /// Skips the call when GL fields are hidden or the list is already filled, so repeated Load
        /// calls keep the user's checks; an empty or failed reply leaves the list empty and the
        /// next Load tries again.
        /// </summary>
        private async Task LoadGLTypes()
        {
            if (!AreGLFieldsShown || Types.Count > 0)
                return;

            var types = await TryToGetGLTypesFromTheService();
            if (types == null || types.Count == 0)
                return;

            types.ForEach(x =>
            {
                // Checkbox colour is yellow when the IsValvoToEHS flag is set and red otherwise;
                // the initial check state comes from the service's Selected flag.
                Types.Add(new CheckboxListItem
                {
                    Value = x.IncidentGLTypeId,
                    Label = GetIncidentGLTypeLocaleDescription(x.Name),
                    IsChecked = x.Selected,
                    Color = _Variables.IsValvoToEHS ? CheckboxColor.Yellow : CheckboxColor.Red
                });
            });
        }

        /// <summary>
        /// Looks the name up under the IncidentGLTypes key prefix only when the name is non-empty,
        /// the language is not English and the EHS app is selected; in every other case the
        /// service's name is shown as is.
        /// </summary>
        private string GetIncidentGLTypeLocaleDescription(string incidentGLType)
        {
            return !string.IsNullOrEmpty(incidentGLType) && !_Variables.IsEnglish() && _Variables.SelectedApp == ApplicationType.EHS
               ? _resourceManager.GetKeyValueFromResource(MasterTableResourceKeyPrefixEnum.IncidentGLTypes.GetDescription(), incidentGLType)
               : incidentGLType;
        }

        /// <summary>
        /// Any exception from the service becomes null, which LoadGLTypes treats the same as an
        /// empty list.
        /// </summary>
        private async Task<List<GLType>> TryToGetGLTypesFromTheService()
        {
            try { return await RestService.GetGLTypes(Incident.IncidentId); }
            catch { return null; }
        }

        /// <summary>
        /// The guard keeps the two entries from being added again on each Load.
        /// </summary>
        private void LoadStatuses()
        {
            if (Statuses.Count > 0)
                return;

            Statuses.Add(new DropDownListItem { Value = "R", Text = AppResources.TxtGLStatusNoClaim });
            Statuses.Add(new DropDownListItem { Value = "C", Text = AppResources.TxtGLStatusClaimFiled });
        }

        /// <summary>
        /// Copies stored values into the editable properties; nulls stay null here and are only
        /// turned into empty strings on the way back in SetValuesOnIncident.
        /// </summary>
        private void LoadValuesFromIncident()
        {
            WhatLedUpTo = Incident.ActivityBefore;
            Description = Incident.Description;
            UDF1Value = Incident.UDF1Value;
            UDF2Value = Incident.UDF2Value;
            UDF3Value = Incident.UDF3Value;
            UDF4Value = Incident.UDF4Value;
            UDF5Value = Incident.UDF5Value;
            UDF6Value = Incident.UDF6Value;
            UDF7Value = Incident.UDF7Value;
            UDF8Value = Incident.UDF8Value;
            UDF9Value = Incident.UDF9Value;
            UDF10Value = Incident.UDF10Value;
            UDF11Value = Incident.UDF11Value;
            UDF12Value = Incident.UDF12Value;
            UDF13Value = Incident.UDF13Value;
            UDF14Value = Incident.UDF14Value;
            UDF15Value = Incident.UDF15Value;
            UDF16Value = Incident.UDF16Value;
            UDF17Value = Incident.UDF17Value;
            UDF18Value = Incident.UDF18Value;
            UDF19Value = Incident.UDF19Value;
            UDF20Value = Incident.UDF20Value;

            // Matching is by exact code, e.g. GLStatus "C" selects the claim-filed entry, while
            // null or an unknown code leaves SelectedStatus null.
            SelectedStatus = Statuses.FirstOrDefault(x => x.Value == Incident.GLStatus);
            GLExtentOfDamage = Incident.ExtentOfDamage;
        }

        /// <summary>
        /// Fetches the twenty UDF captions for the incident's type and caches them by type.
        /// </summary>
        private async Task LoadUDFLabels()
        {
            if (_CurrentIncidentType == Incident.Type)
                return;

            // The service takes the type's numeric enum value as text, e.g. an underlying value of
            // 3 is sent as "3".
            var iTypeString = ((int)Incident.Type).ToString();
            var names = await TryToGetUserDefinedFieldNamesFromTheService(iTypeString);
            // On failure the old labels and _CurrentIncidentType are left unchanged, so the next
            // Load retries.
            if (names == null)
                return;

            UDF1Label = names.UDF1Name;
            UDF2Label = names.UDF2Name;
            UDF3Label = names.UDF3Name;
            UDF4Label = names.UDF4Name;
            UDF5Label = names.UDF5Name;
            UDF6Label = names.UDF6Name;
            UDF7Label = names.UDF7Name;
            UDF8Label = names.UDF8Name;
            UDF9Label = names.UDF9Name;
            UDF10Label = names.UDF10Name;
            UDF11Label = names.UDF11Name;
            UDF12Label = names.UDF12Name;
            UDF13Label = names.UDF13Name;
            UDF14Label = names.UDF14Name;
            UDF15Label = names.UDF15Name;
            UDF16Label = names.UDF16Name;
            UDF17Label = names.UDF17Name;
            UDF18Label = names.UDF18Name;
            UDF19Label = names.UDF19Name;
            UDF20Label = names.UDF20Name;

            _CurrentIncidentType = Incident.Type;
        }

        /// <summary>
        /// Any exception becomes null; the caller then keeps the previous labels.
        /// </summary>
        private async Task<UserDefinedFieldNames> TryToGetUserDefinedFieldNamesFromTheService(string typeString)
        {
            try { return await RestService.GetUserDefinedFieldNames(typeString); }
            catch { return null; }
        }

        /// <summary>
        /// Null entries are written as empty strings so the outgoing messages carry no null text.
        /// </summary>
        private void SetValuesOnIncident()
        {
            Incident.ActivityBefore = WhatLedUpTo ?? string.Empty;
            Incident.Description = Description ?? string.Empty;
            Incident.UDF1Value = UDF1Value ?? string.Empty;
            Incident.UDF2Value = UDF2Value ?? string.Empty;
            Incident.UDF3Value = UDF3Value ?? string.Empty;
            Incident.UDF4Value = UDF4Value ?? string.Empty;
            Incident.UDF5Value = UDF5Value ?? string.Empty;
            Incident.UDF6Value = UDF6Value ?? string.Empty;
            Incident.UDF7Value = UDF7Value ?? string.Empty;
            Incident.UDF8Value = UDF8Value ?? string.Empty;
            Incident.UDF9Value = UDF9Value ?? string.Empty;
            Incident.UDF10Value = UDF10Value ?? string.Empty;
            Incident.UDF11Value = UDF11Value ?? string.Empty;
            Incident.UDF12Value = UDF12Value ?? string.Empty;
            Incident.UDF13Value = UDF13Value ?? string.Empty;
            Incident.UDF14Value = UDF14Value ?? string.Empty;
            Incident.UDF15Value = UDF15Value ?? string.Empty;
            Incident.UDF16Value = UDF16Value ?? string.Empty;
            Incident.UDF17Value = UDF17Value ?? string.Empty;
            Incident.UDF18Value = UDF18Value ?? string.Empty;
            Incident.UDF19Value = UDF19Value ?? string.Empty;
            Incident.UDF20Value = UDF20Value ?? string.Empty;

            // GL status and extent of damage are overwritten only when the GL fields were shown,
            // so other incident types keep whatever the Incident already held.
            if (AreGLFieldsShown)
            {
                Incident.GLStatus = SelectedStatus?.Value ?? string.Empty;
                Incident.ExtentOfDamage = GLExtentOfDamage ?? string.Empty;
            }
        }

        /// <summary>
        /// Sends the step-two update and, only if it succeeded and GL fields are shown, the GL
        /// update; a failed first save shows an alert and skips the GL save.
        /// </summary>
        private async Task SaveToService()
        {
            var message = (UpdateIncidentStepTwoMessage)Incident;
            var be = await TryToUpdateIncidentInTheService(message);
            // The step-two reply counts as success only when it parses as an integer; null from a
            // service error, or any other text, shows the alert with that reply as its message.
            if (be == null || be != null && !int.TryParse(be, out var back))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, be, AppResources.DialogOK);
                return;
            }

            if (AreGLFieldsShown)
            {
                await SaveGLToService();
            }
        }

        /// <summary>
        /// Sends the GL status, damage text and type checklist in a separate message after the main
        /// update.
        /// </summary>
        private async Task SaveGLToService()
        {
            var message = (UpdateIncidentGLMessage)Incident;
            message.GLTypesList = CreateGLTypeListForService();

            var be = await TryToUpdateIncidentInTheService(message);
            // Unlike the step-two save, this reply counts as success only when it is empty or
            // whitespace; null or any text is shown as the error.
            if (be == null || !string.IsNullOrWhiteSpace(be))
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, be, AppResources.DialogOK);
            }
        }

        /// <summary>
        /// Both overloads turn any exception into null so the callers show a save error instead of
        /// letting Unload throw.
        /// </summary>
        private async Task<string> TryToUpdateIncidentInTheService(UpdateIncidentGLMessage message)
        {
            try { return await RestService.UpdateIncident(message); }
            catch { return null; }
        }

        private async Task<string> TryToUpdateIncidentInTheService(UpdateIncidentStepTwoMessage message)
        {
            try { return await RestService.UpdateIncident(message); }
            catch { return null; }
        }

        /// <summary>
        /// Encodes every GL type, checked or not, as "id~flag" joined by commas; e.g. type 4
        /// checked and type 9 unchecked give "4~1,9~0", and an empty list gives an empty string.
        /// </summary>
        private string CreateGLTypeListForService()
        {
            var items = Types.Select(x => $"{x.Value}~{(x.IsChecked ? 1 : 0)}").ToArray();
            return string.Join(",", items);
        }
    }
}
