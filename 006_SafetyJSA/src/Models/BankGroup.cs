using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A group of the JSA Bank.
    /// </summary>
    public class BankGroup
    {
        public string GroupId { get; set; }

        public string Name { get; set; }
    }
}
