/*
 * Describes one menu entry, stored in the "menu" table and read from JSON.
 */
using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    [Table("menu")]
    public class MenuItem
    {
        /// <summary>
        /// The column name and the JSON key are the same for each property.
        /// </summary>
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
