/*
 * Plain record of two ints and one string, with no logic.
 */
namespace SafetyInspection.Models
{
    public class company
    {
        public int i { get; set; }
        public string n { get; set; }
        public int u { get; set; }
    }
}
