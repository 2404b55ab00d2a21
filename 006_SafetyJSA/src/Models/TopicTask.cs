using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// One row of a JSA's task list: a task with one of its hazards and one of that hazard's controls.
    /// </summary>
    public class TopicTask
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int TopicId { get; set; }

        public int TaskId { get; set; }

        public int Number { get; set; }

        public string Name { get; set; }

        public int HazardId { get; set; }

        public string TaskHazardId { get; set; }

        public string Hazards { get; set; }

        public int HazardRiskLevel { get; set; }

        public string HazardNotes { get; set; }

        public int ControlId { get; set; }

        public string Controls { get; set; }

        public string ControlNotes { get; set; }
    }
}
