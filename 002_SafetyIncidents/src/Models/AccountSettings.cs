/*
 * Account-level settings read from JSON. All keys are short codes except "forceLogout". Every
 * flag, such as UseGeoLocation or DisableVoiceRecording, is kept as a raw string, so any check
 * must interpret the text itself.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class AccountSettings
    {
        [JsonProperty("aer")]
        public string AccountEmailRoot { get; set; }

        [JsonProperty("aef")]
        public string AccountEmailFormat { get; set; }

        [JsonProperty("an")]
        public string AccountName { get; set; }

        [JsonProperty("uco")]
        public string UseCompany { get; set; }

        [JsonProperty("ugl")]
        public string UseGeoLocation { get; set; }

        [JsonProperty("forceLogout")]
        public string ForceLogout { get; set; }

        [JsonProperty("dvr")]
        public string DisableVoiceRecording { get; set; }
    }
}
