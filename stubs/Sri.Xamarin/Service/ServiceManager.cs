// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): JSON calls to an app's web API.
// Endpoints are relative to BaseUrl; replies are read as JSON into ResultStatus<T>.Data.
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Sri.Xamarin.Service
{
    public static class ServiceManager
    {
        /// <summary>The API's base address, with its trailing slash.</summary>
        public static string BaseUrl { get; set; }

        private static readonly JsonSerializerOptions _JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public static Task<ResultStatus<T>> GetAsyncResultStatus<T>(string endpoint)
        {
            return SendAsync<T>(http => http.GetAsync(BaseUrl + endpoint));
        }

        public static Task<ResultStatus<T>> PostAsyncResultStatus<T>(string endpoint, object parameters)
        {
            return SendAsync<T>(http => http.PostAsync(BaseUrl + endpoint, JsonContent.Create(parameters, parameters?.GetType() ?? typeof(object))));
        }

        private static async Task<ResultStatus<T>> SendAsync<T>(Func<HttpClient, Task<HttpResponseMessage>> send)
        {
            var result = new ResultStatus<T>();
            try
            {
                using (var http = new HttpClient())
                using (var response = await send(http))
                {
                    result.StatusCode = response.StatusCode;
                    var body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        result.Message = string.IsNullOrEmpty(body) ? response.ReasonPhrase : body;
                        return result;
                    }
                    result.Data = string.IsNullOrWhiteSpace(body) ? default : JsonSerializer.Deserialize<T>(body, _JsonOptions);
                    result.IsSuccess = true;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException || ex is InvalidOperationException || ex is UriFormatException)
            {
                result.Message = ex.Message;
            }
            return result;
        }
    }
}
