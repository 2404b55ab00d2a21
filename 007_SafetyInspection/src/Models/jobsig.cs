/*
 * Holds two text values, siURL and siURLt, with no logic.
 */
namespace SafetyInspection.Models
{
    public class jobsig
    {
        public string siURL { get; set; }
        public string siURLt { get; set; }
    }
}
