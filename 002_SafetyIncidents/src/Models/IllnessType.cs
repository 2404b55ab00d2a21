/*
 * One selectable illness type entry: ID under "i", name under "n", and Selected under "s" through
 * OneAndZeroJsonBooleanConverter.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class IllnessType
    {
        [JsonProperty("i")]
        public string IllnessTypeId { get; set; }

        [JsonProperty("n")]
        public string Name { get; set; }

        [JsonProperty("s"), JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
