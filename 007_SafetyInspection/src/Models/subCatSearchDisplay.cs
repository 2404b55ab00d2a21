/*
 * Search-result row of seven string fields. Each name matches a subCatDisplay field except cn.
 */
namespace SafetyInspection.Models
{
    public class subCatSearchDisplay
    {
        public string c { get; set; }
        public string cc { get; set; }
        public string cn { get; set; }
        public string jc { get; set; }
        public string jcid { get; set; }
        public string m { get; set; }
        public string n { get; set; }
    }
}
