/*
 * Sign-up details serialised to JSON under short keys. IRestService.RegisterAsync takes one
 * Registration and returns it wrapped in its HttpResponse type, so renaming a key here changes
 * both the request and the parsed reply.
 */
using Newtonsoft.Json;

namespace PelvoLor.Models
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
