/*
 * Stores a few user and device values in the platform's persistent key-value settings, fetched
 * through CrossSettings.Current on every access. Each property maps to one key. Reads return a
 * default when the key is absent, and writes use add-or-update, so values survive app restarts.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace PelvoLor.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// These strings are the identifiers saved on the device, so renaming one leaves values
        /// stored under the old name unread.
        /// </summary>
        private const string utcDateTimeKey = "utcDateTime";
        private const string FirstNameKey = "FirstName";
        private const string LastNameKey = "LastName";
        private const string FirstTimeUserKey = "FirstTimeUser";
        private const string DeviceIdKey = "DeviceId";

        /// <summary>
        /// Unset string keys read back as this value, so callers get an empty string rather than
        /// null.
        /// </summary>
        private static readonly string SettingsDefault = string.Empty;

        #endregion


        public static string utcDateTime
        {
            get => AppSettings.GetValueOrDefault(utcDateTimeKey, SettingsDefault); 
            set => AppSettings.AddOrUpdateValue(utcDateTimeKey, value);
        }

        public static string FirstName
        {
            get => AppSettings.GetValueOrDefault(FirstNameKey, SettingsDefault); 
            set => AppSettings.AddOrUpdateValue(FirstNameKey, value);
        }

        public static string LastName
        {
            get => AppSettings.GetValueOrDefault(LastNameKey, SettingsDefault); 
            set => AppSettings.AddOrUpdateValue(LastNameKey, value);
        }

        public static string DeviceId
        {
            get => AppSettings.GetValueOrDefault(DeviceIdKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(DeviceIdKey, value);
        }

        /// <summary>
        /// Unlike the string settings, an unset key here reads back as false.
        /// </summary>
        public static bool FirstTimeUser
        {
            get => AppSettings.GetValueOrDefault(FirstTimeUserKey, false);
            set => AppSettings.AddOrUpdateValue(FirstTimeUserKey, value);
        }

    }
}
