// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): how an HTML-to-PDF conversion ended.
namespace Sri.Xamarin.Services
{
    public enum HtmlToPdfResult
    {
        Success,
        Failure
    }
}
