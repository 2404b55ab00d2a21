/*
 * Data shapes for JSON and local rows. Most classes bind short JSON keys to properties through
 * JsonProperty, and every property is a string except obsMenu's integers. The customer, customer
 * group, facility group and cause classes all expose their two values under the same property
 * names, c and cn.
 */
using Newtonsoft.Json;

namespace PelvoLor.Models
{
    /// <summary>
    /// Has the same members and types as Database's menu class. It has no JsonProperty attributes,
    /// so JSON keys bind by the property names t, a, au, o and oo.
    /// </summary>
    public class obsMenu
    {
        public string t { get; set; }
        public string a { get; set; }
        public int au { get; set; }
        public int o { get; set; }
        public int oo { get; set; }
    }

    /// <summary>
    /// Database.ExecuteDDLItemListQuery maps result columns onto these properties by name, so a
    /// query must return columns named val, txt and col to fill them. The JSON keys use the same
    /// names.
    /// </summary>
    public class ddlItem
    {
        [JsonProperty("val")]
        public string val { get; set; }

        [JsonProperty("txt")]
        public string txt { get; set; }

        [JsonProperty("col")]
        public string col { get; set; }
    }

    //NEW MODEL FOR OBSERVATIONS CUSTOMERS
    public class obsCustomer
    {
        [JsonProperty("c")]
        public string c { get; set; }

        [JsonProperty("cn")]
        public string cn { get; set; }
    }

    //NEW MODEL FOR OBSERVATIONS CUSTOMER GROUPS
    public class obsCustomerGroup
    {
        [JsonProperty("c")]
        public string c { get; set; }

        [JsonProperty("cn")]
        public string cn { get; set; }
    }

    //NEW MODEL FOR OBSERVATIONS FACILITY GROUPS
    public class obsFacilityGroup
    {
        /// <summary>
        /// The JSON keys g and gn land in properties named c and cn, unlike the customer and cause
        /// classes, whose keys match their property names.
        /// </summary>
        [JsonProperty("g")]
        public string c { get; set; }

        [JsonProperty("gn")]
        public string cn { get; set; }
    }

    //NEW MODEL FOR OBSERVATIONS CAUSES
    public class obsCauses
    {
        [JsonProperty("c")]
        public string c { get; set; }

        [JsonProperty("cn")]
        public string cn { get; set; }
    }

    //NEW MODEL FOR OBSERVATIONS JOBS
    public class JobList
    {
        /// <summary>
        /// Every member is a string bound to a JSON key of the same name. Values such as lat and
        /// lon are held as text, and callers parse them themselves.
        /// </summary>
        [JsonProperty("j")]
        public string j { get; set; }

        [JsonProperty("n")]
        public string n { get; set; }

        [JsonProperty("c")]
        public string c { get; set; }

        [JsonProperty("d")]
        public string d { get; set; }

        [JsonProperty("desc")]
        public string desc { get; set; }

        [JsonProperty("l")]
        public string l { get; set; }

        [JsonProperty("t")]
        public string t { get; set; }

        [JsonProperty("jc")]
        public string jc { get; set; }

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

        [JsonProperty("e")]
        public string e { get; set; }

        [JsonProperty("f")]
        public string f { get; set; }

        [JsonProperty("rt")]
        public string rt { get; set; }

        [JsonProperty("m")]
        public string m { get; set; }

        [JsonProperty("cc")]
        public string cc { get; set; }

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

        [JsonProperty("m1")]
        public string m1 { get; set; }

        [JsonProperty("m2")]
        public string m2 { get; set; }

        [JsonProperty("pe")]
        public string pe { get; set; }

        [JsonProperty("mj")]
        public string mj { get; set; }

        [JsonProperty("ss")]
        public string ss { get; set; }

        [JsonProperty("lat")]
        public string lat { get; set; }

        [JsonProperty("lon")]
        public string lon { get; set; }

        [JsonProperty("sa")]
        public string sa { get; set; }

        [JsonProperty("scl")]
        public string scl { get; set; }

        [JsonProperty("sinp")]
        public string sinp { get; set; }

        [JsonProperty("siURL")]
        public string siURL { get; set; }

        [JsonProperty("sid")]
        public string sid { get; set; }

        [JsonProperty("pgp")]
        public string pgp { get; set; }

        [JsonProperty("wx")]
        public string wx { get; set; }

        [JsonProperty("joborigid")]
        public string joborigid { get; set; }
    }
}
