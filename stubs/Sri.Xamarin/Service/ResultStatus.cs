// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the outcome of one ServiceManager
// call; Data holds the reply when IsSuccess.
using System.Net;

namespace Sri.Xamarin.Service
{
    public class ResultStatus<T>
    {
        public bool IsSuccess { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
