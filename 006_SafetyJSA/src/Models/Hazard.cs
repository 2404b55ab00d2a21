using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A hazard from the hazard list.
    /// </summary>
    public class Hazard
    {
        [PrimaryKey]
        public int HazardId { get; set; }

        public string Name { get; set; }
    }
}
