using System.Threading.Tasks;

namespace SafetyInspection.Services.Dialogs
{
    /// <summary>
    /// Keeps view models free of page references.
    /// </summary>
    public interface IDialogService
    {
        Task DisplayAlert(string title, string message, string cancelButtonLabel);
    }
}
