// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): where the phone keeps the app's documents.
namespace Sri.Xamarin.Controls
{
    public interface IFileHelper
    {
        string DocumentFilePath { get; }
    }
}
