/*
 * Holds one user's account, identity, login and session fields for JSON exchange through
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace PelvoLor.Models
{
    public class FormsUser
    {
        /// <summary>
        /// Each property maps to the short key in its attribute, so a property can be renamed
        /// safely, but changing a key breaks reading existing payloads.
        /// </summary>
        [JsonProperty("a")]
        public string AccountId { get; set; }
        [JsonProperty("s")]
        public string FormsUserId { get; set; }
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
        /// Selected is a string, not a bool, so the payload's text is kept unchanged.
        /// </summary>
        [JsonProperty("sel")]
        public string Selected { get; set; }
        [JsonProperty("sessionToken")]
        public string SessionToken { get; set; }
    }
}
