/*
 * One vehicle damage option keyed vdid, vd and s. Selected goes through
 * OneAndZeroJsonBooleanConverter rather than default bool handling.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
	public class VehicleDamage
	{
		[JsonProperty("vdid")]
		public string VehicleDamageId { get; set; }

		[JsonProperty("vd")]
		public string Name { get; set; }

		[JsonProperty("s")]
		[JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
		public bool Selected { get; set; }
	}
}
