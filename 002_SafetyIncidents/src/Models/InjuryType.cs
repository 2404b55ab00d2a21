/*
 * Holds one injury type's id and name plus a Selected flag that the converter maps to and from the
 * strings "1" and "0".
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class InjuryType
    {
        [JsonProperty("i")]
        public string InjuryTypeId { get; set; }

        [JsonProperty("n")]
        public string Name { get; set; }

        [JsonProperty("s")]
        [JsonConverter(typeof(OneAndZeroJsonBooleanConverter))]
        public bool Selected { get; set; }
    }
}
