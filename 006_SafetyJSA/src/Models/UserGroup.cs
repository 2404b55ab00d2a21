using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A group of users.
    /// </summary>
    public class UserGroup
    {
        [PrimaryKey]
        public int GroupId { get; set; }

        public string Name { get; set; }
    }
}
