using Newtonsoft.Json;
using SQLite;

namespace SafetyTraining.Models
{
    /// <summary>
    /// One flyout entry from the server, kept in the SQLite table "menu" (rowId key, as the
    /// Appcelerator migration rebuilds it). Column names equal the JSON keys.
    /// </summary>
    [Table("menu")]
    public class MenuItem
    {
        [PrimaryKey]
        [AutoIncrement]
        [Column("rowId")]
        [JsonIgnore]
        public int RowId { get; set; }

        [Column("t")]
        [JsonProperty("t")]
        public string Title { get; set; }

        [Column("a")]
        [JsonProperty("a")]
        public string Action { get; set; }

        [Column("au")]
        [JsonProperty("au")]
        public int AuthRequired { get; set; }

        [Column("o")]
        [JsonProperty("o")]
        public int Order { get; set; }

        [Column("oo")]
        [JsonProperty("oo")]
        public int OnlineOnly { get; set; }
    }
}
