using SafetyInspection.ViewModels;

namespace SafetyInspection.Helpers
{
    /// <summary>
    /// Shared view model instances that several pages bind to.
    /// </summary>
    public static class Locator
    {
        public static HomeViewModel Home { get; } = new HomeViewModel();
    }
}
