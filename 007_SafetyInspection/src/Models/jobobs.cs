/*
 * Flat record of twelve settable string properties with no logic or defaults, so each starts null
 * until assigned.
 */
namespace SafetyInspection.Models
{
    public class jobobs
    {
        public string cf { get; set; }
        public string cid { get; set; }
        public string ic { get; set; }
        public string ii { get; set; }
        public string jcid { get; set; }
        public string obs { get; set; }
        public string obsd { get; set; }
        public string pf { get; set; }
        public string rec { get; set; }
        public string scid { get; set; }
        public string scl { get; set; }
        public string sr { get; set; }
    }
}
