// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): alerts and questions shown to the user.
using System.Threading.Tasks;

namespace Sri.Xamarin.Services
{
    public interface IDialogService
    {
        Task DisplayAlert(string title, string message, string cancel);

        Task<bool> DisplayYesNoAlert(string title, string message, string yes, string no);

        Task<string> DisplayMultipleChoiceAlert(string title, string cancel, string destruction, string[] buttons);

        Task OpenUrl(string url);

        Task DisplayToast(string message, double seconds);
    }
}
