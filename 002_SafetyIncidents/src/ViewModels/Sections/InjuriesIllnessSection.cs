/*
 * Edits an incident's injury or illness details: a checklist of types, a second checklist of
 * causes for illnesses, and two free-text fields. The constructor sets titles and labels by
 * incident type and copies the text fields from the incident. Load fetches only the lists that
 * this type uses, each one just once. Unload copies the text back onto the incident and sends an
 * injury or illness update, chosen by type. The shared Types collection holds injury types for an
 * injury and illness types for an illness.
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
    public class InjuriesIllnessSection : SectionBase
    {
        /// <summary>
        /// Set once from the incident type: the injury title for Injury, and the illness title for
        /// any other type or a null incident.
        /// </summary>
        private string _Title;
        private readonly Sri.Xamarin.Services.IDialogService _DialogService;
        private readonly IVariables _Variables;
        private string _InjuryTypeDescription;
        private string _WhatWasHarmed;
        private readonly Utilities.ResourceManager _resourceManager;

        /// <inheritdoc />
        public InjuriesIllnessSection(Incident incident, AccountSettings accountSettings, IRestService restService,
            Sri.Xamarin.Services.IDialogService dialogService) : base(incident, accountSettings, restService)
        {
            _Title = incident?.Type == IncidentType.Injury
                ? AppResources.LblTitleIncidentInjuries
                : AppResources.LblTitleIncidentIllnes;
            // Causes are shown only for illness incidents, matching when LoadIllnessCauses fills
            // them and when SaveIllness sends them.
            IsIllnessCauseShown = incident?.Type == IncidentType.Illness;
            IncidentTypeLabel = incident?.Type == IncidentType.Injury
                ? AppResources.LblIncidentInjuriesType
                : AppResources.LblIncidentIllnessType;
            Types = new ObservableCollection<CheckboxListItem>();
            Causes = new ObservableCollection<CheckboxListItem>();
            // Both text fields start from the incident, or are null when there is no incident.
            InjuryTypeDescription = incident?.InjuryTypeDescription;
            WhatWasHarmed = incident?.WhatHarmed;
            _DialogService = dialogService ?? Locator.Current.GetService<Sri.Xamarin.Services.IDialogService>();
            // Always taken from Splat's Locator; only the dialog service can be passed in.
            _Variables = Locator.Current.GetService<IVariables>();
            _resourceManager = new Utilities.ResourceManager();
        }

        /// <inheritdoc />
        public InjuriesIllnessSection(Incident incident, AccountSettings accountSettings, IRestService restService) :
            this(incident, accountSettings, restService, null)
        {
        }

        /// <inheritdoc />
        public override int SortOrder => 10;

        /// <inheritdoc />
        public override string Title => _Title;

        /// <summary>
        ///     Whether the causes of illness are shown
        /// </summary>
        public bool IsIllnessCauseShown { get; private set; }

        /// <summary>
        /// Caption above the type checklist: injury wording for Injury, illness wording otherwise.
        /// </summary>
        public string IncidentTypeLabel { get; private set; }

        /// <summary>
        ///     Types of injuries
        /// </summary>
        public ObservableCollection<CheckboxListItem> Types { get; }

        /// <summary>
        ///     Causes of illness
        /// </summary>
        public ObservableCollection<CheckboxListItem> Causes { get; }

        /// <summary>
        ///     Description free-text of type of injuries
        /// </summary>
        public string InjuryTypeDescription
        {
            get => _InjuryTypeDescription;
            set => SetProperty(ref _InjuryTypeDescription, value);
        }

        /// <summary>
        ///     Description of what was harmed
        /// </summary>
        public string WhatWasHarmed
        {
            get => _WhatWasHarmed;
            set => SetProperty(ref _WhatWasHarmed, value);
        }

        #region methods

        /// <inheritdoc />
        public override bool AppliesTo(IncidentType type)
        {
            return type == IncidentType.Injury || type == IncidentType.Illness;
        }

        /// <inheritdoc />
        public override async Task Load()
        {
            // All three loaders start together, but each returns at once unless the incident type
            // matches. Injury runs only LoadInjuryTypes, Illness runs the two illness loaders, and
            // other types load nothing.
            await Task.WhenAll(
                LoadInjuryTypes(),
                LoadIllnessTypes(),
                LoadIllnessCauses());
        }

        /// <inheritdoc />
        public override async Task Unload()
        {
            // The text fields are copied onto the incident before the save methods build their
            // update message from it.
            SetValuesOnIncident();
            await SaveToService();
        }

        private Task SaveToService()
        {
            // Illness incidents send types and causes. Every other type, including Injury, sends
            // an injury message with types only.
            if (Incident.Type == IncidentType.Illness)
            {
                return SaveIllness();
            }

            return SaveInjury();
        }

        private async Task SaveIllness()
        {
            var message = (UpdateIncidentIllnessMessage) Incident;
            message.IllnessTypesList = CreateTypesListForService();
            message.IllnessCausesList = CreateCausesListForService();
            var methodResult = await TryToUpdateIncidentInTheService(message);
            // Only an empty or whitespace reply counts as success. Other text, or null after a
            // thrown call, becomes the alert message.
            if (methodResult == null || !string.IsNullOrWhiteSpace(methodResult))
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleErrorSaving,
                    methodResult,
                    AppResources.DialogOK);
            }
        }

        private async Task SaveInjury()
        {
            var message = (UpdateIncidentInjuryMessage) Incident;
            message.InjuryTypesList = CreateTypesListForService();
            var methodResult = await TryToUpdateIncidentInTheService(message);
            if (methodResult == null || !string.IsNullOrWhiteSpace(methodResult))
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleErrorSaving,
                    methodResult,
                    "OK");
            }
        }

        private void SetValuesOnIncident()
        {
            Incident.InjuryTypeDescription = InjuryTypeDescription;
            Incident.WhatHarmed = WhatWasHarmed;
        }

        #endregion

        #region data methods

        private async Task LoadInjuryTypes()
        {
            // Because Types is shared with LoadIllnessTypes, the count check stops either loader
            // once the list is filled, so ticks from an earlier visit are not reset.
            if (Incident?.Type != IncidentType.Injury || Types.Count > 0)
            {
                return;
            }

            var methodResult = await TryToGetInjuryTypesFromTheService();
            if (methodResult == null || methodResult.Count == 0)
            {
                return;
            }

            // Each type keeps its ID as the value and its selected state as the tick, with a
            // possibly translated label. The box is green when the IsValvoToEHS flag is set,
            // otherwise red.
            methodResult.ForEach(x => Types.Add(new CheckboxListItem
            {
                Value = x.InjuryTypeId,
                Label = GetIncidentInjuryTypeDescription(x.Name),
                IsChecked = x.Selected,
                Color = _Variables.IsValvoToEHS
                    ? Sri.Xamarin.Models.Enums.CheckboxColor.Green
                    : Sri.Xamarin.Models.Enums.CheckboxColor.Red,
            }));
        }

        private string GetIncidentInjuryTypeDescription(string incidentInjuryType)
        {
            // Translated only for a non-empty name, a non-English language and SelectedApp 2,
            // using the injury-type key prefix. Otherwise the name is returned as given.
            if (string.IsNullOrEmpty(incidentInjuryType) == false && _Variables.IsEnglish() == false && _Variables.SelectedApp == 2)
            {
                return _resourceManager.GetKeyValueFromResource(
                    GetEnumDescription.GetDescription(MasterTableResourceKeyPrefixEnum.IncidentInjuryType),
                    incidentInjuryType);
            }

            return incidentInjuryType;
        }

        private async Task LoadIllnessTypes()
        {
            if (Incident?.Type != IncidentType.Illness || Types.Count > 0)
            {
                return;
            }

            var methodResult = await TryToGetIllnessTypesFromTheService();
            if (methodResult == null || methodResult.Count == 0)
            {
                return;
            }

            methodResult.ForEach(x => Types.Add(new CheckboxListItem
            {
                Value = x.IllnessTypeId,
                Label = GetIllnessTypeDescription(x.Name),
                IsChecked = x.Selected,
                Color = _Variables.IsValvoToEHS
                    ? Sri.Xamarin.Models.Enums.CheckboxColor.Green
                    : Sri.Xamarin.Models.Enums.CheckboxColor.Red,
            }));
        }

        /// <summary>
        /// Follows the same rule as the injury-type lookup, but with the illness-type key prefix.
        /// </summary>
        private string GetIllnessTypeDescription(string illName)
        {
            if (string.IsNullOrEmpty(illName) == false && _Variables.IsEnglish() == false && _Variables.SelectedApp == 2)
            {
                return _resourceManager.GetKeyValueFromResource(
                    GetEnumDescription.GetDescription(MasterTableResourceKeyPrefixEnum.IncidentIllnessType), illName);
            }

            return illName;
        }

        /// <summary>
        /// Follows the same rule again, with the illness-cause key prefix.
        /// </summary>
        private string GetIllnessCauseDescription(string illCause)
        {
            if (string.IsNullOrEmpty(illCause) == false && _Variables.IsEnglish() == false && _Variables.SelectedApp == 2)
            {
                return _resourceManager.GetKeyValueFromResource(
                    GetEnumDescription.GetDescription(MasterTableResourceKeyPrefixEnum.IncidentIllnessCause), illCause);
            }

            return illCause;
        }

        private async Task LoadIllnessCauses()
        {
            // Fills Causes only for illness incidents, and only while the list is still empty.
            if (Incident?.Type != IncidentType.Illness || Causes.Count > 0)
            {
                return;
            }

            var methodResult = await TryToGetIllnessCausesFromTheService();
            if (methodResult == null || methodResult.Count == 0)
            {
                return;
            }

            methodResult.ForEach(x => Causes.Add(new CheckboxListItem
            {
                Value = x.IllnessCauseId,
                Label = GetIllnessCauseDescription(x.Name),
                IsChecked = x.Selected,
                Color = _Variables.IsValvoToEHS
                    ? Sri.Xamarin.Models.Enums.CheckboxColor.Green
                    : Sri.Xamarin.Models.Enums.CheckboxColor.Red,
            }));
        }

        /// <summary>
        /// Any exception from the fetch becomes null, which the calling loader treats as no data.
        /// </summary>
        private async Task<System.Collections.Generic.List<IllnessCause>> TryToGetIllnessCausesFromTheService()
        {
            try
            {
                return await RestService.GetIllnessCauses(Incident?.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<System.Collections.Generic.List<IllnessType>> TryToGetIllnessTypesFromTheService()
        {
            try
            {
                return await RestService.GetIllnessTypes(Incident?.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<System.Collections.Generic.List<InjuryType>> TryToGetInjuryTypesFromTheService()
        {
            try
            {
                return await RestService.GetInjuryTypes(Incident?.IncidentId);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// One overload per message type, so each save calls the matching UpdateIncident. A thrown
        /// call yields null.
        /// </summary>
        private async Task<string> TryToUpdateIncidentInTheService(UpdateIncidentInjuryMessage message)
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

        private async Task<string> TryToUpdateIncidentInTheService(UpdateIncidentIllnessMessage message)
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

        /// <summary>
        /// Each type becomes value~1 when ticked or value~0 otherwise, joined by commas, for
        /// example "4~1,9~0". An empty list gives an empty string.
        /// </summary>
        private string CreateTypesListForService()
        {
            var result = Types.Select(x => x.Value + "~" + (x.IsChecked ? "1" : "0")).ToArray();
            return string.Join(",", result);
        }

        private string CreateCausesListForService()
        {
            // Causes use the same format. For an injury incident this list is never filled or
            // sent.
            var result = Causes.Select(x => x.Value + "~" + (x.IsChecked ? "1" : "0")).ToArray();
            return string.Join(",", result);
        }

        #endregion
    }
}
