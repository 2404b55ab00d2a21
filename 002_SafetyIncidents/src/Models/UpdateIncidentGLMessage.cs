/*
 * Carries an incident's GL description, extent, types list and status; IncidentId is JsonIgnore
 * and so is left out of the JSON.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class UpdateIncidentGLMessage
    {
        [JsonIgnore]
        public string IncidentId { get; set; }

        [JsonProperty("desc")]
        public string Description { get; set; }

        /// <summary>
        /// Extentent is written and read under the key extent.
        /// </summary>
        [JsonProperty("extent")]
        public string Extentent { get; set; }

        [JsonProperty("GLTypesList")]
        public string GLTypesList { get; set; }

        [JsonProperty("GLStatus")]
        public string GLStatus { get; set; }
    }
}
