/*
 * Carries the second step of an incident update as a JSON body: the activity before it, a
 * description, the witnesses and twenty numbered UDF slots. The incident id travels with the
 * object but stays out of the JSON.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
	public class UpdateIncidentStepTwoMessage
	{
		/// <summary>
		/// JsonIgnore makes Newtonsoft skip this property on both write and read, so a JSON body
		/// never fills it and callers must set it in code.
		/// </summary>
		[JsonIgnore]
		public string IncidentId { get; set; }

		[JsonProperty("activityBefore")]
		public string ActivityBefore { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("witnesses")]
		public string Witnesses { get; set; }

		/// <summary>
		/// UDF1 to UDF20 keep their C# names as JSON keys. Each is a string, and one left unset is
		/// written as null under Newtonsoft's default settings.
		/// </summary>
		[JsonProperty("UDF1")]
		public string UDF1 { get; set; }
		[JsonProperty("UDF2")]
		public string UDF2 { get; set; }
		[JsonProperty("UDF3")]
		public string UDF3 { get; set; }
		[JsonProperty("UDF4")]
		public string UDF4 { get; set; }
		[JsonProperty("UDF5")]
		public string UDF5 { get; set; }
		[JsonProperty("UDF6")]
		public string UDF6 { get; set; }
		[JsonProperty("UDF7")]
		public string UDF7 { get; set; }
		[JsonProperty("UDF8")]
		public string UDF8 { get; set; }
		[JsonProperty("UDF9")]
		public string UDF9 { get; set; }
		[JsonProperty("UDF10")]
		public string UDF10 { get; set; }
		[JsonProperty("UDF11")]
		public string UDF11 { get; set; }
		[JsonProperty("UDF12")]
		public string UDF12 { get; set; }
		[JsonProperty("UDF13")]
		public string UDF13 { get; set; }
		[JsonProperty("UDF14")]
		public string UDF14 { get; set; }
		[JsonProperty("UDF15")]
		public string UDF15 { get; set; }
		[JsonProperty("UDF16")]
		public string UDF16 { get; set; }
		[JsonProperty("UDF17")]
		public string UDF17 { get; set; }
		[JsonProperty("UDF18")]
		public string UDF18 { get; set; }
		[JsonProperty("UDF19")]
		public string UDF19 { get; set; }
		[JsonProperty("UDF20")]
		public string UDF20 { get; set; }
	}
}
