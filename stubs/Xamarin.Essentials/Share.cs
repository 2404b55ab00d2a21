// Stand-in for Xamarin.Essentials' Share: what the phone's share sheet would offer is shown on the host's screen.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            HostScreen.Show("[share] " + request?.Title + ": " + request?.File?.FullPath);
            return Task.CompletedTask;
        }
    }
}
