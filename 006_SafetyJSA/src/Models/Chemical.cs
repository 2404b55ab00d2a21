using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A chemical from the chemical list.
    /// </summary>
    public class Chemical
    {
        [PrimaryKey]
        public int ChemicalId { get; set; }

        public string Name { get; set; }

        public string Hazard { get; set; }
    }
}
