/*
 * Carries an incident's illness type and cause lists, the illness description and what was harmed;
 * IncidentId is JsonIgnore, so only the other four fields are serialized.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class UpdateIncidentIllnessMessage
    {
        [JsonIgnore]
        public string IncidentId { get; set; }

        [JsonProperty("illnessTypesList")]
        public string IllnessTypesList { get; set; }

        [JsonProperty("illnessCausesList")]
        public string IllnessCausesList { get; set; }

        [JsonProperty("illness")]
        public string IllnessDescription { get; set; }

        [JsonProperty("whatHarmed")]
        public string WhatWasHarmed { get; set; }
    }
}
