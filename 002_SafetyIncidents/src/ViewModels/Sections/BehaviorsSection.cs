/*
 * Backs the behaviors page for every incident type except property damage and general liability: a
 * checklist of behaviors fetched from the service plus a free-text explanation. Load fills the
 * checklist once, then copies the explanation from the shared Incident; Unload writes the
 * explanation back and sends one update carrying both. Service errors become null, leaving the
 * list empty on load or raising an error dialog on save.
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
using Xamarin.Forms.Internals;

namespace SafetyIncidents.ViewModels.Sections
{
    public class BehaviorsSection : SectionBase
    {
        private readonly IVariables _Variables;
        private string _Details;
        private readonly IDialogService _DialogService;

        private readonly ResourceManager _resourceManager;

        public override int SortOrder => 45;

        public override string Title => AppResources.LblTitleIncidentBehaviors;

        public ObservableCollection<CheckboxListItem> Behaviors { get; }

        public string Details
        {
            get => _Details;
            set => SetProperty(ref _Details, value);
        }

        /// <summary>
        /// A null dialogService is replaced by the one in the Splat locator; IVariables always
        /// comes from the locator.
        /// </summary>
        public BehaviorsSection(Incident incident, AccountSettings accountSettings, IRestService restService, IDialogService dialogService) : base(incident, accountSettings, restService)
        {
            Behaviors = new ObservableCollection<CheckboxListItem>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _resourceManager = new ResourceManager();
        }

        public BehaviorsSection(Incident incident, AccountSettings accountSettings, IRestService restService) : this(incident, accountSettings, restService, null)
        {
        }

        public override bool AppliesTo(IncidentType type)
        {
            return type != IncidentType.PropertyDamage && type != IncidentType.GeneralLiability;
        }

        public override async Task Load()
        {
            await LoadBehaviors();
            SetValuesFromIncident();
        }

        public override async Task Unload()
        {
            // The explanation is put on Incident before Save because the outgoing message is
            // converted from Incident.
            SetValuesBackOnIncident();
            await Save();
        }

        private async Task Save()
        {
            var message = (UpdateIncidentBehaviorsMessage)Incident;
            message.BehaviorsList = CreateSelectedBehaviorsList();

            var error = await TryToSaveIncidentToService(message);
            // Success only when the reply is empty or whitespace; null from a service error, or
            // any returned text, is shown as the error.
            if (error == null || !string.IsNullOrWhiteSpace(error))
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, error, AppResources.DialogOK);
        }

        /// <summary>
        /// Lists every behavior, checked or not, as "id~flag" joined by commas; e.g. behavior 2
        /// checked and 5 unchecked give "2~1,5~0".
        /// </summary>
        private string CreateSelectedBehaviorsList()
        {
            var items = Behaviors.Select(x => $"{x.Value}~{(x.IsChecked ? 1 : 0)}").ToArray();
            return string.Join(",", items);
        }

        private void SetValuesBackOnIncident()
        {
            Incident.WhyUnsafeBehaviors = Details ?? string.Empty;
        }

        private void SetValuesFromIncident()
        {
            Details = Incident.WhyUnsafeBehaviors;
        }

        private async Task LoadBehaviors()
        {
            // Loads once so repeated Load calls keep the user's checks; a failed or empty fetch
            // leaves the list empty and is retried next time.
            if (Behaviors.Count > 0)
                return;

            var items = await TryToGetBehaviorsFromTheService();
            if (items == null || items.Count == 0)
                return;

            // Colour is yellow when the IsValvoToEHS flag is set and red otherwise; initial checks
            // come from each behavior's Selected flag.
            items.Select(x => new CheckboxListItem
            {
                Value = x.IncidentBehaviorId,
                Label = GetIncidentBehaviourLocaleDescription(x.Name),
                IsChecked = x.Selected,
                Color = _Variables.IsValvoToEHS ? CheckboxColor.Yellow : CheckboxColor.Red
            }).ForEach(x => Behaviors.Add(x));
        }

        /// <summary>
        /// Translates through the resource manager only when the name is non-empty, the language is
        /// not English and the EHS app is selected; otherwise the service's text is shown.
        /// </summary>
        private string GetIncidentBehaviourLocaleDescription(string behaviour)
        {
            return !string.IsNullOrEmpty(behaviour) && !_Variables.IsEnglish() && _Variables.SelectedApp == ApplicationType.EHS
                     ? _resourceManager.GetKeyValueFromResource(behaviour)
                     : behaviour;
        }

        /// <summary>
        /// Behaviors are requested per incident and type; any exception becomes null.
        /// </summary>
        private async Task<List<Behavior>> TryToGetBehaviorsFromTheService()
        {
            try { return await RestService.GetBehaviors(Incident.IncidentId, Incident.Type); }
            catch { return null; }
        }

        private async Task<string> TryToSaveIncidentToService(UpdateIncidentBehaviorsMessage message)
        {
            try { return await RestService.UpdateIncident(message); }
            catch { return null; }
        }
    }
}
