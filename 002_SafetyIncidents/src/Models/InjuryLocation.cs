/*
 * Describes one injury location entry with its identifiers, name, view, grid position, image
 * reference, size and title, mapped to the short JSON keys in each attribute.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class InjuryLocation
    {
        [JsonProperty("ilid")]
        public string InjuryLocationId { get; set; }

        [JsonProperty("iln")]
        public string Name { get; set; }

        [JsonProperty("lv")]
        public string View { get; set; }

        /// <summary>
        /// Row and Column are integers and Height and Width are doubles; every other property is a
        /// string.
        /// </summary>
        [JsonProperty("r")]
        public int Row { get; set; }

        [JsonProperty("c")]
        public int Column { get; set; }

        [JsonProperty("img")]
        public string ImageUrl { get; set; }

        [JsonProperty("h")]
        public double Height { get; set; }

        [JsonProperty("w")]
        public double Width { get; set; }

        [JsonProperty("t")]
        public string Title { get; set; }

        [JsonProperty("id")]
        public string ImageId { get; set; }

        [JsonProperty("ii")]
        public string IncidentsInjuriesId { get; set; }
    }
}
