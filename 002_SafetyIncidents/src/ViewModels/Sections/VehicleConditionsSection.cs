/*
 * Builds the vehicle-accident conditions section of an incident form, which has eight drop-down
 * lists (place, weather, roadway, surface, road condition, road character, light, traffic control)
 * plus a free-text field. Load fetches all eight lists from the REST service at once, marks the
 * item the service flags as selected, and then copies the description text from the incident.
 * Unload works in the other order: it writes the text back to the incident, then puts the chosen
 * item values on the update message and sends it, showing an alert if the save fails. The lists
 * are filled only once, so later calls to Load keep the items and selections already in place.
 */
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SafetyIncidents.Utilities;
using Splat;

namespace SafetyIncidents.ViewModels.Sections
{

	public class VehicleConditionsSection : SectionBase
	{

		DropDownListItem _SelectedOccurredInPlace;

		DropDownListItem _SelectedWeatherCondition;

		DropDownListItem _SelectedRoadwayType;

		DropDownListItem _SelectedRoadSurface;

		DropDownListItem _SelectedRoadCondition;

		DropDownListItem _SelectedRoadCharacter;

		DropDownListItem _SelectedLightCondition;

		DropDownListItem _SelectedTrafficControl;

		string _OtherConditions;
		/// <summary>
		/// Consulted for each fetched item to decide whether its name must be swapped for a
		/// localized resource value.
		/// </summary>
		private readonly IVariables _Variables;
		private readonly ResourceManager _resourceManager;
		/// <summary>
		/// Used only to report a failed save.
		/// </summary>
		private readonly IDialogService _DialogService;

		public override int SortOrder
		{

			get
			{

				return 40;
			}
		}

		public override string Title
		{

			get
			{

				return LocalizationResources.AppResources.LblTitleAccidentConditions;
			}
		}

		public ObservableCollection<DropDownListItem> OccurredInPlaces
		{

			get;
		}

		public DropDownListItem SelectedOccurredInPlace
		{

			get => _SelectedOccurredInPlace;
			set => SetProperty(ref _SelectedOccurredInPlace, value);
		}

		public ObservableCollection<DropDownListItem> WeatherConditions
		{

			get;
		}

		public DropDownListItem SelectedWeatherCondition
		{

			get => _SelectedWeatherCondition;
			set => SetProperty(ref _SelectedWeatherCondition, value);
		}

		public ObservableCollection<DropDownListItem> RoadwayTypes
		{

			get;
		}

		public DropDownListItem SelectedRoadwayType
		{

			get => _SelectedRoadwayType;
			set => SetProperty(ref _SelectedRoadwayType, value);
		}

		public ObservableCollection<DropDownListItem> RoadSurfaces
		{

			get;
		}

		public DropDownListItem SelectedRoadSurface
		{

			get => _SelectedRoadSurface;
			set => SetProperty(ref _SelectedRoadSurface, value);
		}

		public ObservableCollection<DropDownListItem> RoadConditions
		{

			get;
		}

		public DropDownListItem SelectedRoadCondition
		{

			get => _SelectedRoadCondition;
			set => SetProperty(ref _SelectedRoadCondition, value);
		}

		public ObservableCollection<DropDownListItem> RoadCharacters
		{

			get;
		}

		public DropDownListItem SelectedRoadCharacter
		{

			get => _SelectedRoadCharacter;
			set => SetProperty(ref _SelectedRoadCharacter, value);
		}

		public ObservableCollection<DropDownListItem> LightConditions
		{

			get;
		}

		public DropDownListItem SelectedLightCondition
		{

			get => _SelectedLightCondition;
			set => SetProperty(ref _SelectedLightCondition, value);
		}

		public ObservableCollection<DropDownListItem> TrafficControls
		{

			get;
		}

		public DropDownListItem SelectedTrafficControl
		{

			get => _SelectedTrafficControl;
			set => SetProperty(ref _SelectedTrafficControl, value);
		}

		public string OtherConditions
		{

			get => _OtherConditions;
			set => SetProperty(ref _OtherConditions, value);
		}

		/// <summary>
		/// Passes null for both services so that the main constructor resolves them from the Splat
		/// locator.
		/// </summary>
		public VehicleConditionsSection(Incident incident, AccountSettings accountSettings, IRestService restService) :
			this(incident, accountSettings, restService, null, null)
		{ }


