using System.Net;

namespace SafetyReports.Models
{
    /// <summary>
    /// Status reply of the account calls: a status code, a header and message to show, and the
    /// data (such as the new user id).
    /// </summary>
    public class WebServiceResponse
    {
        public HttpStatusCode ResponseCode { get; set; }
        public string MessageHeader { get; set; }
        public string ResponseMessage { get; set; }
        public string ResponseData { get; set; }
    }
}
