/*
 * Shared compile-time constants for the app: server and OAuth endpoints, keys, SQLite open flags,
 * single-letter yes/no values, navigation route strings and language-preference settings. Being
 * const, each value is copied into the code that uses it when that code is compiled.
 */
using System;
using SQLite;

namespace PelbeLor
{
    public class Constants
    {
        public const string ServerDomain = "https://login.inspection-portal.example/";
        public const string SystemKeyPassword = "<SYSTEM_KEY_PASSWORD>";
        public const string SafetyDocsProductId = "9";
        public const string OAuthTokenURL = "https://login.microsoftonline.com/common/oauth2/token";
        /// <summary>
        /// The "common" path segment lets accounts from any Azure AD tenant or personal Microsoft
        /// accounts sign in.
        /// </summary>
        public const string OAuthLoginURL = "https://login.microsoftonline.com/common/oauth2/authorize";
        public const string OAuthClientId = "<OAUTH_CLIENT_ID>";
        public const string OAuthResponseUrl = "pelbelor://auth";
        public const string SentryDsn = "<SENTRY_DSN>";
        /// <summary>
        /// Opening with these flags creates the database file if it is absent and opens it for
        /// reading and writing with SQLite's shared cache.
        /// </summary>
        public const SQLiteOpenFlags Flags = SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache;
        public const string Yes = "Y";
        public const string No = "N";
        // Route constants
        public const string SummaryPageRoute = "///forms";
        public const string LoadingPageRoute = "//loading";
        public const string LoginPageRoute = "///login";
        public const string EditFormRoute = "edit";
        public const string CreateFormRoute = "create";
        public const string EditQuestionRoute = "question";
        public const string CompleteFormRoute = "complete";
        public const string EditFollowupRoute = "followup";
        public const string languageKeyName = "UserPreferedLanguage";
        /// <summary>
        /// Two-letter ISO 639-1 code for Spanish.
        /// </summary>
        public const string languageSpanish = "es";
        public const string All = "All";
        public const string LoginAssistance = "loginassistance";
    }
}
