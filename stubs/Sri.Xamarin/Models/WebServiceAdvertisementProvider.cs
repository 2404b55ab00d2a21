// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the ad provider. Plain stand-in, no
// network: there are no ads to show here.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sri.Xamarin.Models
{
    public class WebServiceAdvertisementProvider : IAdvertisementProvider
    {
        public WebServiceAdvertisementProvider(string url, Dictionary<string, string> parameters)
        {
        }

        public Task<List<AdvertisementItem>> GetAll()
        {
            return Task.FromResult(new List<AdvertisementItem>());
        }
    }
}
