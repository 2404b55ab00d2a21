/*
 * Extension helpers that turn an Apps value, or a language name parsed case-sensitively into
 * AppsLanguages, into its integer.
 */
using System;

namespace PelvoLor.Models
{
    public static class EnumExtensions
    {
        public static int GetInt(this Apps app)
        {
            return (int)app;
        }

        public static int GetLangInt(this string lang)
        {
            return (int)(AppsLanguages)Enum.Parse(typeof(AppsLanguages), lang);
        }
    }
}
