/*
 * Observation record that SaveObservationAsync and SendObservationAsync send to the server. Keys
 * are the camelCase property names, except responsiblepartyid, which is all lowercase. Every date
 * and time travels as a string, so no format or time zone conversion happens during serialisation.
 */
using Newtonsoft.Json;

namespace PelvoLor.Models
{
    public class Update
    {
        [JsonProperty("facility")]
        public string Facility { get; set; }
        [JsonProperty("location")]
        public string Location { get; set; }
        [JsonProperty("customer")]
        public string Customer { get; set; }
        [JsonProperty("jobId")]
        public string JobId { get; set; }
        /// <summary>
        /// Inside this class, the name DateTime refers to this string property, so code here must
        /// write System.DateTime to reach the type.
        /// </summary>
        [JsonProperty("dateTime")]
        public string DateTime { get; set; }
        [JsonProperty("observation")]
        public string Observation { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("severityRating")]
        public string SeverityRating { get; set; }
        [JsonProperty("obsCategory")]
        public string ObsCategory { get; set; }
        [JsonProperty("obsCause")]
        public string ObsCause { get; set; }
        [JsonProperty("action")]
        public string Action { get; set; }
        [JsonProperty("who")]
        public string Who { get; set; }
        [JsonProperty("timeZone")]
        public string TimeZone { get; set; }
        [JsonProperty("obsDateTime")]
        public string ObsDateTime { get; set; }
        /// <summary>
        /// The only numeric field; if the JSON omits the key, it stays 0 after deserialisation.
        /// </summary>
        [JsonProperty("obsDateTimeOffset")]
        public int ObsDateTimeOffset { get; set; }
        [JsonProperty("createdDateTime")]
        public string CreatedDateTime { get; set; }
        [JsonProperty("responsiblepartyid")]
        public string ResponsiblePartyId { get; set; }

    }
}
