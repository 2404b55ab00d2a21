namespace SafetyInspection.Models
{
    /// <summary>
    /// Local subcategory per job; the pending counts are ints and read zero when not set.
    /// </summary>
    public class jobsubcat
    {
        public int mj { get; set; }
        public int s { get; set; }
        public int c { get; set; }
        public string n { get; set; }
        public string i { get; set; }
        /// <summary>
        /// pi marks a parent subcategory and sits beside i, the flag of the subcategory itself.
        /// </summary>
        public string pi { get; set; } //parent subcat flag
        public int j { get; set; }
        public int jc { get; set; }
        public string yb { get; set; } //yesButton
        public string nb { get; set; }
        public int p { get; set; } //photoCount
        public int f { get; set; } //fileCount
        public int op { get; set; } //pending pic count
        public int of { get; set; } //pending file count
        public int m { get; set; } //multiSelect
        public int t { get; set; } //specialty icon
        public string u { get; set; } //subtemplate file name
        public string hp { get; set; } //has photo
        public string ic { get; set; } //show field notes
        public string iv { get; set; } //image reqd
        public int ip { get; set; } //pending image count
        public string scl { get; set; } //severity rating required       
        public string udfOne { get; set; } //PDF user defined field
        public string udfTwo { get; set; } //PDF user defined field
        public int ii { get; set; } //pending info button count
        public int im { get; set; } //pending image markup count
    }

    /// <summary>
    /// All fields are strings, so each numeric field needs a parse that can fail when mapped into
    /// jobsubcat.
    /// </summary>
    public class wsJobsubcat
    {
        public string mj { get; set; }
        public string s { get; set; }
        public string c { get; set; }
        public string n { get; set; }
        public string i { get; set; }
        public string pi { get; set; } //parent subcat flag
        public string j { get; set; }
        public string jc { get; set; }
        public string yb { get; set; } //yesButton
        public string nb { get; set; }
        public string p { get; set; } //photoCount
        public string f { get; set; } //fileCount
        public string op { get; set; } //pending pic count
        public string of { get; set; } //pending file count
        public string m { get; set; } //multiSelect
        public string t { get; set; } //specialty icon
        public string u { get; set; } //subtemplate file name
        public string hp { get; set; } //has photo
        public string ic { get; set; } //show field notes
        public string iv { get; set; } //image reqd
        public string ip { get; set; } //pending image count
        public string scl { get; set; } //severity rating required       
        public string udfOne { get; set; } //PDF user defined field
        public string udfTwo { get; set; } //PDF user defined field
        public string ii { get; set; } //pending info button count
        public string im { get; set; } //pending image markup count
    }
}
