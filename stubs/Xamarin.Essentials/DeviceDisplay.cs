// Stand-in for Xamarin.Essentials' DeviceDisplay: a phone-sized screen (1080x1920 pixels at density 3,
// i.e. 360x640 device-independent units).
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3);
    }
}
