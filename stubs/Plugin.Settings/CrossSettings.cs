// Stand-in for the Plugin.Settings package (the phone's settings store, not served here): the
// shared settings instance.
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }
}