		public VehicleConditionsSection(Incident incident, AccountSettings accountSettings, IRestService restService, IVariables variables, IDialogService dialogService) : base(incident, accountSettings, restService)
		{

			OccurredInPlaces = new ObservableCollection<DropDownListItem>();

			WeatherConditions = new ObservableCollection<DropDownListItem>();

			RoadwayTypes = new ObservableCollection<DropDownListItem>();

			RoadSurfaces = new ObservableCollection<DropDownListItem>();

			RoadConditions = new ObservableCollection<DropDownListItem>();

			RoadCharacters = new ObservableCollection<DropDownListItem>();

			LightConditions = new ObservableCollection<DropDownListItem>();

			TrafficControls = new ObservableCollection<DropDownListItem>();
			// An injected instance wins, and the locator is the fallback, so tests can supply
			// their own services.
			_Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();
			_resourceManager = new ResourceManager();
			_DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
		}

		/// <summary>
		/// The section appears only on vehicle incidents.
		/// </summary>
		public override bool AppliesTo(IncidentType type)
		{

			return type == IncidentType.Vehicle;
		}

		public override async Task Load()
		{

			// The eight requests run at the same time, and the text field is copied only after all
			// of them finish. If one request fails, its list stays empty and its selection becomes
			// null, while the other lists still load.
			await Task.WhenAll(LoadOccurredInPlaces(),
				LoadWeatherConditions(),

				LoadRoadwayTypes(),

				LoadRoadSurfaces(),

				LoadRoadConditions(),

				LoadRoadCharacters(),

				LoadLightConditions(),

				LoadTrafficControls());

			LoadValuesFromIncident();
		}

		public override async Task Unload()
		{

			// This must run before Save, because the message is the same object as Incident, so
			// the description set here is sent with it.
			SetValuesBackToIncident();

			await Save();
		}

		async Task Save()
		{

			// A reference cast, not a copy: the incident must actually be an
			// UpdateIncidentVehicleThreeMessage or this line throws InvalidCastException.
			var message = (UpdateIncidentVehicleThreeMessage) Incident;

			// An empty selection is sent as an empty string rather than null, and the same holds
			// for each id below.
			message.AccidentOccuredId = SelectedOccurredInPlace?.Value ?? string.Empty;

			message.WeatherConditionId = SelectedWeatherCondition?.Value ?? string.Empty;

			message.RoadTypeId = SelectedRoadwayType?.Value ?? string.Empty;

			message.RoadSurfaceId = SelectedRoadSurface?.Value ?? string.Empty;

			message.RoadConditionId = SelectedRoadCondition?.Value ?? string.Empty;

			message.RoadCharacterId = SelectedRoadCharacter?.Value ?? string.Empty;

			message.LightConditionId = SelectedLightCondition?.Value ?? string.Empty;

			message.TrafficControlId = SelectedTrafficControl?.Value ?? string.Empty;

			// A call that threw (null) or a non-blank reply is shown in an alert, as in the other
			// sections.
			var error = await TryToUpdateIncidentInTheService(message);
			if (error == null || !string.IsNullOrWhiteSpace(error))
				await _DialogService.DisplayAlert(LocalizationResources.AppResources.AlertTitleErrorSaving, error, LocalizationResources.AppResources.DialogOK);
		}

		/// <summary>
		/// Turns any exception from the service into null, so that Save can tell a failed call
		/// apart from a reply.
		/// </summary>
		async Task<string> TryToUpdateIncidentInTheService(UpdateIncidentVehicleThreeMessage message)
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

		void SetValuesBackToIncident()
		{

			Incident.AccidentDescription = OtherConditions;
		}

		void LoadValuesFromIncident()
		{

			OtherConditions = Incident.AccidentDescription;
		}

		/// <summary>
		/// Each loader skips the request when its list already has items, so calling Load again
		/// neither adds duplicates nor resets what the user picked. An empty list, for example
		/// after a failed request, is fetched again on the next Load.
		/// </summary>
		async Task LoadOccurredInPlaces()
		{

			if (OccurredInPlaces.Count > 0)
			{

				return;
			}

			SelectedOccurredInPlace = await LoadConditionType(AccidentConditionType.OccurredIn, OccurredInPlaces);
		}

		async Task LoadWeatherConditions()
		{

			if (WeatherConditions.Count > 0)
			{

				return;
			}

			SelectedWeatherCondition = await LoadConditionType(AccidentConditionType.Weather, WeatherConditions);
		}

		async Task LoadRoadwayTypes()
		{

			if (RoadwayTypes.Count > 0)
			{

				return;
			}

			SelectedRoadwayType = await LoadConditionType(AccidentConditionType.Roadway, RoadwayTypes);
		}

