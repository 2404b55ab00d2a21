/*
 * Carries account-level settings exchanged as JSON. Each property is bound to a short key through
 * JsonProperty, so the names on the wire differ from the C# names. The class holds no logic and is
 * only a data shape.
 */
using Newtonsoft.Json;

namespace PelvoLor.Models
{
    public class AccountSettings
    {
        [JsonProperty("aer")]
        public string AccountEmailRoot { get; set; }

        [JsonProperty("aef")]
        public string AccountEmailFormat { get; set; }

        [JsonProperty("ae")]
        public string AccountEmail { get; set; }

        [JsonProperty("an")]
        public string AccountName { get; set; }

        /// <summary>
        /// Every property, including the Use and Send ones, is typed as string, so callers compare
        /// or parse text rather than read a bool.
        /// </summary>
        [JsonProperty("upn")]
        public string UsePositiveNegative { get; set; }

        [JsonProperty("uc")]
        public string UseCause { get; set; }

        [JsonProperty("usr")]
        public string UseSeverityRating { get; set; }

        [JsonProperty("uat")]
        public string UseActionTaken { get; set; }

        [JsonProperty("ujb")]
        public string UseJobBank { get; set; }

        [JsonProperty("uco")]
        public string UseCompany { get; set; }

        [JsonProperty("se")]
        public string SendObsEmail { get; set; }

        [JsonProperty("sel")]
        public string SendObsEmailLevel { get; set; }

        [JsonProperty("ugl")]
        public string UseGeoLocation { get; set; }

        [JsonProperty("uolrp")]
        public string UseObservationLocationRP { get; set; }
    }
}
