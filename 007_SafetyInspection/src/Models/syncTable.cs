/*
 * Plain sync record of a table name, two int ids and a string key value.
 */
namespace SafetyInspection.Models
{
    public class syncTable
    {
        public string SyncTable { get; set; }
        public int SyncId { get; set; }
        public int AccountId { get; set; }
        public string KeyValue { get; set; }
    }
}
