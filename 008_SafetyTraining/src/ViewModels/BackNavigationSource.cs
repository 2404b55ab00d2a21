namespace SafetyTraining.ViewModels
{
    /// <summary>
    /// Passed by a page's back button so BackButtonCommand can tell a Shell back navigation apart
    /// from other sources.
    /// </summary>
    public enum BackNavigationSource
    {
        ShellNavigation
    }
}
