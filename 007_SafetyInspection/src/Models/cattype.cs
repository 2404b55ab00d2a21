/*
 * Two string values and no logic; both stay null until set.
 */
namespace SafetyInspection.Models
{
    public class cattype
    {
        public string n { get; set; }
        public string r { get; set; }
    }
}
