/*
 * Holds twenty display names, UDF1Name to UDF20Name, under JSON keys identical to the property
 * names. Unlike the update messages it has no incident id, so nothing in it ties the names to one
 * incident.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
	public class UserDefinedFieldNames
	{
		/// <summary>
		/// The numbering runs 1 to 20, like the UDF1 to UDF20 properties of
		/// UpdateIncidentStepTwoMessage. A key missing from the JSON leaves its property null.
		/// </summary>
		[JsonProperty("UDF1Name")]
		public string UDF1Name { get; set; }

		[JsonProperty("UDF2Name")]
		public string UDF2Name { get; set; }

		[JsonProperty("UDF3Name")]
		public string UDF3Name { get; set; }

		[JsonProperty("UDF4Name")]
		public string UDF4Name { get; set; }

		[JsonProperty("UDF5Name")]
		public string UDF5Name { get; set; }

		[JsonProperty("UDF6Name")]
		public string UDF6Name { get; set; }

		[JsonProperty("UDF7Name")]
		public string UDF7Name { get; set; }

		[JsonProperty("UDF8Name")]
		public string UDF8Name { get; set; }

		[JsonProperty("UDF9Name")]
		public string UDF9Name { get; set; }

		[JsonProperty("UDF10Name")]
		public string UDF10Name { get; set; }

		[JsonProperty("UDF11Name")]
		public string UDF11Name { get; set; }

		[JsonProperty("UDF12Name")]
		public string UDF12Name { get; set; }

		[JsonProperty("UDF13Name")]
		public string UDF13Name { get; set; }

		[JsonProperty("UDF14Name")]
		public string UDF14Name { get; set; }

		[JsonProperty("UDF15Name")]
		public string UDF15Name { get; set; }

		[JsonProperty("UDF16Name")]
		public string UDF16Name { get; set; }

		[JsonProperty("UDF17Name")]
		public string UDF17Name { get; set; }

		[JsonProperty("UDF18Name")]
		public string UDF18Name { get; set; }

		[JsonProperty("UDF19Name")]
		public string UDF19Name { get; set; }

		[JsonProperty("UDF20Name")]
		public string UDF20Name { get; set; }
	}
}
