// Stand-in for Xamarin.Essentials' Geolocation: the phone's position is typed at the host's screen as
// "latitude,longitude" (nothing typed: no position, as when the phone has no fix).
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => AskLocation();

        public static Task<Location> GetLocationAsync() => AskLocation();

        private static async Task<Location> AskLocation()
        {
            var answer = await HostScreen.Ask("location (latitude,longitude)");
            var parts = answer?.Split(',');
            if (parts == null || parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                return null;
            return new Location(latitude, longitude);
        }
    }
}
