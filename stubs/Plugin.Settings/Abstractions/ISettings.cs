// Stand-in for the Plugin.Settings package (the phone's settings store, not served here): the
// members 003's Helpers/Settings.cs calls.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
    }
}
