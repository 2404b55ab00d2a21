// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the library's start and its
// connection check (answered by the phone's Connectivity).
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Sri.Xamarin
{
    public static class Platform
    {
        public static void Init()
        {
        }

        /// <summary>Whether the app is meant to keep working without a connection.</summary>
        public static bool ShouldBeAvailableOffline { get; set; }

        public static Task<bool> CheckInternetConnection()
        {
            return Task.FromResult(Connectivity.NetworkAccess == NetworkAccess.Internet);
        }
    }
}
