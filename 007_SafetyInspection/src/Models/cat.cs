/*
 * Category data shapes with no logic: cat holds ints and strings, wsCat and catDownload share the
 * same four fields, and catDownload adds subCats so that a category and its wsSubCat children can
 * arrive in one object.
 */
namespace SafetyInspection.Models
{
    public class cat //local offline
    {
        public int c { get; set; }
        public string n { get; set; }
        public string r { get; set; }
        public int j { get; set; }
        public int jc { get; set; }
        public string m { get; set; }
        public string i { get; set; }
        public int s { get; set; } //sort
    }

    public class wsCat //static reference data
    {
        public int c { get; set; }
        public string r { get; set; }
        public string cn { get; set; } //category name
        public string cs { get; set; } //print color
    }

    public class catDownload //single webser call
    {
        public int c { get; set; }
        public string r { get; set; }
        public string cn { get; set; } //category name
        public string cs { get; set; } //print color
        /// <summary>
        /// Null until set, so check it before iterating.
        /// </summary>
        public System.Collections.Generic.List<wsSubCat> subCats { get; set; }
    }

    public class CategoryArchive
    {
        public int CatId { get; set; }
    }
}
