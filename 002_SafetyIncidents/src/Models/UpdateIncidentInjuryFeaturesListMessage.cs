/*
 * Carries one string list of injury features; IncidentId, FrontOrBack and InjuryLocationId are all
 * JsonIgnore, so the JSON holds only incidentInjuryFeaturesList.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class UpdateIncidentInjuryFeaturesListMessage
    {
        [JsonIgnore]
        public string IncidentId { get; set; }

        [JsonIgnore]
        public string FrontOrBack { get; set; }

        [JsonIgnore]
        public string InjuryLocationId { get; set; }

        [JsonProperty("incidentInjuryFeaturesList")]
        public string IncidentInjuryFeaturesList { get; set; }
    }
}
