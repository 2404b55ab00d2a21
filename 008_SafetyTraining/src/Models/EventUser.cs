using Newtonsoft.Json;
using SQLite;

namespace SafetyTraining.Models
{
    /// <summary>
    /// One employee on a meeting's attendance list, kept offline in "trainingEventUsers".
    /// Selected is 1 when the employee attended.
    /// </summary>
    [Table("trainingEventUsers")]
    public class EventUser
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Column("te")]
        [JsonProperty("te")]
        public int TrainingEventId { get; set; }

        [Column("tu")]
        [JsonProperty("tu")]
        public int TrainingUserId { get; set; }

        [Column("s")]
        [JsonProperty("s")]
        public int Selected { get; set; }

        public string SignatureFile { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
