/*
 * Plain holder for an HTTP call's outcome: a success flag, the status code, the response body text
 * and error details.
 */
using System.Net;

namespace PelvoLor.Helpers.Connections
{
    public class HttpResult
    {
        public bool IsSuccesful { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string RequestResult { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorCode { get; set; }
    }
}
