using Newtonsoft.Json;

namespace PelbeLor.Models
{
    /// <summary>
    /// The token reply of the sign-in service (snake_case fields).
    /// </summary>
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
