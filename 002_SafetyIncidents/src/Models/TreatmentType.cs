/*
 * Holds one treatment type's id and name with a Selected flag written as "1" or "0" through the
 * converter.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class TreatmentType
    {
        [JsonProperty("t")]
        public string IncidentTreatmentId { get; set; }

        [JsonProperty("n")]
        public string Name { get; set; }

        [JsonProperty("s")]
        [JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
