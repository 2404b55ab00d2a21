/*
 * Reference-list shapes with no logic, every property a string: severityRatings and
 * contributingFactors share the same three fields, responsibleParties has two, and the customer
 * include and exclude classes each pair i with c.
 */
namespace SafetyInspection.Models
{
    public class severityRatings
    {
        public string i { get; set; }
        public string dn { get; set; }
        public string n { get; set; }
    }

    public class contributingFactors
    {
        public string i { get; set; }
        public string dn { get; set; }
        public string n { get; set; }
    }

    public class responsibleParties
    {
        public string i { get; set; }
        public string n { get; set; }
    }

    public class responsiblePartiesCustomerExcludes
    {
        public string i { get; set; }
        public string c { get; set; }
    }

    public class responsiblePartiesCustomerIncludes
    {
        public string i { get; set; }
        public string c { get; set; }
    }
}
