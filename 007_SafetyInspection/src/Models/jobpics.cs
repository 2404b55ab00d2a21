namespace SafetyInspection.Models
{
    /// <summary>
    /// Local photo row; f = 'Y' marks a photo still to be synced, del = 1 a deleted one.
    /// </summary>
    public class jobpics
    {
        public int r { get; set; }  //picture record id (negative when made offline)
        public int j { get; set; }  //jobId
        public string u { get; set; }  //userId
        public string d { get; set; }  //description
        public string p { get; set; }
        public string n { get; set; }  //file path
        public string f { get; set; }  //unsynced flag
        public int s { get; set; }  //subCategoryId
        public int del { get; set; }
        public int ii { get; set; }  //item instance
    }
}
