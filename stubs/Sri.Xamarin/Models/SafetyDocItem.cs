// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): one document of the safety
// document library.
namespace Sri.Xamarin.Models
{
    public class SafetyDocItem
    {
        public string FullName { get; set; }
        public string Url { get; set; }

        public override string ToString() => FullName;
    }
}
