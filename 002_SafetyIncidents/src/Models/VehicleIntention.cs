/*
 * One vehicle intention option keyed viid, vi and s, with Selected passed through
 * OneAndZeroJsonBooleanConverter.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
	public class VehicleIntention
	{
		[JsonProperty("viid")]
		public string VehicleIntentionId { get; set; }

		[JsonProperty("vi")]
		public string Name { get; set; }

		[JsonProperty("s")]
		[JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
		public bool Selected { get; set; }
	}
}
