/*
 * Photo row for the photo list. It keeps raw text fields and the image bytes, and adds two
 * read-only properties computed from s.
 */
namespace SafetyInspection.Models
{
    public class Photo
    {
        /// <summary>Yes when the photo is assigned to a checklist item (s is its subcategory).</summary>
        public string Assigned => string.IsNullOrEmpty(s) || s == "0" ? SafetyReports.Resources.AppResources.LblNo : SafetyReports.Resources.AppResources.LblYes;

        /// <summary>
        /// Uses the same test as Assigned, so the colour always matches the label: s null, "" or
        /// "0" gives "Red" and No; s = "12" gives "Green" and Yes.
        /// </summary>
        public string AssignedColor => string.IsNullOrEmpty(s) || s == "0" ? "Red" : "Green";

        public byte[] PhotoBytes { get; set; }
        public bool ShouldDelete { get; set; }
        public string c { get; set; }
        public string desc { get; set; }
        public string displyName { get; set; }
        public string file { get; set; }
        public string ii { get; set; }
        public string jobRecId { get; set; }
        public string modified { get; set; }
        public string s { get; set; }
    }
}
