using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A photo of a JSA, optionally tied to one of its tasks.
    /// </summary>
    public class Photo
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int TopicId { get; set; }

        public int PictureId { get; set; }

        public int TaskId { get; set; }

        public string Description { get; set; }

        public string File { get; set; }

        public int Modified { get; set; }
    }
}
