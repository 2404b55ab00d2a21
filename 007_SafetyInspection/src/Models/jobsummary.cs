/*
 * Two plain shapes: jobsummary wraps one string, and jobcomments keeps ne and nc as int while its
 * other fields are strings.
 */
namespace SafetyInspection.Models
{
    public class jobsummary
    {
        public string s { get; set; }
    }

    public class jobcomments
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
}
