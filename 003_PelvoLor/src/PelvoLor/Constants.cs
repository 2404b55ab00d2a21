/*
 * Holds the app's shared compile-time constants: service and OAuth endpoints, SQLite open flags,
 * Y/N flag strings, navigation routes and a preferred-language key.
 */
namespace PelvoLor
{
    public class Constants
    {
        public const string ServerDomain = "https://auth.obsportal.example/";
        public const string SystemKeyPassword = "SYSTEM_KEY_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// The token and authorize endpoints both use the common tenant path, so they must be
        /// changed together.
        /// </summary>
        public const string OAuthTokenURL = "https://login.microsoftonline.com/common/oauth2/token";
        public const string OAuthLoginURL = "https://login.microsoftonline.com/common/oauth2/authorize";
        public const string OAuthClientId = "OAUTH_CLIENT_ID_PLACEHOLDER";
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY_PLACEHOLDER@o000000.ingest.sentry.io/0000000";
        /// <summary>
        /// Opens the database read-write and creates the file if it is absent, with SQLite's shared
        /// cache enabled across connections.
        /// </summary>
        public const SQLite.SQLiteOpenFlags Flags = SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.SharedCache;
        /// <summary>
        /// Yes and No are stored as single-character strings, not booleans.
        /// </summary>
        public const string Yes = "Y";
        public const string No = "N";
        public const int FreeAccountIdLowerLimit = 100000;
        public const string LoginPageRoute = "///login";
        public const string RegistrationPageRoute = "///registration";
        public const string LoginAssistance = "///loginassistance";
        public const string LanguageKeyName = "UserPreferedLanguage";
        public const string PreferedLanguageSpanish = "es";
        public const string All = "All";
    }
}
