// Stand-in for Xamarin.CommunityToolkit (not served here): the states of the media player.
namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped
    }
}
