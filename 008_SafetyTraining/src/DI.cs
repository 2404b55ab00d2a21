using Splat;

namespace SafetyTraining
{
    /// <summary>
    /// Short form of the Splat locator for classes that import it statically.
    /// </summary>
    public static class DI
    {
        public static T GetService<T>() => Locator.Current.GetService<T>();
    }
}
