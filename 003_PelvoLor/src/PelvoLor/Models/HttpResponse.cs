/*
 * Generic envelope that pairs a text response code and its messages with a typed reference-type
 * payload.
 */
namespace PelvoLor.Models
{
    public class HttpResponse<T> where T : class
    {
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
        public string MessageHeader { get; set; }
        public T ResponseData { get; set; }
    }
}
