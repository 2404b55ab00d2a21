namespace SafetyInspection.Models
{
    /// <summary>
    /// Local job bank job; the company name is in cn and the job type in r.
    /// </summary>
    public class jobBankJobs //local offline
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
        /// <summary>
        /// The m field stays as it stands, with no meaning given to it.
        /// </summary>
        public int m { get; set; }  //xrefId?
        public string r { get; set; }  //jobType
        public int i { get; set; }  //groupId
        public string u { get; set; }  //createdBy userid
        public int o { get; set; }  //oneTimeOnly
        public string pe { get; set; }  //perpetual
        public int oj { get; set; }  //originalJobId
        public string dd { get; set; }  //dueDate
        public string scl { get; set; }  //scale       
        public string sinp { get; set; }  //sinp - subscript  in progress condition one
        public string siURL { get; set; }  //siURL - subscript in progress scheduled inspection url
        public string sid { get; set; }  //sid - subscript in progress scheduled inspection id
        /// <summary>
        /// includeCCs is an int flag here but goes out as the string ic in UpdateJob.
        /// </summary>
        public int includeCCs { get; set; }
        /// <summary>
        /// dueDate sits beside dd, so both fields need to stay in step when copying.
        /// </summary>
        public string dueDate { get; set; }
        public string sinpt { get; set; }  //sinpt - subscript  in progress text to display
        public string siURLt { get; set; }  //siURLt - subscript in progress scheduled inspection url
        public string sidt { get; set; }  //sidt - subscript in progress scheduled inspection id
        public string pgp { get; set; }  //planGridProject
    }

    /// <summary>
    /// Comment fields for a job, keyed by the j project id; the counts are ints.
    /// </summary>
    public class jobBankJobsComments
    {
        public int j { get; set; }  //projectId
        public string cc { get; set; }  //comment
        public string dm { get; set; }  //discipline
        public string pm { get; set; }  //priority
        public string cm { get; set; }  //category
        public int ne { get; set; }  //numEmployees
        public int nc { get; set; }  //numContractors
        public string mo { get; set; }  //meetingWithOne
        public string mt { get; set; }  //meetingWithTitle
    }

    /// <summary>
    /// Web service job; the company is in c, the site contact in cu and the job type in rt, unlike
    /// the local names.
    /// </summary>
    public class wsJobBankJobs
    {
        public int j { get; set; }  //projectId
        public string n { get; set; }  //projectName
        public string c { get; set; }  //companyName
        public int ci { get; set; }  //customerId
        public string d { get; set; }  //desc
        public string dv { get; set; }  //division
        public string l { get; set; }  //location
        public string t { get; set; }  //type
        public string cu { get; set; }  //siteContact  cu - contOne
        public string s { get; set; }  //positionTitle
        public string p { get; set; }  //phone
        public string g { get; set; }  //genContractor
        public int m { get; set; }  //xrefId?
        public string rt { get; set; }  //jobType  rt - reptType
        public int i { get; set; }  //groupId
        public string u { get; set; }  //createdBy userid
        public int o { get; set; }  //oneTimeOnly
        public string pe { get; set; }  //perpetual
        public int oj { get; set; }  //originalJobId
        public string dd { get; set; }  //dueDate
        public string scl { get; set; }  //scale       
        public string sinp { get; set; }  //sinp - subscript in progress
        public string siURL { get; set; }  //siURL - subscript in progress scheduled inspection url
        public string sid { get; set; }  //sid - subscript in progress scheduled inspection id
        public int includeCCs { get; set; }
        public string dueDate { get; set; }
        public string sinpt { get; set; }  //sinpt - subscript in progress text to display
        public string siURLt { get; set; }  //siURLt - subscript in progress scheduled inspection url
        public string sidt { get; set; }  //sidt - subscript in progress scheduled inspection id
        public string pgp { get; set; }  //planGridProject
        public string cc { get; set; }  //comment
        public string dm { get; set; }  //discipline
        public string pm { get; set; }  //priority
        public string cm { get; set; }  //category
        /// <summary>
        /// The counts arrive as strings here, so turning them into the int fields of the local
        /// comments type needs a parse that can fail on bad text.
        /// </summary>
        public string ne { get; set; }  //numEmployees
        public string nc { get; set; }  //numContractors
        public string mo { get; set; }  //meetingWithOne
        public string mt { get; set; }  //meetingWithTitle
        public string m1 { get; set; }  //managerOneName  
        public string m2 { get; set; }  //managerTwoName
        public string desc { get; set; }  //assigned company table desc

        public string jc { get; set; }  //include all categories subcats mobile

        public string mj { get; set; }  //multiple job enabled
    }

    /// <summary>
    /// Join rows linking a job j to a group g; one job can show up in more than one group.
    /// </summary>
    public class jobBankJobsGroupsXref
    {
        public int j { get; set; }
        public int g { get; set; }
    }
}
