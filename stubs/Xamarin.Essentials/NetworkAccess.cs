// Stand-in for Xamarin.Essentials' NetworkAccess: how far the phone's network reaches.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Internet = 4
    }
}
