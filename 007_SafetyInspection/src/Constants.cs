/*
 * Gathers compile-time string, integer and SQLite flag constants shared across the app: OAuth
 * endpoints and client settings, database open flags, Y/N markers and fixed labels.
 */
using System;
using SQLite;

namespace SafetyInspection
{
    public class Constants
    {
        public const String SystemKeyPassword = "YOUR_SYSTEM_KEY_PASSWORD";

        public const String OAuthTokenURL = "https://login.microsoftonline.com/common/oauth2/token";
        public const String OAuthLoginURL = "https://login.microsoftonline.com/common/oauth2/authorize";
        public const String OAuthClientId = "YOUR_OAUTH_CLIENT_ID";
        public const String SentryDsn = "YOUR_SENTRY_DSN";
        /// <summary>
        /// Being const, the three enum flags are OR-ed together at compile time, so every use gets
        /// the same combined value.
        /// </summary>
        public const SQLiteOpenFlags Flags = // open the database in read/write mode
                   SQLiteOpenFlags.ReadWrite | // create the database if it doesn't exist
                   SQLiteOpenFlags.Create | // enable multi-threaded database access
                   SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// Yes and No are single-character strings, not booleans, so comparisons against them are
        /// string comparisons.
        /// </summary>
        public const string Yes = "Y";
        public const string No = "N";
        public const int FreeAccountIdLowerLimit = 100000;

        public const string languageKeyName = "UserPreferedLanguage";
        public const string IncompleteRegistration = "Incomplete Registration";
        public const string SeverityRating = "Severity Rating";
        public const string ContributingFactor = "Contributing Factor";
        
        public const string DeviceAndroid = "android";
    }
}
