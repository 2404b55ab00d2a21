using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A PPE item from the PPE list.
    /// </summary>
    public class PPE
    {
        [PrimaryKey]
        public int PPEId { get; set; }

        public string Description { get; set; }
    }
}
