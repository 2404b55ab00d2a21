namespace SafetyTraining.Models
{
    /// <summary>
    /// A generic wrapper for server replies; ResponseData is null when the server returns no
    /// payload.
    /// </summary>
    public class HttpResponse<T> where T : class
    {
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
        public string MessageHeader { get; set; }
        public T ResponseData { get; set; }
    }
}
