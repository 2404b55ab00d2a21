/*
 * One selectable behavior entry: ID under "b", name under "n", and Selected under "s" through
 * OneAndZeroJsonBooleanConverter.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class Behavior
    {
        [JsonProperty("b")]
        public string IncidentBehaviorId { get; set; }

        [JsonProperty("n")]
        public string Name { get; set; }

        [JsonProperty("s"), JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
