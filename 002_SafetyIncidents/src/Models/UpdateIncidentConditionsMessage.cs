/*
 * Carries an incident's conditions list and detail text; IncidentId is JsonIgnore and stays out of
 * the serialized JSON.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class UpdateIncidentConditionsMessage
    {
        [JsonIgnore]
        public string IncidentId { get; set; }

        [JsonProperty("conditionsList")]
        public string ConditionsList { get; set; }

        [JsonProperty("detail")]
        public string Detail { get; set; }
    }
}
