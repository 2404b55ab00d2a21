/*
 * One selectable condition entry: ID under "c", name under "n", and Selected under "s" through
 * OneAndZeroJsonBooleanConverter.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class Condition
    {
        [JsonProperty("c")]
        public string IncidentConditionId { get; set; }

        [JsonProperty("n")]
        public string Name { get; set; }

        [JsonProperty("s"), JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
