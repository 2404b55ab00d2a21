/*
 * Carries an incident's behaviors list and detail text; IncidentId is JsonIgnore, so it stays on
 * the object but is left out of the JSON body.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class UpdateIncidentBehaviorsMessage
    {
        [JsonIgnore]
        public string IncidentId { get; set; }

        [JsonProperty("behaviorsList")]
        public string BehaviorsList { get; set; }

        [JsonProperty("detail")]
        public string Details { get; set; }
    }
}
