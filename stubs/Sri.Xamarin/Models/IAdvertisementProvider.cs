// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): source of the advertisements a page shows.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sri.Xamarin.Models
{
    public interface IAdvertisementProvider
    {
        Task<List<AdvertisementItem>> GetAll();
    }
}
