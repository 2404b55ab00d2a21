// Stand-in for Xamarin.Essentials' Launcher: what the phone would open (web page, phone number, mail link) is
// shown on the host's screen.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            HostScreen.Show("[open] " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri?.ToString());
    }
}
