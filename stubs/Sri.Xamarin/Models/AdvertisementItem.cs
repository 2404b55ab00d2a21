// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): one advertisement.
namespace Sri.Xamarin.Models
{
    public class AdvertisementItem
    {
    }
}
