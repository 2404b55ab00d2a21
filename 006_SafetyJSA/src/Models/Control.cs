using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A control from the control list.
    /// </summary>
    public class Control
    {
        [PrimaryKey]
        public int ControlId { get; set; }

        public string Name { get; set; }
    }
}
