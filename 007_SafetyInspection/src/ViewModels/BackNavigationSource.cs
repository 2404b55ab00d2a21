namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// Where a back request came from; BaseViewModel goes back only for these.
    /// </summary>
    public enum BackNavigationSource
    {
        ShellNavigation
    }
}
