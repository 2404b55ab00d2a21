// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): safety documents fetched from the
// app's server (form-encoded POST of the given parameters; JSON list in the XML envelope).
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Sri.Xamarin.Extensions;

namespace Sri.Xamarin.Models
{
    public class WebServiceSafetyDocItemProvider : ISafetyDocItemProvider
    {
        private readonly string _url;

        public WebServiceSafetyDocItemProvider(string url, Dictionary<string, string> parameters)
        {
            _url = url;
            Parameters = parameters;
        }

        public Dictionary<string, string> Parameters { get; set; }

        public async Task<List<SafetyDocItem>> GetAll()
        {
            using (var http = new HttpClient())
            {
                var response = await http.PostAsync(_url, new FormUrlEncodedContent(Parameters ?? new Dictionary<string, string>()));
                if (!response.IsSuccessStatusCode)
                {
                    return new List<SafetyDocItem>();
                }
                var json = (await response.Content.ReadAsStringAsync()).RemoveXmlElements();
                if (string.IsNullOrWhiteSpace(json))
                {
                    return new List<SafetyDocItem>();
                }
                return JsonSerializer.Deserialize<List<SafetyDocItem>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                    ?? new List<SafetyDocItem>();
            }
        }
    }
}
