using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A part of a JSA document that is printed, and whether it starts a new page.
    /// </summary>
    public class TopicSection
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int TopicId { get; set; }

        public int SectionId { get; set; }

        public string ForcePageBreak { get; set; }
    }
}
