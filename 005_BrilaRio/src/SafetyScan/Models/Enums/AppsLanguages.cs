/*
 * Lists the language codes the Scan module names; only one is declared.
 */
namespace SafetyScan.Models.Enums
{
    public enum AppsLanguages
    {
        en_US
    }
}
