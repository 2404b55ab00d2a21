// Stand-in for Xamarin.Essentials' DeviceInfo: this machine answers as an Android phone.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static string Model => "PhoneHost";
    }
}
