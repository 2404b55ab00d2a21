namespace SafetyInspection.Helpers
{
    /// <summary>
    /// How the page of a ShellContent treats the hardware back key.
    /// </summary>
    public enum ShellBackKeyBehavior
    {
        Default,
        None
    }
}
