using SafetyIncidents.Models;

namespace SafetyIncidents
{
    /// <summary>
    /// Values of Variables.SelectedApp. The unified app is 2 (Apps.SRUnified), the one value for
    /// which Utilities.ResourceManager translates server texts.
    /// </summary>
    public static class AppValues
    {
        public const int TWS = (int)Apps.SRUnified;
    }
}
