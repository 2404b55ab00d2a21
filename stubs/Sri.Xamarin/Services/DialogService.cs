// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): alerts and questions over the current
// page's DisplayAlert; links open through the phone's Launcher.
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sri.Xamarin.Services
{
    public class DialogService : IDialogService
    {
        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        public Task<bool> DisplayYesNoAlert(string title, string message, string yes, string no)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, yes, no);
        }

        public Task<string> DisplayMultipleChoiceAlert(string title, string cancel, string destruction, string[] buttons)
        {
            return Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        public Task OpenUrl(string url)
        {
            return Launcher.OpenAsync(url);
        }

        /// <summary>
        /// A toast is drawn by the phone over the app for a few seconds; the host's screen shows it.
        /// </summary>
        public Task DisplayToast(string message, double seconds)
        {
            HostScreen.Show("Toast: " + message);
            return Task.CompletedTask;
        }
    }
}
