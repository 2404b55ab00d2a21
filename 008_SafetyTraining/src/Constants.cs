/*
 * Shared compile-time constants: login and OAuth endpoints and client settings, SQLite open flags,
 * single-letter codes written to database columns, navigation routes, dialog labels, help-section
 * contact text and a preference key name. Every member is const, so callers read the values
 * directly and there is no state or call order to keep.
 */
using System;
using SQLite;
using static SQLite.SQLiteOpenFlags;

namespace SafetyTraining
{
    public class Constants
    {
        public const string ServerDomain = "https://login.vendor.example/";
        public const string SystemKeyPassword = "SYSTEM_KEY_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Held as a string, so any comparison against it is a string comparison with "3", not a
        /// numeric one.
        /// </summary>
        public const string SafetyDocsProductId = "3";

        // Auth token refresh url
        public const string OAuthTokenURL = "https://login.microsoftonline.com/common/oauth2/token";
        //initial login url
        public const string OAuthLoginURL = "https://login.microsoftonline.com/common/oauth2/authorize";
        // Auth application credentials
        public const string OAuthClientId = "OAUTH_CLIENT_ID_PLACEHOLDER";
        public const string OAuthResponseUrl = "safetytraining://auth";
        public const string SentryDsn = "SENTRY_DSN_PLACEHOLDER";
        // sqlite database
        public const SQLiteOpenFlags Flags = ReadWrite | Create | FullMutex;  // due to threading issues, I set to FullMutex

        //database columns
        public const string Yes = "Y";
        public const string No = "N";
        public const string Online = "online";
        public const string Offline = "offline";
        public const string One = "1";
        public const string Zero = "0";
        /// <summary>
        /// Status codes are single letters matched exactly against a column value; a scheduled
        /// record stores the letter O, which is not the digit held in Zero.
        /// </summary>
        public const string StatusScheduled = "O";
        public const string StatusInProgress = "S";
        public const string StatusCompleted = "C";
        public const string StatusDeleted = "D";
        public const int FreeAccountsStartingAccountId = 100000;

        public const string DialogOK = "OK";
        public const string DialogCancel = "Cancel";

        /// <summary>
        /// Routes with leading slashes are absolute, while CreateNewRoute and EditPageRoute have
        /// none, so they are relative and resolve against the current location.
        /// </summary>
        public const string MeetingListPageRoute = "///toolboxtalks";
        public const string ManageUsersPageRoute = "///manageusers";
        public const string EmployeeTrainingPageRoute = "///employeetraining";
        public const string LoadingPageRoute = "//loading";
        public const string LoginPageRoute = "///login";
        public const string SettingsPageRoute = "///settings";
        public const string RegistrationPageRoute = "///registration";
        public const string LoginAssistance = "///loginassistance";
        public const string CreateNewRoute = "createnew";
        public const int MaximumShownUsers = 250;
        public const string EditPageRoute = "edit";

        //to help section
        public const string SubscribePhoneNumber = "(555) 010-0100 ext. 1";
        public const string SalesEmailAddress = "sales@vendor.example";
        public const string InfoEmailAddress = "info@vendor.example";
        /// <summary>
        /// Starts with two spaces and a dash so it reads as a suffix when appended to another
        /// title.
        /// </summary>
        public const string SiteSafetyPlanHeader = "  -  Site Plan Requirement";

        //these are used for the user preferences
        public const string LanguageKeyName = "UserPreferedLanguage";

        public static class VersionConstant
        {
        }
    }
}
