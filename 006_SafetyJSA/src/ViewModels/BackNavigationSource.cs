/*
 * Names where a back navigation came from, with Other as the catch-all.
 */
namespace SafetyJSA.ViewModels
{
    public enum BackNavigationSource
    {
        Other,
        ShellNavigation,
        AndroidHardwareButton,
        iOSBackSwipe
    }
}
