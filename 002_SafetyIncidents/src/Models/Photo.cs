/*
 * Holds one photo's id, file, name and description for JSON, along with in-memory image bytes and
 * a delete flag.
 */
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class Photo
    {
        [JsonProperty("pictureId")]
        public string PictureId { get; set; }

        [JsonProperty("file")]
        public string File { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("desc")]
        public string Description { get; set; }

        /// <summary>
        /// PhotoBytes and ShouldDelete are JsonIgnore, so they are never written to or filled from
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public byte[] PhotoBytes { get; set; }

        [JsonIgnore]
        public bool ShouldDelete { get; set; }
    }
}
