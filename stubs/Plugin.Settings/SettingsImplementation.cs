// Stand-in for the Plugin.Settings package (the phone's settings store, not served here): values
// kept in the phone's preferences, which Xamarin.Essentials keeps in a file on this machine.
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Settings
{
    public class SettingsImplementation : ISettings
    {
        public string GetValueOrDefault(string key, string defaultValue) => Preferences.Get(key, defaultValue);

        public bool GetValueOrDefault(string key, bool defaultValue) => Preferences.Get(key, defaultValue);

        public bool AddOrUpdateValue(string key, string value)
        {
            Preferences.Set(key, value);
            return true;
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            Preferences.Set(key, value);
            return true;
        }
    }
}
