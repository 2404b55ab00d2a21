/*
 * Holds one user's account and user identifiers, device identifiers, login name, password, email
 * and names as strings, which Newtonsoft.Json maps to the compact keys in each attribute.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class IncidentsUser
    {
        [JsonProperty("a")]
        public string AccountId { get; set; }

        [JsonProperty("i")]
        public string IncidentsUserId { get; set; }

        [JsonProperty("u")]
        public string UserId { get; set; }

        [JsonProperty("uuid")]
        public string UUID { get; set; }

        [JsonProperty("tuuid")]
        public string TabletUUID { get; set; }

        [JsonProperty("un")]
        public string UserName { get; set; }

        [JsonProperty("p")]
        public string Password { get; set; }

        [JsonProperty("e")]
        public string Email { get; set; }

        [JsonProperty("f")]
        public string FirstName { get; set; }

        [JsonProperty("l")]
        public string LastName { get; set; }

        /// <summary>
        /// SessionToken is the only property here with a full-word key; every other one uses a
        /// short key.
        /// </summary>
        [JsonProperty("sessionToken")]
        public string SessionToken { get; set; }
    }
}
