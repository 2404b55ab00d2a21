/*
 * Edits an incident's unsafe conditions: a checklist fetched from the service plus free-text
 * details. Load fills the checklist only the first time, then copies the details from the
 * incident. Unload writes the details back onto the incident and saves both, so these two calls
 * open and close each visit to the section. A failed save is reported through a dialog and is not
 * thrown.
 */
#region

using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;
using Sri.Xamarin.Models;

#endregion

namespace SafetyIncidents.ViewModels.Sections
{
    /// <inheritdoc />
    public class ConditionsSection : SectionBase
    {
        /// <summary>
        /// Resolved from Splat's Locator in every constructor; this service cannot be injected
        /// here.
        /// </summary>
        private readonly IVariables _Variables;
        private string _Details;
        private readonly Sri.Xamarin.Services.IDialogService _DialogService;
        private readonly Utilities.ResourceManager _resourceManager;

        /// <inheritdoc />
        public ConditionsSection(Incident incident, AccountSettings accountSettings, IRestService restService,
            Sri.Xamarin.Services.IDialogService dialogService) : base(incident, accountSettings, restService)
        {
            Conditions = new ObservableCollection<CheckboxListItem>();
            // A null dialog service, as passed by the short constructor, falls back to the
            // registered one.
            _DialogService = dialogService ?? Locator.Current.GetService<Sri.Xamarin.Services.IDialogService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _resourceManager = new Utilities.ResourceManager();
        }

        /// <inheritdoc />
        public ConditionsSection(Incident incident, AccountSettings accountSettings, IRestService restService) : this(
            incident, accountSettings, restService, null)
        {
        }

        /// <inheritdoc />
        public override int SortOrder => 40;

        /// <inheritdoc />
        public override string Title => AppResources.LblTitleIncidentConditions;

        /// <summary>
        ///     List of incident conditions
        /// </summary>
        public ObservableCollection<CheckboxListItem> Conditions { get; }

        /// <summary>
        ///     Description free-text of incident conditions
        /// </summary>
        public string Details
        {
            get => _Details;
            set => SetProperty(ref _Details, value);
        }

        #region methods

        /// <inheritdoc />
        public override bool AppliesTo(IncidentType type)
        {
            // Applies to every incident type except property damage, general liability and
            // vehicle.
            return type != IncidentType.PropertyDamage && type != IncidentType.GeneralLiability &&
                   type != IncidentType.Vehicle;
        }

        /// <inheritdoc />
        public override async Task Load()
        {
            // The details are read from the incident after the checklist loads, and both steps run
            // on every visit.
            await LoadConditions();
            LoadValuesFromIncident();
        }

        /// <inheritdoc />
        public override async Task Unload()
        {
            // Details are put on the incident before Save converts the incident into its update
            // message, so the message built from the incident carries the edited text.
            SetValuesBackOnIncident();
            await Save();
        }

        private void SetValuesBackOnIncident()
        {
            Incident.WhyUnsafeConditions = Details;
        }

        #endregion

        #region data methods

        private async Task Save()
        {
            // The message is built from the incident by explicit conversion, and the checklist is
            // then added as id~flag pairs.
            var message = (UpdateIncidentConditionsMessage) Incident;
            message.ConditionsList = CreateConditionsList();
            var methodResult = await TryToUpdateIncidentInTheService(message);
            // Only an empty or whitespace reply counts as success. Any other text, or null from a
            // thrown call, is shown as the alert message.
            if (methodResult == null || !string.IsNullOrWhiteSpace(methodResult))
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleErrorSaving,
                    methodResult,
                    AppResources.DialogOK);
            }
        }

        private string CreateConditionsList()
        {
            // Each condition becomes value~1 when checked or value~0 otherwise, joined by commas,
            // for example "3~1,7~0".
            var result = Conditions.Select(x => x.Value + "~" + (x.IsChecked ? "1" : "0")).ToArray();
            return string.Join(",", result);
        }

        private void LoadValuesFromIncident()
        {
            Details = Incident.WhyUnsafeConditions;
        }

        private async Task LoadConditions()
        {
            // A list that is already filled is kept, so ticks made on an earlier visit survive a
            // reload and are not replaced by the service's stored state.
            if (Conditions.Count > 0)
            {
                return;
            }

            var methodResult = await TryToGetConditionsFromTheService();
            if (methodResult == null || methodResult.Count == 0)
            {
                return;
            }

            // Each condition keeps its ID as the value and its selected state as the tick, with a
            // possibly translated label. The box is green when the IsValvoToEHS flag is set,
            // otherwise red.
            methodResult.ForEach(x => Conditions.Add(new CheckboxListItem
            {
                Value = x.IncidentConditionId,
                Label = GetIncidentConditionLocaleDescription(x.Name),
                IsChecked = x.Selected,
                Color = _Variables.IsValvoToEHS
                    ? Sri.Xamarin.Models.Enums.CheckboxColor.Green
                    : Sri.Xamarin.Models.Enums.CheckboxColor.Red,
            }));
        }

        private string GetIncidentConditionLocaleDescription(string condition)
        {
            // Translation happens only for a non-empty name, a non-English language and
            // SelectedApp 2. The lookup uses the incident-conditions key prefix together with the
            // raw name; otherwise the name is returned unchanged.
            if (string.IsNullOrEmpty(condition) == false && _Variables.IsEnglish() == false && _Variables.SelectedApp == 2)
            {
                return _resourceManager.GetKeyValueFromResource(
                    GetEnumDescription.GetDescription(MasterTableResourceKeyPrefixEnum.IncidentConditions), condition);
            }

            return condition;
        }

        /// <summary>
        /// Any exception becomes null, which LoadConditions treats the same as an empty result.
        /// </summary>
        private async Task<System.Collections.Generic.List<Condition>> TryToGetConditionsFromTheService()
        {
            try
            {
                return await RestService.GetConditions(Incident.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<string> TryToUpdateIncidentInTheService(UpdateIncidentConditionsMessage message)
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

        #endregion
    }
}
