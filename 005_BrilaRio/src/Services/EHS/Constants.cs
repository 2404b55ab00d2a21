/*
 * Holds shared string constants, including the preferences key name under which the preferred
 * language is stored.
 */
namespace BrilaRio.Services.EHS
{
    public class Constants
    {
        public const string SystemKeyPassword = "YOUR_SYSTEM_KEY_PASSWORD";
        public const string SentryDsn = "YOUR_SENTRY_DSN";
        public const string languageKeyName = "UserPreferedLanguage";
    }
}
