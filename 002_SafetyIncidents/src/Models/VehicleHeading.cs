/*
 * One vehicle heading option keyed vhid, vh and s. Selected is converted by
 * OneAndZeroJsonBooleanConverter, not default bool handling.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
	public class VehicleHeading
	{
		[JsonProperty("vhid")]
		public string VehicleHeadingId { get; set; }

		[JsonProperty("vh")]
		public string Name { get; set; }

		[JsonProperty("s")]
		[JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
		public bool Selected { get; set; }
	}
}
