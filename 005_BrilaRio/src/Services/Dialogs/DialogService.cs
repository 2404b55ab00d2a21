/*
 * Gives the launcher's dialog contract the shared library's dialog behaviour unchanged.
 */
namespace BrilaRio.Services.Dialogs
{
    public class DialogService : Sri.Xamarin.Services.DialogService, IDialogService
    {
    }
}
