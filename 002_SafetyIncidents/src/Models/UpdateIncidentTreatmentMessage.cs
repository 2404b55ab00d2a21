/*
 * Holds one incident's treatment details. Every field is a plain string under a camel-case key,
 * including the treatment types list.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
	public class UpdateIncidentTreatmentMessage
	{
		/// <summary>
		/// Kept out of the JSON, so set it in code.
		/// </summary>
		[JsonIgnore]
		public string IncidentId { get; set; }

		[JsonProperty("treatmentTypesList")]
		public string TreatmentTypesList { get; set; }

		[JsonProperty("detail")]
		public string Detail { get; set; }

		[JsonProperty("facility")]
		public string Facility { get; set; }

		[JsonProperty("address")]
		public string Address { get; set; }

		[JsonProperty("city")]
		public string City { get; set; }

		[JsonProperty("state")]
		public string State { get; set; }

		[JsonProperty("zip")]
		public string Zip { get; set; }

		[JsonProperty("doctor")]
		public string Doctor { get; set; }
	}
}
