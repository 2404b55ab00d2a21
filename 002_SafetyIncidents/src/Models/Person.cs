/*
 * Holds one witness or other person tied to an incident: contact details, statement, audio and
 * signature file references, a WitnessType, and raw signature bytes that stay out of the JSON.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class Person
    {
        [JsonProperty("i")]
        public string IncidentId { get; set; }

        [JsonProperty("iws")]
        public string IncidentWitnessStatementId { get; set; }

        [JsonProperty("wn")]
        public string FullName { get; set; }

        [JsonProperty("p")]
        public string Phone { get; set; }

        [JsonProperty("e")]
        public string Email { get; set; }

        [JsonProperty("a")]
        public string Address { get; set; }

        [JsonProperty("c")]
        public string City { get; set; }

        [JsonProperty("s")]
        public string State { get; set; }

        [JsonProperty("z")]
        public string ZipCode { get; set; }

        [JsonProperty("waf")]
        public string AudioFile { get; set; }

        [JsonProperty("wsf")]
        public string StatementFile { get; set; }

        [JsonProperty("ws")]
        public string Statement { get; set; }

        [JsonProperty("sf")]
        public string SignatureFile { get; set; }

        /// <summary>
        /// One backing field serves both Type and WitnessType, so setting either one changes the
        /// other.
        /// </summary>
        private WitnessType _Type;

        [JsonProperty("type")]
        public WitnessType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        /// <summary>
        /// When both keys are present on input, the one read later overwrites the shared field; on
        /// output, type and wt both carry the same value.
        /// </summary>
        [JsonProperty("wt")]
        public WitnessType WitnessType
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// JsonIgnore keeps the signature bytes out of the JSON, so they exist only in memory.
        /// </summary>
        [JsonIgnore]
        public byte[] SignatureBytes { get; set; }

    }
}
