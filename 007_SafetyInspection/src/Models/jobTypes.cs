/*
 * Plain record of one int id and two strings, with no logic.
 */
namespace SafetyInspection.Models
{
    public class jobTypes
    {
        public int id { get; set; }
        public string jt { get; set; }
        public string rt { get; set; }
    }
}
