/*
 * Two language codes; each member's name is the code itself.
 */
namespace SafetyJSA.Models
{
    public enum Languages
    {
        en,
        es
    }
}
