// Stand-in for Xamarin.CommunityToolkit (not served here): where a TabView puts its strip of tabs.
namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum TabStripPlacement
    {
        Top,
        Bottom
    }
}
