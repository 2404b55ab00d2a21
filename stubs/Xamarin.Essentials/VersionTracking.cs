// Stand-in for Xamarin.Essentials' VersionTracking: the version and build of the app's package (AppInfo.Package).
namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static void Track()
        {
        }

        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;
    }
}
