using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A PPE item as offered for a JSA; TopicReqPPEId is not 0 when the JSA requires it.
    /// </summary>
    public class TopicPPE
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int TopicId { get; set; }

        public int PPEId { get; set; }

        public int TopicReqPPEId { get; set; }

        public string Description { get; set; }

        public string Notes { get; set; }

        [Ignore]
        public bool IsSelected { get; set; }
    }
}
