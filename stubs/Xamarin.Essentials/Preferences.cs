// Stand-in for Xamarin.Essentials' Preferences on the phone: values kept in a file under the app's data folder.
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly KeyValueFile _Store = new KeyValueFile("essentials.preferences.json");

        public static bool ContainsKey(string key) => _Store.ContainsKey(key);

        public static void Remove(string key) => _Store.Remove(key);

        public static string Get(string key, string defaultValue) => _Store.TryGet(key, out var value) ? value : defaultValue;

        public static int Get(string key, int defaultValue) =>
            _Store.TryGet(key, out var value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            _Store.TryGet(key, out var value) && bool.TryParse(value, out var result) ? result : defaultValue;

        public static void Set(string key, string value)
        {
            // As on the phone, a null string removes the key.
            if (value == null)
                _Store.Remove(key);
            else
                _Store.Set(key, value);
        }

        public static void Set(string key, int value) => _Store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, bool value) => _Store.Set(key, value.ToString());
    }
}
