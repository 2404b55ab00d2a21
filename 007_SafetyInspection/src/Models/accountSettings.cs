/*
 * Holds account and report configuration as plain property bags with no logic, validation or
 * defaults, so every property stays null until a deserializer or caller sets it. Every property is
 * a string, including ones whose names suggest on/off values, such as usePlanGrid or the Require*
 * set, so the caller must compare their meaning as text. accountSettings and wsAccountSettings are
 * separate shapes with different property names, and nothing here converts between them.
 */
namespace SafetyInspection.Models
{
    public class userSettings
    {
        public string dm { get; set; }
        public string dr { get; set; }
    }

    /// <summary>
    /// Only custom is marked required, and only by the comment; the class itself lets it stay null,
    /// so whoever fills or reads it must check it.
    /// </summary>
    public class reportDefaultSettings
    {
        //required fields
        public string custom { get; set; }

        //everthing else
        public string tId { get; set; }
        public string dt { get; set; }
        public string cl { get; set; }
        public string p { get; set; }
        public string r { get; set; }
        public string s { get; set; }
    }

    public class reportTypeSettings
    {
        public string i { get; set; }
        public string n { get; set; }
        public string t { get; set; }
        public string d { get; set; }
        public string o { get; set; }
        public string a { get; set; }
    }

    public class reportEmails
    {
        public string c { get; set; }
        public string e { get; set; }
        public string f { get; set; }
        public string cc { get; set; }
        public string ccn { get; set; }
        public string id { get; set; }
        public string j { get; set; }
    }

    /// <summary>
    /// usePlanGrid and useProcore are strings, so their on/off state depends on the exact text that
    /// the caller writes and checks.
    /// </summary>
    public class admin
    {
        public string usePlanGrid { get; set; }
        public string useProcore { get; set; }
        public string n { get; set; } //name PROCORE
        public string i { get; set; } //id PROCORE
    }

    public class planGridProject
    {
        public string n { get; set; } //name
        public string i { get; set; } //id
    }

    public class accountSettings
    {
        public string fOne { get; set; }
        public string fTwo { get; set; }
        public string fThree { get; set; }
        public string mon { get; set; }
        public string mov { get; set; }
        public string mtn { get; set; }
        public string mtv { get; set; }
        public string ujb { get; set; }
        public string cgf { get; set; }
        public string rdiv { get; set; }
        public string rl { get; set; }
        public string rsc { get; set; }
        public string rpt { get; set; }
        public string rgc { get; set; }
        public string rdesc { get; set; }
        public string re { get; set; }
        public string rc { get; set; }
        public string rcc { get; set; }
        public string sci { get; set; }
        public string dtsip { get; set; }
    }

    /// <summary>
    /// Holds 20 strings under spelled-out names, as accountSettings holds 20 under short ones; no
    /// pairing between the two classes is expressed here.
    /// </summary>
    public class wsAccountSettings
    {
        public string f1 { get; set; }
        public string f2 { get; set; }
        public string f3 { get; set; }
        public string miscOneName { get; set; }
        public string miscOneValue { get; set; }
        public string miscTwoName { get; set; }
        public string miscTwoValue { get; set; }
        public string useJobBank { get; set; }
        public string cgf { get; set; }
        public string RequireDivision { get; set; }
        public string RequireLocation { get; set; }
        public string RequireSiteContact { get; set; }
        public string RequirePositionTitle { get; set; }
        public string RequireGenContractor { get; set; }
        public string RequireDescription { get; set; }
        public string RequireEmployees { get; set; }
        public string RequireContractors { get; set; }
        public string RequireClosingComments { get; set; }
        public string SubContractorInclude { get; set; }
        public string DefaultToScheduledInProgress { get; set; }

    }
}
