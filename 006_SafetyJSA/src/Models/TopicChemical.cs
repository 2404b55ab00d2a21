/*
 * Links one chemical to a JSA through TopicId, copying its name and hazard into the row.
 */
using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A chemical used in a JSA.
    /// </summary>
    public class TopicChemical
    {
        /// <summary>
        /// Local SQLite key, kept out of JSON.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int TopicId { get; set; }

        /// <summary>
        /// Kept apart from RowId, which is the table's key.
        /// </summary>
        public int TopicChemicalId { get; set; }

        public string ChemicalId { get; set; }

        public string Name { get; set; }

        public string Hazard { get; set; }
    }
}
