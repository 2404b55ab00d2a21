/*
 * User record exchanged as JSON, with short keys mapped to readable property names. Changing a
 * JsonProperty key changes the wire format, while renaming a property does not. All IDs are
 * strings here, whereas IVariables declares AccountID and Userid as int, so moving values between
 * them needs parsing.
 */
using Newtonsoft.Json;

namespace PelvoLor.Models
{
    public class ObsUser
    {
        [JsonProperty("a")]
        public string AccountId { get; set; }
        [JsonProperty("o")]
        public string OUserId  { get; set; }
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
        [JsonProperty("s")]
        public string SignatureFile { get; set; }
        [JsonProperty("sel")]
        public string Selected { get; set; }
        [JsonProperty("sessionToken")]
        public string SessionToken { get; set; }
    }
}
