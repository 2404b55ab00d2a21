/*
 * Holds the name, email, company, postal address and cell phone entered for a registration, all as
 * strings under short JSON keys.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class Registration
    {
        [JsonProperty("fn")]
        public string FirstName { get; set; }

        [JsonProperty("ln")]
        public string LastName { get; set; }

        [JsonProperty("e")]
        public string Email { get; set; }

        [JsonProperty("co")]
        public string Company { get; set; }

        /// <summary>
        /// Address1 and Address2 map to the keys ao and at, and these keys stay the same if the
        /// properties are renamed.
        /// </summary>
        [JsonProperty("ao")]
        public string Address1 { get; set; }

        [JsonProperty("at")]
        public string Address2 { get; set; }

        [JsonProperty("c")]
        public string City { get; set; }

        [JsonProperty("s")]
        public string State { get; set; }

        [JsonProperty("z")]
        public string Zip { get; set; }

        [JsonProperty("cp")]
        public string CellPhone { get; set; }
    }
}
