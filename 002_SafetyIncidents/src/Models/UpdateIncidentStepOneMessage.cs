/*
 * Carries the first group of incident details for an update: name, type, the person affected and
 * their affiliation, date and time with offsets and time zones, workday, location and customer,
 * accident place, division and community. Every field is a string, and IncidentId is JsonIgnore,
 * so the JSON body holds all the other properties under the keys in their attributes.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class UpdateIncidentStepOneMessage
    {
        [JsonIgnore]
        public string IncidentId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The key type holds IncidentTypeId and the key who holds PersonAffiliation, so the key
        /// and property names differ here.
        /// </summary>
        [JsonProperty("type")]
        public string IncidentTypeId { get; set; }

        [JsonProperty("who")]
        public string PersonAffiliation { get; set; }

        [JsonProperty("person")]
        public string PersonAffected { get; set; }

        /// <summary>
        /// dateTime and incidentDateTime are separate keys, and each is sent with whatever text its
        /// property holds.
        /// </summary>
        [JsonProperty("dateTime")]
        public string DateAndTime { get; set; }

        [JsonProperty("workday")]
        public string WorkDayPeriod { get; set; }

        [JsonProperty("workdaydetails")]
        public string WorkDayDetails { get; set; }

        [JsonProperty("locationId")]
        public string LocationId { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("customerId")]
        public string CustomerId { get; set; }

        [JsonProperty("accidentLocation")]
        public string AccidentLocation { get; set; }

        [JsonProperty("accidentCity")]
        public string AccidentCity { get; set; }

        [JsonProperty("accidentState")]
        public string AccidentState { get; set; }

        [JsonProperty("incidentDateTime")]
        public string IncidentDateTime { get; set; }

        /// <summary>
        /// The incident time and the created time each have their own offset and time zone strings,
        /// and no conversion between them happens here.
        /// </summary>
        [JsonProperty("incidentTimeZone")]
        public string IncidentDateTimeTimeZone { get; set; }

        [JsonProperty("incidentDateTimeOffset")]
        public string IncidentDateTimeOffset { get; set; }

        [JsonProperty("createdDateTime")]
        public string CreatedDateTime { get; set; }

        [JsonProperty("createdDateTimeOffset")]
        public string CreatedDateTimeOffset { get; set; }

        [JsonProperty("createdDateTimeTimeZone")]
        public string CreatedDateTimeTimeZone { get; set; }

        [JsonProperty("division")]
        public string Division { get; set; }

        [JsonProperty("community")]
        public string Community { get; set; }

    }
}
