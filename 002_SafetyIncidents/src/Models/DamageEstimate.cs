/*
 * One selectable damage estimate entry: ID under "deid", name under "de", and Selected under "s"
 * through OneAndZeroJsonBooleanConverter.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class DamageEstimate
    {
        [JsonProperty("deid")]
        public string DamageEstimateId { get; set; }

        [JsonProperty("de")]
        public string Name { get; set; }

        [JsonProperty("s"), JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
