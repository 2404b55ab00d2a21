// Stand-in for Xamarin.Essentials' WebAuthenticator: the outside sign-in service can't be reached here, so
// every sign-in ends as the user cancelling it (TaskCanceledException, as on the phone).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class WebAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            HostScreen.Show("[sign-in] " + url + " (cancelled)");
            return Task.FromException<WebAuthenticatorResult>(new TaskCanceledException("User canceled authentication"));
        }
    }
}
