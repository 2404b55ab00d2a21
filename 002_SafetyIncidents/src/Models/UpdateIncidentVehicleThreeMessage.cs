/*
 * Holds one incident's road, weather, light and traffic ids, plus a free-text account of the
 * accident. The incident id is kept out of the JSON.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
	public class UpdateIncidentVehicleThreeMessage
	{
		[JsonIgnore]
		public string IncidentId { get; set; }

		[JsonProperty("accidentOccuredId")]
		public string AccidentOccuredId { get; set; }

		/// <summary>
		/// Several keys differ from their property names, such as weatherCondId and
		/// lightConditionsId, so match the attribute strings exactly.
		/// </summary>
		[JsonProperty("weatherCondId")]
		public string WeatherConditionId { get; set; }

		[JsonProperty("roadTypeId")]
		public string RoadTypeId { get; set; }

		[JsonProperty("roadSurfaceId")]
		public string RoadSurfaceId { get; set; }

		[JsonProperty("roadConditionId")]
		public string RoadConditionId { get; set; }

		[JsonProperty("roadCharacterId")]
		public string RoadCharacterId { get; set; }

		[JsonProperty("lightConditionsId")]
		public string LightConditionId { get; set; }

		[JsonProperty("trafficControlId")]
		public string TrafficControlId { get; set; }

		[JsonProperty("accidentDesc")]
		public string AccidentDescription { get; set; }
	}
}
