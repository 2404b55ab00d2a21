/*
 * Converts app and language enums to their integer values and supplies the language menu, mapping
 * each resource key to a culture name.
 */
using System;
using System.Collections.Generic;

namespace SafetyInspection.Models
{
    public static class EnumExtensions
    {
        public static int GetInt(this Apps app)
        {
            return (int)app;
        }

        public static int GetLangInt(this string lang)
        {
            // Enum.Parse is case-sensitive here: "en" gives (int)AppsLanguages.en, while "EN",
            // unknown names or null throw.
            return (int)(AppsLanguages)Enum.Parse(typeof(AppsLanguages), lang);
        }

        /// <summary>
        /// Language name (a resource key) to culture name.
        /// </summary>
        public static Dictionary<string, string> GetLanguageList()
        {
            // Values come from enum member names, so "Spanish" maps to "es".
            return new Dictionary<string, string>
            {
                ["English"] = AppsLanguages.en.ToString(),
                ["Spanish"] = AppsLanguages.es.ToString()
            };
        }
    }
}