		async Task LoadRoadSurfaces()
		{

			if (RoadSurfaces.Count > 0)
			{

				return;
			}

			SelectedRoadSurface = await LoadConditionType(AccidentConditionType.RoadSurface, RoadSurfaces);
		}

		async Task LoadRoadConditions()
		{

			if (RoadConditions.Count > 0)
			{

				return;
			}

			SelectedRoadCondition = await LoadConditionType(AccidentConditionType.RoadCondition, RoadConditions);
		}

		async Task LoadRoadCharacters()
		{

			if (RoadCharacters.Count > 0)
			{

				return;
			}

			SelectedRoadCharacter = await LoadConditionType(AccidentConditionType.RoadCharacter, RoadCharacters);
		}

		async Task LoadLightConditions()
		{

			if (LightConditions.Count > 0)
			{

				return;
			}

			SelectedLightCondition = await LoadConditionType(AccidentConditionType.LightCondition, LightConditions);
		}

		async Task LoadTrafficControls()
		{

			if (TrafficControls.Count > 0)
			{

				return;
			}

			SelectedTrafficControl = await LoadConditionType(AccidentConditionType.TrafficControl, TrafficControls);
		}


		/// <summary>
		/// Adds one drop-down item per returned condition to the given collection and returns the
		/// item the service marked as selected. For example, with conditions A (not selected) and B
		/// (selected), both are added and B's item is returned. If several are marked, the last one
		/// wins. A null or empty reply adds nothing and returns null, which clears the caller's
		/// selection.
		/// </summary>
		async Task<DropDownListItem> LoadConditionType(AccidentConditionType type,
			ObservableCollection<DropDownListItem> collection)
		{

			var accidentConditions = await TryToGetAccidentConditionsFromService(type);

			if (accidentConditions == null || accidentConditions.Count == 0)
			{

				return null;
			}

			DropDownListItem selected = null;

			foreach (var item in accidentConditions)
			{
				// The name is replaced with a resource lookup only when it is non-empty, the
				// language is not English, and the selected app is PELNODEXMobileApp. The
				// service's item is changed in place before it is copied into the drop-down item.
				if (!string.IsNullOrEmpty(item.Name) && !_Variables.IsEnglish() && _Variables.SelectedApp == SelectedMobileApp.PELNODEXMobileApp)
					item.Name = _resourceManager.GetKeyValueFromResource(GetKeyByAccidentConditionType(type), item.Name);
				var conditionType = new DropDownListItem
				{
					Value = item.IncidentAccidentConditionId,
					Text = item.Name
				};

				if (item.Selected)
				{

					selected = conditionType;
				}

				collection.Add(conditionType);
			}

			return selected;
		}

		/// <summary>
		/// Returns null on any exception, which LoadConditionType handles the same way as an empty
		/// reply.
		/// </summary>
		async Task<List<AccidentCondition>> TryToGetAccidentConditionsFromService(AccidentConditionType type)
		{

			try
			{
				return await RestService.GetAccidentConditions(Incident.IncidentId, type);
			}

			catch
			{

				return null;
			}
		}

		/// <summary>
		/// Maps each condition type to the resource-key prefix stored as its enum description, so
		/// that translated names are looked up per category. Any type not listed here yields an
		/// empty string.
		/// </summary>
		private string GetKeyByAccidentConditionType(AccidentConditionType type)
		{
			switch (type)
			{
				case AccidentConditionType.LightCondition:
					return MasterTableResourceKeyPrefixEnum.AccidentConditionTypeLightCondition.GetDescription();
				case AccidentConditionType.OccurredIn:
					return MasterTableResourceKeyPrefixEnum.AccidentConditionTypeOccurredIn.GetDescription();
				case AccidentConditionType.RoadCharacter:
					return MasterTableResourceKeyPrefixEnum.AccidentConditionTypeRoadCharacter.GetDescription();
				case AccidentConditionType.RoadCondition:
					return MasterTableResourceKeyPrefixEnum.AccidentConditionTypeRoadCondition.GetDescription();
				case AccidentConditionType.RoadSurface:
					return MasterTableResourceKeyPrefixEnum.AccidentConditionTypeRoadSurface.GetDescription();
				case AccidentConditionType.Roadway:
					return MasterTableResourceKeyPrefixEnum.AccidentConditionTypeRoadway.GetDescription();
				case AccidentConditionType.TrafficControl:
					return MasterTableResourceKeyPrefixEnum.AccidentConditionTypeTrafficControl.GetDescription();
				case AccidentConditionType.Weather:
					return MasterTableResourceKeyPrefixEnum.AccidentConditionTypeWeather.GetDescription();
				default:
					return string.Empty;
			}
		}
	}
}
