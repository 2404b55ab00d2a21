/*
 * Gathers compile-time values shared across the app: server and sign-in addresses, Shell
 * navigation routes, short code letters, language codes, contact text and the SQLite open flags.
 */
using System;
using SQLite;
using Xamarin.Forms;

namespace SafetyIncidents
{
    public class Constants
    {
        public const string ServerDomain = "https://login.vendorhost.example/";
        public const string SystemKeyPassword = "<SYSTEM_KEY_PASSWORD>";
        public const string SafetyDocsProductId = "6";
        public const string OAuthTokenURL = "https://login.microsoftonline.com/common/oauth2/token";
        public const string OAuthLoginURL = "https://login.microsoftonline.com/common/oauth2/authorize";
        public const string OAuthClientId = "<OAUTH_CLIENT_ID>";
        public const string OAuthResponseUrl = "safetyinc://auth";
        public const string SentryDsn = "<SENTRY_DSN>";
        /// <summary>
        /// Routes with leading slashes are absolute in Shell navigation and replace the page stack,
        /// while the bare names from IncidentSummaryRoute onward are relative and push a page onto
        /// the current stack.
        /// </summary>
        public const string MainPageRoute = "///main";
        public const string LoadingPageRoute = "//loading";
        public const string LoginPageRoute = "///login";
        public const string RegistrationPageRoute = "///registration";
        public const string LoginAssistance = "///loginassistance";
        public const string IncidentSummaryRoute = "incidentsummary";
        public const string EditIncidentRoute = "editincident";
        public const string BodyFeaturesRoute = "bodyfeatures";
        public const string EditPersonRoute = "editperson";
        public const int FreeAccountsStartingAccountId = 100000;
        /// <summary>
        /// Front shares the letter F with Fail, so a code can only be read correctly when the field
        /// it came from is known.
        /// </summary>
        public const string InjuryLocationFront = "F";
        public const string InjuryLocationBack = "B";
        public const double AccidentDiagramLargeWidth = 751;
        public const string SubscribePhoneNumber = "(555) 010-0000 ext. 1";
        public const string SalesEmailAddress = "sales@vendorhost.example";
        public const SQLiteOpenFlags Flags =
        // open the database in read/write mode
        SQLiteOpenFlags.ReadWrite |
        // create the database if it doesn't exist
        SQLiteOpenFlags.Create |
        // enable shared cache mode
        SQLiteOpenFlags.SharedCache;
        /// <summary>
        /// Single-letter codes sit beside spelled-out words, so comparisons must use the form the
        /// data actually holds.
        /// </summary>
        public const string Yes = "Y";
        public const string No = "N";
        public const string YesFullWord = "Yes";
        public const string NoFullWord = "No";
        public const string Pass = "P";
        public const string Fail = "F";
        public const string DialogOK = "OK";
        public const string languageKeyName = "UserPreferedLanguage";
        /// <summary>
        /// Both values are two-letter ISO 639-1 codes, which .NET accepts as neutral culture names.
        /// </summary>
        public const string languageSpanish = "es";
        public const string languageEnglish = "en";
        public const string All = "All";
        /// <summary>
        /// The negated class matches each run of characters outside 1-9 and ASCII letters, and zero
        /// is excluded too, so in "ab-0 9" the single match is "-0 ".
        /// </summary>
        public const string RegularExpression = @"[^1-9a-zA-Z]+";
        public const string None = "None";
    }
}
