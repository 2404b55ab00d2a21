// Stand-in for Xamarin.Essentials' AppInfo: the assembly standing for the app's package (the phone host) gives its name and version.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>The assembly standing for the app's package: the running program, or what the phone host
        /// names at its start (under a test runner the running program is the runner).</summary>
        public static Assembly Package { get; set; } = Assembly.GetEntryAssembly();

        public static string PackageName => (Package?.GetName().Name ?? "app").ToLowerInvariant();

        internal static string VersionString => Package?.GetName().Version?.ToString(3) ?? "1.0.0";

        internal static string BuildString => Package?.GetName().Version?.Revision.ToString() ?? "0";
    }
}
