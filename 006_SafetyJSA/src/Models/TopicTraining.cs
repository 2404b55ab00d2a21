using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A training item as offered for a JSA; TopicReqTrainingId is not 0 when the JSA requires it.
    /// </summary>
    public class TopicTraining
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int TopicId { get; set; }

        public int TrainingId { get; set; }

        public int TopicReqTrainingId { get; set; }

        public string Description { get; set; }

        public string Notes { get; set; }

        [Ignore]
        public bool IsSelected { get; set; }
    }
}
