/*
 * Subcategory shapes with no logic: subcat is the fuller record with int counts and flags,
 * wsSubCat holds a smaller set that catDownload nests, and SubCategoryArchive keeps only an id.
 */
namespace SafetyInspection.Models
{
    public class subcat
    {
        public int s { get; set; }
        public int c { get; set; }
        public string n { get; set; }
        public string i { get; set; }
        public int j { get; set; }
        public int jc { get; set; }
        public string yb { get; set; } //yesButton
        public string nb { get; set; }
        public int p { get; set; } //photoCount
        public int f { get; set; } //fileCount
        public int m { get; set; } //multiSelect
        public int st { get; set; } //specialty
        public string nr { get; set; } //PDFnoReport
    }

    /// <summary>
    /// The title is held in sn, not in n as in subcat, so any copy between the two must map the
    /// names.
    /// </summary>
    public class wsSubCat
    {
        public int s { get; set; }
        public int c { get; set; }
        public string r { get; set; }
        public string sn { get; set; } //title
        public string ss { get; set; } //print color
        public string nr { get; set; } //PDFnoReport
    }

    public class SubCategoryArchive
    {
        public int SubCatId { get; set; }
    }
}
