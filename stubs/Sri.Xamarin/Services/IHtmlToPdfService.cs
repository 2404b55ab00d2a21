// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the phone's HTML printer.
using System.Threading.Tasks;

namespace Sri.Xamarin.Services
{
    public interface IHtmlToPdfService
    {
        Task<HtmlToPdfResult> Convert(HtmlToPdfOptions options);
    }
}
