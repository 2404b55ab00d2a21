// Stand-in for Xamarin.CommunityToolkit (not served here): the toolkit's start call, which has nothing to set up here.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
