/*
 * Models job data in several shapes: jobs and wsJobs are plain property bags, UpdateJob and
 * UpdateJobComments fix their JSON key names, and job is both a sqlite-net row in table "jobs" and
 * a Newtonsoft JSON target. In job, the Column and JsonProperty names differ for several
 * properties, so a value is read from one key in JSON and stored under another in SQLite. Its
 * read-only display properties are recomputed on every get from jobType, the fields f and sa, and
 * the Xamarin.Essentials preferences "online" and "f", so a change to those preferences shows on
 * the next read.
 */
using Newtonsoft.Json;
using SQLite;
using Xamarin.Essentials;

namespace SafetyInspection.Models
{
    /// <summary>
    /// Keeps several values as int, while wsJobs below holds everything as string, so any copy
    /// between the two needs parsing.
    /// </summary>
    public class jobs
    {
        public int j { get; set; }  //projectId
        public string n { get; set; }  //projectName
        public string cn { get; set; } //companyName
        public int ci { get; set; }  //customerId
        public string d { get; set; }  //desc
        public string dv { get; set; }  //division
        public string l { get; set; }  //location
        public string t { get; set; }  //type
        public string c { get; set; }  //siteContact
        public string s { get; set; }  //positionTitle
        public string p { get; set; }  //phone
        public string g { get; set; }  //genContractor
        public int m { get; set; }
        public string r { get; set; }  //jobType
        public int i { get; set; }  //groupId
        public string u { get; set; }  //createdBy userid
        public int o { get; set; }  //oneTimeOnly
        public string pe { get; set; }  //perpetual
        public int oj { get; set; }  //originalJobId
        public string dd { get; set; }  //dueDate
        public string scl { get; set; }  //scale
        public string sinp { get; set; }
        public string siURL { get; set; }
        public string sid { get; set; }
        public int includeCCs { get; set; }
        public string dueDate { get; set; }
        public string sinpt { get; set; }
        public string siURLt { get; set; }
        public string sidt { get; set; }
        public string pgp { get; set; }  //planGridProject
        public int jbjid { get; set; }
    }

    public class wsJobs
    {
        public string j { get; set; }
        public string n { get; set; }
        public string c { get; set; }
        public string d { get; set; }
        public string dd { get; set; }
        public string desc { get; set; }
        public string l { get; set; }
        public string t { get; set; }
        public string jc { get; set; }
        public string cu { get; set; }
        public string s { get; set; }
        public string p { get; set; }
        public string g { get; set; }
        public string dv { get; set; }
        public string e { get; set; }
        public string f { get; set; }
        public string rt { get; set; }
        public string m { get; set; }
        public string mo { get; set; }
        public string cc { get; set; }
        public string dm { get; set; }
        public string pm { get; set; }
        public string cm { get; set; }
        public string ne { get; set; }
        public string nc { get; set; }
        public string m1 { get; set; }
        public string m2 { get; set; }
        public string pe { get; set; }
        public string mj { get; set; }
        public string ss { get; set; }
        public string lat { get; set; }
        public string lon { get; set; }
        public string sa { get; set; }
        public string scl { get; set; }
        public string sinp { get; set; }
        public string siURL { get; set; }
        public string sid { get; set; }
        public string pgp { get; set; }
        public string wx { get; set; }
        public string joborigid { get; set; }
    }

    /// <summary>
    /// Column attributes name the SQLite columns and JsonProperty attributes name the JSON keys;
    /// where they differ, renaming one side does not change the other.
    /// </summary>
    [Table("jobs")]
    public class job //Local offline from job bank
    {
        [Column("j")]
        [JsonProperty("j")]
        public string jobid { get; set; }  //jid job id - projectId
        [Column("n")]
        [JsonProperty("n")]
        public string jobname { get; set; }  //jname -  projectName
        [Column("pn")]
        [JsonProperty("pn")]
        public string planName { get; set; }  //planName
        [Column("pnvm")]
        [JsonProperty("pnvm")]
        public string planNameValMsg { get; set; }  //planNameMissingValueMessage
        /// <summary>
        /// JSON key "c" lands in column "cn", so queries on the table must use "cn".
        /// </summary>
        [Column("cn")]
        [JsonProperty("c")] // Daily Activity compamyName
        public string comp { get; set; }  //companyName
        [Column("l")]
        [JsonProperty("l")]
        public string loc { get; set; }  //locationId
        /// <summary>
        /// JSON key "m" is stored in column "i", so a stored value must be queried as "i".
        /// </summary>
        [Column("i")]
        [JsonProperty("m")] // Daily Activity mode
        public string jobMode { get; set; }  //jobMode
        [Column("t")]
        [JsonProperty("t")]  // Daily Activity jobType
        public string jobType { get; set; }  //jobType
        [Column("pe")]
        [JsonProperty("pe")]
        public string perpetual { get; set; }  //jobIsPerpetual
        /// <summary>
        /// JSON key "d" fills column "dd"; GetDueDate returns this raw text unless jobType is "5".
        /// </summary>
        [Column("dd")]
        [JsonProperty("d")] // dd is d for dueDate
        public string dueDate { get; set; }  //dueDate
        /// <summary>
        /// JSON key "cu" fills column "ci"; the value is kept as text here, although jobs.ci is an
        /// int.
        /// </summary>
        [Column("ci")]
        [JsonProperty("cu")]
        public string customerId { get; set; }  //customerId
        [Column("oj")]
        [JsonProperty("joborigid")]
        public string joborigid { get; set; }  //originalJobId
        /// <summary>
        /// With no Column attribute, sqlite-net names the column after the property, so this column
        /// is "score" while its JSON key is "ss".
        /// </summary>
        [JsonProperty("ss")] //Severity rating Summary
        public string score { get; set; }  //Severity rating Summary
        /// <summary>
        /// These carry neither attribute, so the property name, JSON key and column name are all
        /// the same; f and sa feed GetStatusImage.
        /// </summary>
        public string lat { get; set; } //daily activity
        public string lon { get; set; }  //daily activity
        public string wx { get; set; } //daily activity
        public string sid { get; set; } //daily activity
        public string scl { get; set; } //daily activity
        public string f { get; set; } //daily activity
        public string sa { get; set; } //daily activity

