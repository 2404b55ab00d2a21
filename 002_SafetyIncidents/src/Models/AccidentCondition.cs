/*
 * One selectable accident condition entry: ID under "v", name under "t", and Selected under "s"
 * through OneAndZeroJsonBooleanConverter.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class AccidentCondition
    {
        [JsonProperty("v")]
        public string IncidentAccidentConditionId { get; set; }

        [JsonProperty("t")]
        public string Name { get; set; }

        [JsonProperty("s"), JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
