/*
 * Shows alerts on the current application main page. The yes/no variant swaps the default English
 * button labels for localized resource strings.
 */
using System;
using PelvoLor.Resources;
using System.Threading.Tasks;

namespace PelvoLor.Services.Dialogs
{
    public class FormsDialogService : IDialogService
    {
        public async Task DisplayAlert(string title, string message, string cancelButtonLabel)
        {
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, cancelButtonLabel);
        }

        public async Task<bool> DisplayYesNoAlert(string title, string message, string yesLabel = "Yes", string noLabel = "No")
        {
            // The swap matches the defaults exactly and is case-sensitive, so a caller passing
            // "Yes" explicitly also gets the localized text. Any other label is shown as given.
            if (yesLabel.Equals("Yes"))
            {
                yesLabel = AppResources.LabelYes;
            }
            if (noLabel.Equals("No"))
            {
                noLabel = AppResources.LabelNo;
            }
            return await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, yesLabel, noLabel);
        }
    }
}
