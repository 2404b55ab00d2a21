/*
 * Maps the access, refresh and ID token fields of a JSON token response onto properties.
 */
using Newtonsoft.Json;

namespace PelvoLor.Models
{
    public class MicrosoftAuthResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("id_token")]
        public string IdToken { get; set; }
    }
}
