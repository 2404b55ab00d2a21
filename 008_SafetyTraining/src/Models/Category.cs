/*
 * Maps a category to the SQLite table categories and to JSON, both using the short keys c and n.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace SafetyTraining.Models
{
    [Table("categories")]
    public class Category
    {
        [JsonProperty("c")]
        [PrimaryKey]
        [Column("c")]
        public int CategoryId { get; set; }

        [JsonProperty("n")]
        [Column("n")]
        public String Name { get; set; }
    }
}
