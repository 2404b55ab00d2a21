/*
 * Reads the access_token, refresh_token and id_token fields of a token response into these
 * properties.
 */
using Newtonsoft.Json;
namespace SafetyJSA.Models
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
