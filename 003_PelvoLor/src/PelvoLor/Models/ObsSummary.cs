/*
 * Observation counts for today, week and month, read from the matching JSON keys.
 */
using Newtonsoft.Json;

namespace PelvoLor.Models
{
    public class ObsSummary
    {
        [JsonProperty("today")]
        public int Today { get; set; }
        [JsonProperty("week")]
        public int Week { get; set; }
        [JsonProperty("month")]
        public int Month { get; set; }
    }
}
