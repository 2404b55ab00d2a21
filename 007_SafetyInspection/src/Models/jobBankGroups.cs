/*
 * Two group shapes, each an int plus a string, under different property names.
 */
namespace SafetyInspection.Models
{
    public class jobBankGroups //local offline
    {
        public int g { get; set; }
        public string n { get; set; }
    }

    public class wsJobBankGroups
    {
        public int jbg { get; set; }
        public string gn { get; set; }
    }
}
