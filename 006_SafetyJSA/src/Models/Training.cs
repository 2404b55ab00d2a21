using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A training item from the training list.
    /// </summary>
    public class Training
    {
        [PrimaryKey]
        public int TrainingId { get; set; }

        public string Description { get; set; }
    }
}
