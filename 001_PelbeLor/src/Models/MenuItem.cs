using Newtonsoft.Json;
using SQLite;

namespace PelbeLor.Models
{
    /// <summary>
    /// One menu entry, as GetMenu sends it and as it is kept in the SQLite table "menu"; the
    /// column names equal the JSON keys.
    /// </summary>
    [Table("menu")]
    public class MenuItem
    {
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
