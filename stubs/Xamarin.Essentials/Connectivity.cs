// Stand-in for Xamarin.Essentials' Connectivity: the phone is online (its servers are reached through the
// server stand-in on this machine).
namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }
}
