namespace SafetyInspection.Models
{
    /// <summary>
    /// One checklist answer as the sync sends it (updatesubcatsJobType jsonObj); every value is text.
    /// </summary>
    public class subCatSync
    {
        /// <summary>
        /// Property names must stay as they are, because Json.NET uses them as the serialized keys
        /// the service reads. Counts and flags are strings as well, not numbers.
        /// </summary>
        public string pi { get; set; }  //parent subcat flag
        public string yb { get; set; }  //yesButton
        public string nb { get; set; }
        public string s { get; set; }  //subCategoryId
        public string pc { get; set; }  //photoCount
        public string fc { get; set; }  //fileCount
        public string opc { get; set; }  //pending pic count
        public string ofc { get; set; }  //pending file count
        public string c { get; set; }  //categoryId
        public string jc { get; set; }
        public string cm { get; set; }  //comments
        public string ic { get; set; }  //show field notes
        public string iv { get; set; }  //image reqd
        public string ip { get; set; }  //pending image count
        public string scl { get; set; }  //severity rating
        public string udfOne { get; set; }
        public string udfTwo { get; set; }
        public string ii { get; set; }  //item instance
        public string pf { get; set; }  //platform*appVersion
        public string im { get; set; }  //pending image markup count
        public string j { get; set; }  //jobId
    }
}
