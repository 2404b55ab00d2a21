using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// Which group a user belongs to.
    /// </summary>
    public class UserGroupCrossReference
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int UserId { get; set; }

        public int GroupId { get; set; }
    }
}
