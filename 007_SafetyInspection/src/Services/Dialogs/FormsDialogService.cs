/*
 * Shows a one-button alert on the application's current main page and completes only when the user
 * closes it.
 */
using System.Threading.Tasks;

namespace SafetyInspection.Services.Dialogs
{
    public class FormsDialogService : IDialogService
    {
        public async Task DisplayAlert(string title, string message, string cancelButtonLabel)
        {
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, cancelButtonLabel);
        }
    }
}
