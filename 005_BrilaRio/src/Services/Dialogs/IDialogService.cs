namespace BrilaRio.Services.Dialogs
{
    /// <summary>
    /// The launcher's alerts and choices, as the shared library's dialog service shows them.
    /// </summary>
    public interface IDialogService : Sri.Xamarin.Services.IDialogService
    {
    }
}
