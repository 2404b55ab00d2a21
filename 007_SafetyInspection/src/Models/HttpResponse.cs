/*
 * Generic reply envelope: a text code, header and message, plus data limited to reference types.
 */
namespace SafetyInspection.Models
{
    public class HttpResponse<T> where T : class
    {
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
        public string MessageHeader { get; set; }
        public T ResponseData { get; set; }
    }
}
