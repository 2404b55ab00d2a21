// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): drop-down entries fetched from the
// app's server (form-encoded POST of Parameters; JSON list in the XML envelope; the given keys of
// each row give an entry's Value and Text).
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Sri.Xamarin.Extensions;

namespace Sri.Xamarin.Models
{
    public class WebServiceListItemProvider : IListItemProvider
    {
        private readonly string _url;
        private readonly string _valueKey;
        private readonly string _textKey;

        public WebServiceListItemProvider(string url, Dictionary<string, string> parameters, string valueKey, string textKey)
        {
            _url = url;
            Parameters = parameters;
            _valueKey = valueKey;
            _textKey = textKey;
        }

        public Dictionary<string, string> Parameters { get; }

        public async Task<List<DropDownListItem>> GetAll()
        {
            var items = new List<DropDownListItem>();
            using (var http = new HttpClient())
            {
                var response = await http.PostAsync(_url, new FormUrlEncodedContent(Parameters ?? new Dictionary<string, string>()));
                if (!response.IsSuccessStatusCode)
                    return items;
                var json = (await response.Content.ReadAsStringAsync()).RemoveXmlElements();
                if (string.IsNullOrWhiteSpace(json))
                    return items;
                var rows = JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(json) ?? new List<Dictionary<string, JsonElement>>();
                foreach (var row in rows)
                    items.Add(new DropDownListItem { Value = Read(row, _valueKey), Text = Read(row, _textKey) });
            }
            return items;
        }

        private static string Read(Dictionary<string, JsonElement> row, string key)
        {
            if (key == null || !row.TryGetValue(key, out var value) || value.ValueKind == JsonValueKind.Null)
                return null;
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }
    }
}
