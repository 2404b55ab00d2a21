using Newtonsoft.Json;
using SQLite;

namespace SafetyInspection.Models
{
    /// <summary>
    /// Maps onto the cat table; the Column names must match the stored columns, and the JSON names
    /// must match the service keys.
    /// </summary>
    [Table("cat")]
    public class category //Local offline from daily activity static reference data
    {
        [Column("c")]
        [JsonProperty("c")]
        public int c { get; set; }
        [Column("n")]
        [JsonProperty("n")]
        public string n { get; set; }
    }
}
