/*
 * Carries an incident's injury types list, the injury type description and what was harmed;
 * IncidentId is JsonIgnore and is left out of the JSON.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class UpdateIncidentInjuryMessage
    {
        [JsonIgnore]
        public string IncidentId { get; set; }

        [JsonProperty("injuryTypesList")]
        public string InjuryTypesList { get; set; }

        [JsonProperty("injuryTypeDesc")]
        public string InjuryTypeDescription { get; set; }

        [JsonProperty("whatHarmed")]
        public string WhatWasHarmed { get; set; }
    }
}
