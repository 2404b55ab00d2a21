namespace SafetyInspection.Models
{
    /// <summary>
    /// Member names are the culture names stored under "UserPreferedLanguage"; English is the
    /// name compared against in IsEnglish.
    /// </summary>
    public enum AppsLanguages
    {
        en,
        es,
        English
    }
}
