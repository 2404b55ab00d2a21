/*
 * Newtonsoft.Json fills this type from the sign-in service's JSON token reply, matching each
 * property to the snake_case field named in its attribute.
 */
using Newtonsoft.Json;

namespace SafetyInspection.Models
{
    /// <summary>
    /// Token reply of the sign-in service.
    /// </summary>
    public class MicrosoftAuthResponse
    {
        /// <summary>
        /// A field missing from the reply leaves its property null.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("id_token")]
        public string IdToken { get; set; }
    }
}
