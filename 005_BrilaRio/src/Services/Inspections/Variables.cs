namespace BrilaRio.Services.Inspections
{
    /// <summary>
    /// Settings service: most values live in Xamarin.Essentials Preferences, while the pass code,
    /// access, refresh and session tokens go through SecureStorage. Every getter reads storage
    /// afresh, so separate instances of this class share state. The module's own Variables holds
    /// all of it; the launcher runs the module with it as it is.
    /// </summary>
    public class Variables : SafetyInspection.Variables
    {
    }
}
