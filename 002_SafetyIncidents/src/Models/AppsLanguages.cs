/*
 * Languages named en and es, each with a Description display name.
 */
using System.ComponentModel;

namespace SafetyIncidents.Models
{
    public enum AppsLanguages
    {
        [Description("English")]
        en, [Description("Spanish")]
        es
    }
}
