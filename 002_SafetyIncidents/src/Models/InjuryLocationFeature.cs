/*
 * Holds one selectable feature of an injury location, with its id, name and body part as strings.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class InjuryLocationFeature
    {
        [JsonProperty("ilf")]
        public string InjuryLocationFeatureId { get; set; }

        [JsonProperty("ilfn")]
        public string Name { get; set; }

        [JsonProperty("bp")]
        public string BodyPart { get; set; }

        /// <summary>
        /// Selected travels through the converter as the string "1" or "0", not as a JSON boolean.
        /// </summary>
        [JsonProperty("s")]
        [JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
