/*
 * Async alert prompts; the yes/no prompt returns a bool and defaults its labels to English "Yes"
 * and "No".
 */
using System.Threading.Tasks;

namespace PelvoLor.Services.Dialogs
{
    public interface IDialogService
    {
        Task DisplayAlert(string title, string message, string cancelButtonLabel);
        Task<bool> DisplayYesNoAlert(string title, string message, string yesLabel = "Yes", string noLabel = "No");
    }
}
