namespace SafetyIncidents.Models.Enums
{
    /// <summary>
    /// Values of Variables.SelectedApp. The unified app is 2 (Apps.SRUnified), the one value for
    /// which Utilities.ResourceManager translates server texts.
    /// </summary>
    public enum AppType
    {
        BSP = Apps.SRUnified
    }
}
