// Stand-in for Xamarin.Essentials' Permissions: the phone grants the permissions the app asks for.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);

        public abstract class BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }

        public class Microphone : BasePermission
        {
        }
    }
}
