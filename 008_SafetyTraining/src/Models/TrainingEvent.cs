using Newtonsoft.Json;
using SQLite;

namespace SafetyTraining.Models
{
    /// <summary>
    /// A training meeting, as the server sends it and as it is kept offline in the table
    /// "trainingEvents". MeetingDate is text in MM-dd-yyyy form; Status is one letter (O, S, C).
    /// </summary>
    [Table("trainingEvents")]
    public class TrainingEvent
    {
        [PrimaryKey]
        [Column("te")]
        [JsonProperty("te")]
        public int TrainingEventId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string MeetingDate { get; set; }

        public string Location { get; set; }

        public string Project { get; set; }

        public string Division { get; set; }

        public string Community { get; set; }

        public string Notes { get; set; }

        public string Status { get; set; }

        public string FileName { get; set; }

        public string SpanishFileName { get; set; }

        public string SecondLanguage { get; set; }

        [Column("pf")]
        [JsonProperty("pf")]
        public string PictureFile { get; set; }

        /// <summary>
        /// 1 while changes made on the device wait to be uploaded.
        /// </summary>
        public int Modified { get; set; }

        public string SSPlanName { get; set; }

        public bool IsSafetyPlan { get; set; }

        [Ignore]
        [JsonIgnore]
        public string PlanNameValMsg { get; set; }

        public string Employees { get; set; }

        public string ReportFileOrAttachment { get; set; }

        public string TrainingCourseType { get; set; }

        public string TrainerName { get; set; }

        public string DayOfWeekName { get; set; }
    }
}
