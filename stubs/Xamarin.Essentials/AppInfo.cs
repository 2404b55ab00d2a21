// Stand-in for Xamarin.Essentials' AppInfo: the running program's name stands for the app's package name.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => (Assembly.GetEntryAssembly()?.GetName().Name ?? "app").ToLowerInvariant();

        internal static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";

        internal static string BuildString => Assembly.GetEntryAssembly()?.GetName().Version?.Revision.ToString() ?? "0";
    }
}
