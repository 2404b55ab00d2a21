using Newtonsoft.Json;

namespace PelbeLor.Models
{
    /// <summary>
    /// A photo of a question (LoadPhotos): File is its address on the server. PhotoBytes holds a
    /// new or replaced picture and ShouldDelete marks one to delete, both until the next save.
    /// </summary>
    public class Photo
    {
        public string FormItemPictureId { get; set; }
        public string File { get; set; }

        [JsonIgnore]
        public byte[] PhotoBytes { get; set; }

        [JsonIgnore]
        public bool ShouldDelete { get; set; }
    }
}
