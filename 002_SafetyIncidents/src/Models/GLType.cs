/*
 * One selectable GL type entry: ID under "t", name under "n", and Selected under "s" through
 * OneAndZeroJsonBooleanConverter.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class GLType
    {
        [JsonProperty("t")]
        public string IncidentGLTypeId { get; set; }

        [JsonProperty("n")]
        public string Name { get; set; }

        [JsonProperty("s"), JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
