/*
 * Supported languages, named by two-letter code, with Description display names.
 */
using System.ComponentModel;

namespace PelvoLor.Models
{
    public enum AppsLanguages
    {
        [Description("English")]
        en,
        [Description("Spanish")]
        es
    }
}
