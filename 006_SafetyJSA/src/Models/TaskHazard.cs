using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A hazard as offered for a task; TaskHazardId is not 0 when it is attached to the task.
    /// </summary>
    public class TaskHazard
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int TopicId { get; set; }

        public int TaskId { get; set; }

        public int HazardId { get; set; }

        public int TaskHazardId { get; set; }

        public string Name { get; set; }

        public int RiskLevel { get; set; }

        public string Notes { get; set; }

        [Ignore]
        public bool IsSelected { get; set; }
    }
}
