// Stand-in for Xamarin.Essentials' PermissionStatus: the user's answer to a permission request.
namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Granted = 3
    }
}