        /// <summary>
        /// True only when the "online" preference reads "online" and jobType is not "5"; a missing
        /// preference counts as online.
        /// </summary>
        public bool ShowKey
        { get { return GetJobStat(); } }


        public string DueDate
        { get { return GetDueDate(); } }

        /// <summary>
        /// For jobType "5" the date is replaced by the fixed text "Start New"; any other type,
        /// including null, returns dueDate unchanged, and that value may be null.
        /// </summary>
        private string GetDueDate()
        {
            if (jobType == "5")
            {
                return "Start New";
            }
            else { return dueDate; }
        }

        public string DueDateColor
        { get { return GetDueDateColor(); } }

        /// <summary>
        /// Pairs with GetDueDate: it gives "Green" exactly when the "Start New" text shows,
        /// otherwise "Black".
        /// </summary>
        private string GetDueDateColor()
        {
            if (jobType == "5")
            { return "Green"; }
            else { return "Black"; }
        }

        public string StatusImage
        { get { return GetStatusImage(); } }

        /// <summary>
        /// Checks run in order and the first match wins: offline gives "", jobType "5" gives white,
        /// a full user with f set gets yellowgreen if sa is "Y" and green otherwise, and any other
        /// job gets yellow only when sa is "Y". Example: a full user with f = "a" and sa = "N" gets
        /// green.png; with sa = "Y" the same user gets yellowgreen.png.
        /// </summary>
        private string GetStatusImage()
        {
            // Only the exact value "offline" blanks the image; a missing key reads as "online".
            if(Preferences.Get("online", "online") == "offline")
            {
                return "";
            }

            if (jobType == "5")
            { return "white.png"; }

            //fullAccess SA NOT Empty
            if(GetFullUser() && f != "" && sa == "Y") 
            { return "yellowgreen.png"; }

            //full Access not Empty
            if (GetFullUser() && f != "")             
            { return "green.png"; }

            //SA NOT Empty
            if(sa == "Y")           
            { return "yellow.png"; }

            //empty
            return "white.png";
        }

        private bool GetJobStat()
        {
            if(Preferences.Get("online", "online") == "online" && jobType != "5")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the preference afresh on each call; only the stored value "f" makes a full user,
        /// and a missing key reads "" and gives false.
        /// </summary>
        private bool GetFullUser()
        {
            if(Preferences.Get("f","") == "f")
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Every value is a string and each JsonProperty name equals its property name, so the
    /// serialized keys are the short names shown.
    /// </summary>
    public class UpdateJob
    {
        [JsonProperty("n")]
        public string n { get; set; }
        [JsonProperty("d")]
        public string d { get; set; }
        [JsonProperty("l")]
        public string l { get; set; }
        [JsonProperty("jt")]
        public string jt { get; set; }
        [JsonProperty("c")]
        public string c { get; set; }
        [JsonProperty("cu")]
        public string cu { get; set; }
        [JsonProperty("s")]
        public string s { get; set; }
        [JsonProperty("p")]
        public string p { get; set; }
        [JsonProperty("g")]
        public string g { get; set; }
        [JsonProperty("dv")]
        public string dv { get; set; }
        [JsonProperty("m")]
        public string m { get; set; }
        [JsonProperty("j")]
        public string j { get; set; }
        [JsonProperty("u")]
        public string u { get; set; }
        [JsonProperty("r")]
        public string r { get; set; }
        [JsonProperty("i")]
        public string i { get; set; }
        [JsonProperty("o")]
        public string o { get; set; }
        [JsonProperty("dd")]
        public string dd { get; set; }
        [JsonProperty("jbjid")]
        public string jbjid { get; set; }
        [JsonProperty("ic")]
        public string ic { get; set; }
        [JsonProperty("pgp")]
        public string pgp { get; set; }
    }


    /// <summary>
    /// ne and nc are strings here but int in jobcomments, so values moving between the two need
    /// conversion.
    /// </summary>
    public class UpdateJobComments
    {
        [JsonProperty("c")]
        public string c { get; set; }
        [JsonProperty("dm")]
        public string dm { get; set; }
        [JsonProperty("pm")]
        public string pm { get; set; }
        [JsonProperty("cm")]
        public string cm { get; set; }
        [JsonProperty("ne")]
        public string ne { get; set; }
        [JsonProperty("nc")]
        public string nc { get; set; }
        [JsonProperty("m")]
        public string m { get; set; }
        [JsonProperty("mm")]
        public string mm { get; set; }
    }
}
