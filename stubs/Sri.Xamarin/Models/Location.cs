// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a geographic position.
namespace Sri.Xamarin.Models
{
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
