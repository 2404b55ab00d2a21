/*
 * Holds the vehicle part of an incident update. Most fields are ids sent as strings, plus two
 * free-text damage descriptions.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
	public class UpdateIncidentVehicleMessage
	{
		[JsonIgnore]
		public string IncidentId { get; set; }

		[JsonProperty("vehicleTypeId")]
		public string VehicleTypeId { get; set; }

		[JsonProperty("driverHeadingId")]
		public string DriverHeadingId { get; set; }

		/// <summary>
		/// The JSON key is spelled driverIntensionId and differs from the property name. The
		/// attribute, not the property, decides what is on the wire.
		/// </summary>
		[JsonProperty("driverIntensionId")]
		public string DriverIntentionId { get; set; }

		[JsonProperty("vehicleSpeed")]
		public string VehicleSpeed { get; set; }

		[JsonProperty("vehicleDamageId")]
		public string VehicleDamageId { get; set; }

		[JsonProperty("vehicleDamageDesc")]
		public string VehicleDamageDescription { get; set; }

		[JsonProperty("vehicleDamageEstimate")]
		public string VehicleDamageEstimateId { get; set; }

		[JsonProperty("propertyDamageId")]
		public string PropertyDamageId { get; set; }

		[JsonProperty("propertyDamageDesc")]
		public string PropertyDamageDescription { get; set; }
	}
}
