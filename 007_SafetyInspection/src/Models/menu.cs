namespace SafetyInspection.Models
{
    /// <summary>
    /// Row for one menu entry; the counts are plain ints, so a missing value reads as zero rather
    /// than null.
    /// </summary>
    public class menu
    {
        public string t { get; set; } //title
        public string a { get; set; } //action type
        public int au { get; set; }  //assigned user
        public int o { get; set; }  //opened
        public int oo { get; set; }  //opened and overdue      

        public menu() { }
    }
}
